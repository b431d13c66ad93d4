/*
 * Creates a stationary, invisible damage zone shaped as a 16-sided regular polygon, with a
 * particle effect named by the caller attached to it. Both constructors set position, lifetime and
 * damage and register for updates and enemy-bullet collision; the second also takes the polygon
 * size in place of the default 16. Update counts the lifetime down and destroys the field when it
 * ends. CreateBullet is virtual so WallShock can swap in a smaller hitbox, and PrimeShot spawns
 * these fields on impact.
 */
using FlatRedBall;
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
    public class ShockField : Bullet
    {
        #region Fields
        /// <summary>
        /// Seconds remaining. A value of zero or less at construction is never counted down, so
        /// Update never destroys such a field.
        /// </summary>
        float _lifeTime = 0;
        #endregion

        public ShockField(Vector3 position, string particle, float lifeTime, int damage)
            : base(null)
        {
            _bulletDirection = Direction.None;
            // CreateBullet is virtual and called from this constructor, so a subclass override
            // runs before that subclass's own constructor body.
            CreateBullet(particle);
            _sprite.Position = position;
            _collideWithLevel = false;
            _lifeTime = lifeTime;
            _damage = damage;

            ProcessManager.AddProcess(this as IProcessable);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        public ShockField(Vector3 position, string particle, float lifeTime, int damage, float size)
            : base(null)
        {
            _bulletDirection = Direction.None;
            // Passes the size to CreateBullet(string, float); that overload is virtual too, though
            // WallShock only overrides the one-argument version.
            CreateBullet(particle, size);
            _sprite.Position = position;
            _collideWithLevel = false;
            _lifeTime = lifeTime;
            _damage = damage;

            ProcessManager.AddProcess(this as IProcessable);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected virtual void CreateBullet(string particle)
        {
            CreateSprite();

            _sprite.Visible = false;

            // A 16-sided polygon of size 16, the default shape when no size is given.
            _sprite.SetCollision(Polygon.CreateEquilateral(16, 16f, 0));
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = ParticleEffects.TimedEmitParticlePool.Instance.Summon(particle, _sprite);
        }

        protected virtual void CreateBullet(string particle, float size)
        {
            CreateSprite();

            _sprite.Visible = false;

            // The caller's size replaces the fixed 16; for example, 32 doubles the polygon.
            _sprite.SetCollision(Polygon.CreateEquilateral(16, size, 0));
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = ParticleEffects.TimedEmitParticlePool.Instance.Summon(particle, _sprite);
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

        #endregion

        #region Movement
        /// <summary>
        /// Updates the positions of the bullet based on its velocity
        /// </summary>
        public override void Update()
        {
            // Destroy fires on the frame the remaining time first drops to zero or below; for
            // example, a lifetime of 0.3 lasts about 18 frames at 60 frames per second.
            if (_lifeTime > 0)
            {
                _lifeTime -= TimeManager.SecondDifference;
                if (_lifeTime <= 0)
                    Destroy();
            }
        }


        public override void PausedUpdate()
        {
        }
        #endregion
    }
}
