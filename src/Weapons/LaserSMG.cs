/*
 * Supplies the laser SMG as one shared weapon object. PreloadAsset loads its gun texture,
 * LaserBullet's assets and three impact emitters into OnceEmitParticlePool, and GetInstance
 * creates the weapon on its first call. Each shot asks CreateBullet for a fresh LaserBullet tied
 * to this weapon.
 */
using Trashman.ParticleEffects;
using X10.Trashman.AssetLoader.Content.EMX.ONC;

namespace Trashman.Weapons
{
    /// <summary>
    /// Rapid fire of weaker, faster laser bullets.
    /// </summary>
    public class LaserSMG : PlayerWeapon
    {
        private const string _textureName = @"Content/SPR/FRM/WPN/lasergun";
        private static LaserSMG _instance;

        public static void PreloadAsset()
        {
            LoadTextures(_textureName);
            LaserBullet.PreloadAsset();
            OnceEmitParticlePool.Instance.LoadParticle("laser_bullet_impact", new Emitterlaser_bullet_impact());
            OnceEmitParticlePool.Instance.LoadParticle("laser_bullet_impact_enemy", new Emitterlaser_bullet_impact_enemy());
            OnceEmitParticlePool.Instance.LoadParticle("bullet_impact_heat", new Emitterbullet_impact_heat());
        }

        public static LaserSMG GetInstance()
        {
            // The private constructor makes this the only way to get one, and every call after the
            // first returns the same object.
            if (_instance == null)
                _instance = new LaserSMG();
            return _instance;
        }

        private LaserSMG()
            : base(WeaponType.LaserSMG, _textureName, "laser_smg", 0.08f, 10)
        {
        }

        protected override Bullet CreateBullet()
        {
            return new LaserBullet(this);
        }
    }
}
