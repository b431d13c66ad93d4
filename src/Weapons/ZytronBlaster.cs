/*
 * Supplies the Zytron blaster as one shared weapon object, built the same way as LaserSMG.
 * PreloadAsset loads the gun texture, EnergyBullet's assets and three impact emitters, GetInstance
 * creates the weapon on its first call, and CreateBullet makes a fresh EnergyBullet for each shot.
 */
using Trashman.ParticleEffects;
using X10.Trashman.AssetLoader.Content.EMX.ONC;

namespace Trashman.Weapons
{
    /// <summary>
    /// The weapon every profile owns: quick energy bullets that hurt weak points.
    /// </summary>
    public class ZytronBlaster : PlayerWeapon
    {
        private const string _textureName = @"Content/SPR/FRM/WPN/blastergun";
        private static ZytronBlaster _instance;

        public static void PreloadAsset()
        {
            LoadTextures(_textureName);
            EnergyBullet.PreloadAsset();
            OnceEmitParticlePool.Instance.LoadParticle("energy_bullet_impact", new Emitterenergy_bullet_impact());
            OnceEmitParticlePool.Instance.LoadParticle("energy_bullet_impact_enemy", new Emitterenergy_bullet_impact_enemy());
            // LaserSMG loads this same bullet_impact_heat key, so both preloads register it.
            OnceEmitParticlePool.Instance.LoadParticle("bullet_impact_heat", new Emitterbullet_impact_heat());
        }

        public static ZytronBlaster GetInstance()
        {
            if (_instance == null)
                _instance = new ZytronBlaster();
            return _instance;
        }

        /// <summary>
        /// Passes 0.15f and 6 where LaserSMG passes 0.08f and 10.
        /// </summary>
        private ZytronBlaster()
            : base(WeaponType.ZytronBlaster, _textureName, "energy", 0.15f, 6)
        {
        }

        protected override Bullet CreateBullet()
        {
            return new EnergyBullet(this);
        }
    }
}
