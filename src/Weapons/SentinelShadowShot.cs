/*
 * Fires an invisible projectile at one of several 45-degree headings taken from the given
 * Direction, carrying a "boss_sentinel_shot" effect and a caller-given damage. Update reapplies
 * velocity from the heading every frame and destroys the shot once it reaches Y 104 or lower.
 * Touching the level shakes the camera, bursts a "boss_sentinel_blast" particle at height 104.2
 * under the shot and plays a sound. Touching the player deals damage and returns false.
 */
using System;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using X10.FRB;
using Trashman.Character;
using Trashman.Collision;
using Trashman.ParticleEffects;
using Trashman.Common;


namespace Trashman.Weapons
{
    /// <summary>
    /// Represents a Weapons bullet instance. This takes care of movement.
    /// </summary>
    public class SentinelShadowShot : Bullet
    {
        public SentinelShadowShot(Vector3 position, Common.Direction direction, int damage)
            : base(null)
        {
            CreateSprite();
            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(16.0f, 12.0f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            // Each step of the Direction's integer value adds π/4, and the sprite rotation and the
            // heading share this angle; for example, a value of 2 gives π/2 and a heading of (0,
            // 1, 0).
            _sprite.RotationZ = (int)direction * (float)Math.PI / 4;
            _sprite.Position = position;
            _bulletVelocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ));
            _sprite.Velocity = _bulletVelocity * _speed;
            _collideWithLevel = true;

            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon("boss_sentinel_shot", _sprite);

            _speed = 300;
            _damage = damage;
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this as IProcessable);
        }

        #region Collision Changes
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Damage player
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
            }

            return false;
        }

        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            // Boom
            GameSetting.ActiveCamera.Shake(2, 0.5f);
            // The blast takes the shot's X but a fixed Y of 104.2 and a Z of 0, not the shot's own
            // height.
            Vector3 pos = new Vector3(_sprite.X, 104.2f, 0);
            OnceEmitParticlePool.Instance.Emit(ref pos, Direction.None, "boss_sentinel_blast");
            AudioManager.PlaySound("boss_2_rise");

            return true;
        }

        #endregion

        #region Movement
        /// <summary>
        /// Updates the positions of the bullet based on its velocity
        /// </summary>
        public override void Update()
        {
            // Rebuilding the velocity every frame applies the current _speed and restores motion
            // after PausedUpdate zeroed it.
            _sprite.Velocity = _bulletVelocity * _speed;
            // A second exit besides HitLevel: at Y 104 or below the shot is destroyed with no
            // camera shake, blast or sound.
            if (_sprite.Y <= 104)
                Destroy();
        }


        public override void PausedUpdate()
        {
            _sprite.Velocity = Vector3.Zero;
        }
        #endregion
    }
}
