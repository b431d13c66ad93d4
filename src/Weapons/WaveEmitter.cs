/*
 * The player's wave weapon: one shared instance, made on the first GetInstance call, fires Wave
 * bullets through PlayerWeapon's firing path, reusing spent ones from its pool.
 */
namespace Trashman.Weapons
{
    /// <summary>
    /// Short-lived waves that pass through foes, hurting up to five of them once each.
    /// </summary>
    public class WaveEmitter : PlayerWeapon
    {
        private const string _textureName = @"Content/SPR/FRM/WPN/wavegun";
        private static WaveEmitter _instance;

        public static void PreloadAsset()
        {
            LoadTextures(_textureName);
            Wave.PreloadAsset();
        }

        public static WaveEmitter GetInstance()
        {
            if (_instance == null)
                _instance = new WaveEmitter();
            return _instance;
        }

        /// <summary>
        /// Allows 0.4 seconds between shots and at most 3 waves on screen, and plays the
        /// "deadly_steam" cue on each shot.
        /// </summary>
        private WaveEmitter()
            : base(WeaponType.WaveEmitter, _textureName, "deadly_steam", 0.4f, 3)
        {
        }

        protected override Bullet CreateBullet()
        {
            return new Wave(this);
        }
    }
}
