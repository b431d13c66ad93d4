/*
 * Creates a shock ball that hangs 8 units below a parent sprite until Shot releases it. While held
 * it is only updated and is not registered with BulletCollisionProcesser. Shot registers it,
 * detaches it and sets its heading, after which Update drives it at 150 units per second. Hitting
 * either an object or the level spawns an EMPExplosive with the "zytron_shock_blast" effect, plays
 * a sound and returns true.
 */
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using X10.FRB;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;


namespace Trashman.Weapons
{
    /// <summary>
    /// Shock ball held by its parent until shot, blasting on impact.
    /// </summary>
    public class ZytronShockBall : Bullet
    {
        #region Fields
        /// <summary>
        /// False while the ball is attached; Update only sets the velocity once this is true.
        /// </summary>
        bool _shot;
        #endregion

        public ZytronShockBall(Sprite parent)
            : base(null)
        {
            _bulletDirection = Direction.None;

            CreateBullet();
            // The world position is set before attaching and the relative offset repeats it, so
            // the ball sits 8 units below the parent both now and as the parent moves.
            _sprite.Position = parent.Position + new Vector3(0, -8, 0);
            _sprite.AttachTo(parent, false);
            _sprite.RelativePosition = new Vector3(0, -8, 0);

            _collideWithLevel = true;
            _shot = false;

            ProcessManager.AddProcess(this as IProcessable);
        }

        #region Creation
        protected override void CreateBullet()
        {
            CreateSprite();

            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(4.0f, 4.0f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = ParticleEffects.TimedEmitParticlePool.Instance.Summon("zytron_shock_shot", _sprite);

            _speed = 150;
        }

        #endregion

        /// <summary>
        /// Releases the ball from its parent and sends it off at the given rotation
        /// </summary>
        public void Shot(float rotation)
        {
            // Collision registration happens here rather than in the constructor, so the ball
            // joins enemy-bullet collision only once it is fired.
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            _shot = true;
            _sprite.Detach();
            // A rotation of 0 heads along +X and π/2 heads along +Y.
            _bulletVelocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, rotation));
        }

        #region Collision Changes
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Boom here
            new EMPExplosive(_sprite.Position, 16, 10, "zytron_shock_blast");
            AudioManager.PlaySound("photon_blast");

            return true;
        }

        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            // Boom here
            new EMPExplosive(_sprite.Position, 16, 10, "zytron_shock_blast");
            AudioManager.PlaySound("photon_blast");

            return true;
        }

        #endregion

        #region Movement
        public override void Update()
        {
            // Before Shot the velocity is left alone, so the attachment alone positions the ball.
            if (_shot)
                _sprite.Velocity = _bulletVelocity * _speed;
        }


        public override void PausedUpdate()
        {
            // Once the ball is shot, Update rebuilds the velocity from the heading on the next
            // frame.
            _sprite.Velocity = Vector3.Zero;
        }
        #endregion
    }
}
