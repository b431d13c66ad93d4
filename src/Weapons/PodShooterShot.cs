/*
 * Fires a small invisible shot that curves along a circular arc. The constructor points both the
 * heading and the sprite's rotation at the given angle. Each Update turns that heading by an
 * amount derived from the curve radius and then rebuilds the sprite velocity from it. The shot
 * collides with both the level and objects, damages a player for 15, and returns true from both
 * hit handlers, while a "pod_shot" effect attached to the sprite provides its look.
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
    public class PodShooterShot : Bullet
    {
        #region Fields
        /// <summary>
        /// Radius of the arc the shot follows, in world units; it divides the turn rate in Update.
        /// </summary>
        float _curveRadius;
        /// <summary>
        /// +1 turns counterclockwise (positive rotation about +Z), -1 turns clockwise.
        /// </summary>
        int _rotDir;
        #endregion
        
        public PodShooterShot(Vector3 startPos, float angle, float curveRadius, bool ccw)
            : base(null)
        {
            _bulletDirection = Direction.None;

            CreateBullet();
            _sprite.Position = startPos;
            // Rotating Vector3.Right about +Z by the angle gives the unit heading; for example, an
            // angle of π/2 gives (0, 1, 0).
            _bulletVelocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, angle));
            _sprite.RotationZ = angle;

            _collideWithLevel = true;

            _curveRadius = curveRadius;
            _rotDir = ccw ? 1 : -1;
                       
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this as IProcessable);
        }

        #region Creation
        protected void CreateBullet()
        {
            CreateSprite();

            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(4.0f, 4.0f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = ParticleEffects.TimedEmitParticlePool.Instance.Summon("pod_shot", _sprite);

            _speed = 125;
            _damage = 15;
        }

        #endregion
        
        #region Collision Changes
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Damage player
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
            }

            return true;
        }

        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            return true;
        }

        #endregion

        #region Movement
        /// <summary>
        /// Updates the positions of the bullet based on its velocity
        /// </summary>
        public override void Update()
        {
            // The turn rate in radians per second is 125 / radius, and 125 is also _speed, so
            // speed over radius traces a circle of exactly that radius. For example, a radius of
            // 50 gives 2.5 rad/s, about 0.042 rad per frame at 60 frames per second.
            float rotationVariation = 125 / _curveRadius * TimeManager.SecondDifference * _rotDir;
            _sprite.RotationZ += rotationVariation;


            // Rotating the stored unit vector keeps its length at 1, so the speed stays at _speed
            // through the whole curve.
            _bulletVelocity = Vector3.Transform(_bulletVelocity, Quaternion.CreateFromAxisAngle(Vector3.Backward, rotationVariation));
            _sprite.Velocity = _bulletVelocity * _speed;
        }


        public override void PausedUpdate()
        {
            // Update rebuilds the velocity from the heading, so motion resumes on the next
            // unpaused frame.
            _sprite.Velocity = Vector3.Zero;
        }
        #endregion
    }
}
