/*
 * Spawns a brief invisible steam hazard that plays a sound and bursts a "boss_sentinel_wave"
 * particle once at its position. It registers a 10 by 24 hitbox as an enemy bullet that damages
 * the player for 20, and it ignores level contact. Update counts down its half-second life and
 * calls Destroy when it runs out. SentinelShadowKnockBackWave builds on it and changes the hitbox,
 * the damage and the hit response.
 */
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
using Trashman.Common;


namespace Trashman.Weapons
{
    /// <summary>
    /// Represents a Weapons bullet instance. This takes care of movement.
    /// </summary>
    public class SentinelShadowWave : Bullet
    {
        #region Fields
        /// <summary>
        /// Seconds left before Destroy; it is protected so subclasses share the same countdown.
        /// </summary>
        protected float _lifeTime = 0;

        #endregion


        public SentinelShadowWave(Vector3 position)
            : base(null)
        {
            AudioManager.PlaySound("deadly_steam");

            _bulletDirection = Direction.None;
            CreateSprite();
            _sprite.Position = position;
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(10.0f, 24.0f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            // Emitted after the position is set, so the burst appears at the spawn point; only the
            // position is passed, not the sprite.
            ParticleEffects.OnceEmitParticlePool.Instance.Emit(ref _sprite.Position, Direction.None, "boss_sentinel_wave");

            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this as IProcessable);

            _damage = 20;
            _collideWithLevel = false;
            _lifeTime = 0.5f;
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
            // Returns false for level contact, in line with _collideWithLevel being false.
            return false;
        }

        #endregion

        public override void Update()
        {
            // There is no guard on the countdown; for example, 0.5 s ends after about 30 frames at
            // 60 frames per second.
            _lifeTime -= TimeManager.SecondDifference;
            if (_lifeTime <= 0)
                Destroy();
        }

        public override void PausedUpdate()
        {
        }
    }
}
