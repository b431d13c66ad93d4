namespace Trashman.Weapons
{
    /// <summary>
    /// The destroyer suit's cannon: bolts of solar fire that pierce up to five foes.
    /// </summary>
    public class ArchCannon : PlayerWeapon
    {
        private const string _textureName = @"Content/SPR/FRM/WPN/archcannon";
        private static ArchCannon _instance;

        public static void PreloadAsset()
        {
            LoadTextures(_textureName);
            ArchBolt.PreloadAsset();
        }

        public static ArchCannon GetInstance()
        {
            if (_instance == null)
                _instance = new ArchCannon();
            return _instance;
        }

        private ArchCannon()
            : base(WeaponType.ArchCannon, _textureName, "cannon", 0.6f, 3)
        {
        }

        protected override Bullet CreateBullet()
        {
            return new ArchBolt(this);
        }
    }
}
