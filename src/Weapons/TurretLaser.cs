/*
 * Creates a stationary, invisible 168 by 10 beam hitbox that damages the player for a caller-given
 * amount over a set lifetime. The particle effect named by the caller is summoned on the sprite,
 * and its sprite list is kept so OnRemove can delete it from SpriteManager. Update counts the
 * lifetime down and drops the particle effect once half a second or less remains. It destroys the
 * laser when time runs out, so the visuals end before the hitbox does.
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
using Trashman.ParticleEffects;
using Trashman.Common;


namespace Trashman.Weapons
{
    /// <summary>
    /// Represents a Weapons bullet instance. This takes care of movement.
    /// </summary>
    public class TurretLaser : Bullet
    {
        #region Fields
        float _lifeTime = 0;
        /// <summary>
        /// Sprite list of the summoned effect, kept separately because _bulletParticleEffect is set
        /// to null near the end of the laser's life.
        /// </summary>
        SpriteList _laserSprite;
        #endregion
        
        /// <summary>
        /// position is taken by ref but only read.
        /// </summary>
        public TurretLaser(ref Vector3 position, string particle, float lifeTime, int damage)
            : base(null)
        {
            _bulletDirection = Direction.None;
            CreateBullet(particle);
            _sprite.Position = position;
            _collideWithLevel = false;
            _lifeTime = lifeTime;
            _damage = damage;

            ProcessManager.AddProcess(this as IProcessable);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        public override void OnRemove()
        {
            base.OnRemove();

            // Removes the effect's sprites from SpriteManager after the base removal.
            if (_laserSprite != null)
                SpriteManager.RemoveSpriteList(_laserSprite);
        }

        protected virtual void CreateBullet(string particle)
        {
            CreateSprite();

            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(168, 10));

            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon(particle, _sprite);
            _laserSprite = _bulletParticleEffect.ParticleSprite;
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
            // With a lifeTime of 2, the effect is removed on the first frame at or below 0.5 s
            // remaining, and Destroy runs about 30 frames later at 60 frames per second. A
            // lifetime of 0.5 or less removes the effect on the first frame, and lifetimes of zero
            // or less never count down.
            if (_lifeTime > 0)
            {
                _lifeTime -= TimeManager.SecondDifference;
                if (_lifeTime <= 0)
                    Destroy();
                else if (_lifeTime <= 0.5f && _bulletParticleEffect != null)
                {
                    RemoveParticle();
                    // Clearing the field makes the else-if false on later frames, so
                    // RemoveParticle runs only once.
                    _bulletParticleEffect = null;
                }
            }
        }


        public override void PausedUpdate()
        {
        }
        #endregion
    }
}
