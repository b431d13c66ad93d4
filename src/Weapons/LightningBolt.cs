/*
 * Creates a short-lived, invisible strike zone: an 8 by 80 rectangle at the given position, with a
 * one-shot "lightning_bolt" particle burst for the visuals. It registers for per-frame updates and
 * enemy-bullet collision, and it damages any player it touches for 20. It never moves and ignores
 * level geometry, and Update counts down half a second before calling Destroy.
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
using Trashman.ParticleEffects;
using Trashman.Collision;
using Trashman.Common;


namespace Trashman.Weapons
{
    /// <summary>
    /// Represents a Weapons bullet instance. This takes care of movement.
    /// </summary>
    public class LightningBolt : Bullet
    {
        #region Fields
        /// <summary>
        /// Seconds left before the bolt destroys itself; the constructor sets it to 0.5.
        /// </summary>
        float _lifeTime = 0;
        #endregion

        public LightningBolt(Vector3 position)
            : base(null)
        {
            _bulletDirection = Direction.None;
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(8, 80));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _sprite.Position = position;
            _collideWithLevel = false;

            // Only the position is passed, and no handle to the effect is kept in
            // _bulletParticleEffect.
            OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "lightning_bolt");
            _lifeTime = 0.5f;
            _damage = 20;

            ProcessManager.AddProcess(this as IProcessable);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        #region Collision Changes
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Damage player
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
            }

            // Returns false whatever was hit; the shots in this folder that explode on contact
            // return true instead.
            return false;
        }

        #endregion
        
        #region Movement
        /// <summary>
        /// Updates the positions of the bullet based on its velocity
        /// </summary>
        public override void Update()
        {
            // Once the countdown crosses zero it stops decrementing, so if Update runs again
            // afterwards the guard skips it. For example, 0.5 s at about 0.0167 s per frame
            // reaches zero after roughly 30 frames.
            if (_lifeTime > 0)
            {
                _lifeTime -= TimeManager.SecondDifference;
                if (_lifeTime <= 0)
                    Destroy();
            }
        }


        /// <summary>
        /// Does nothing, so the lifetime only advances in Update.
        /// </summary>
        public override void PausedUpdate()
        {
        }
        #endregion
    }
}
