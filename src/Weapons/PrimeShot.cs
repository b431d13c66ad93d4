/*
 * Throws an invisible lobbed shot that arcs up, falls under gravity, and bursts into a shock field
 * on any contact. The constructor gives it a caller-chosen X speed, a fixed upward Y speed of 200
 * and a Y acceleration of -700, while Update holds Z at zero. Hitting either an object or the
 * level spawns a short ShockField with the "prime_efield" particle and plays the EMP sound, and
 * both handlers return true.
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
    public class PrimeShot : Bullet
    {
        #region Fields
        /// <summary>
        /// The velocity of the bullet before it stopped lol.
		/// </summary>
		Vector3 _savedVelo;

        #endregion

        #region Methods

        public PrimeShot(Vector3 position, float xVelocity)
            : base(null)
        {
            _bulletDirection = Direction.None;

            CreateBullet();
            _sprite.Position = position;
            // With a YVelocity of 200 and a YAcceleration of -700, the shot rises for 200/700 ≈
            // 0.29 s and about 28.6 units before it falls.
            _sprite.Velocity = new Vector3(xVelocity, 200, 100);
            _sprite.YAcceleration = -700f;

            _collideWithLevel = true;

            ProcessManager.AddProcess(this as IProcessable);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        #region Creation
        protected void CreateBullet()
        {
            CreateSprite();

            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(4.0f, 4.0f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = ParticleEffects.TimedEmitParticlePool.Instance.Summon("prime_shot", _sprite);
        }

        #endregion

        #region Collision Changes
        /// <summary>
        /// Spawns a 0.3 s ShockField dealing 20 damage at the shot's position, so the damage comes
        /// from that field rather than from this hit; HitLevel does the same on level contact.
        /// </summary>
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Boom here
            new Trashman.Weapons.ShockField(_sprite.Position, "prime_efield", 0.3f, 20);
            SoundLibrary.PlaySound(SoundFile.EMPBlast);

            // Whether to delete the shot
            return true;
        }

        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            // Boom here
            new Trashman.Weapons.ShockField(_sprite.Position, "prime_efield", 0.3f, 20);
            SoundLibrary.PlaySound(SoundFile.EMPBlast);

            // Whether to delete the shot
            return true;
        }

        #endregion

        public override void Update()
        {
            // ZVelocity starts at 100, so once Z reaches or passes 0 it is pinned there and its Z
            // motion is cleared.
            if (_sprite.Z >= 0)
            {
                _sprite.Z = 0;
                _sprite.ZVelocity = 0;
            }
        }

        public override void PausedUpdate()
        {
        }

        #endregion
    }
}
