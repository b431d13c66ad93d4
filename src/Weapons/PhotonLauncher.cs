/*
 * The player's photon weapon: one shared instance, made on the first GetInstance call, fires
 * Photon bullets through PlayerWeapon's firing path, which reuses spent bullets from its pool.
 * After each shot that goes out, it adds a recoil particle burst. PreloadAsset loads the weapon's
 * three level images and the photon and blast assets ahead of play.
 */
using Microsoft.Xna.Framework;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Weapons
{
    /// <summary>
    /// Slow photon shots that burst into a blast on the first thing they touch.
    /// </summary>
    public class PhotonLauncher : PlayerWeapon
    {
        private const string _textureName = @"Content/SPR/FRM/WPN/photongun";
        private static PhotonLauncher _instance;

        public static void PreloadAsset()
        {
            LoadTextures(_textureName);
            Photon.PreloadAsset();
            PhotonBlast.LoadAsset();
        }

        public static PhotonLauncher GetInstance()
        {
            if (_instance == null)
                _instance = new PhotonLauncher();
            return _instance;
        }

        /// <summary>
        /// Allows 0.8 seconds between shots and at most 2 photons on screen at once.
        /// </summary>
        private PhotonLauncher()
            : base(WeaponType.PhotonLauncher, _textureName, "photon_launcher", 0.8f, 2)
        {
        }

        protected override Bullet CreateBullet()
        {
            return new Photon(this);
        }

        /// <summary>
        /// A shot kicks back at the muzzle.
        /// </summary>
        public override bool Fire(float angle)
        {
            if (!base.Fire(angle))
                return false;
            // Copied to a local because Emit takes the position by ref.
            Vector3 position = _sprite.Position;
            // Recoil comes from the sprite's centre, not from the muzzle point four units out
            // where the bullet starts.
            OnceEmitParticlePool.Instance.Emit(ref position, angle, "photon_recoil");
            return true;
        }
    }
}
