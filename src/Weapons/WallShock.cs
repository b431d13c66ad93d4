/*
 * Runs a shock spark around a fixed rectangular track at 50 units per second, with corners at X
 * 2448 and 2640 and Y 48 and 160. The constructor picks the starting direction from the edge the
 * spawn point lies on. At each corner, Update snaps the spark onto the new edge and swaps
 * horizontal for vertical motion. Clockwise means left along Y 48, up along X 2448, right along Y
 * 160 and down along X 2640. The spark is destroyed when input control is disabled, and otherwise
 * the inherited lifetime countdown applies.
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
    public class WallShock : ShockField
    {
        #region Fields

        /// <summary>
        /// The velocity of the bullet before it stopped lol.
		/// </summary>
		Vector3 _savedVelo;

        /// <summary>
        /// Whether the shock travels clockwise
        /// </summary>
        bool _cw;

        #endregion

        #region Methods

        /// <summary>
        /// Edges are matched by exact equality, so a spawn point on none of them leaves the spark
        /// with no velocity; at a corner the Y tests win.
        /// </summary>
        public WallShock(bool clockWise, Vector3 position, string particle, float lifeTime, int damage)
            : base(position, particle, lifeTime, damage)
        {
            _cw = clockWise;
            if (_sprite.Y == 48)
                _sprite.XVelocity = _cw ? -50 : 50;
            else if (_sprite.Y == 160)
                _sprite.XVelocity = _cw ? 50 : -50;
            else if (_sprite.X == 2448)
                _sprite.YVelocity = _cw ? 50 : -50;
            else if (_sprite.X == 2640)
                _sprite.YVelocity = _cw ? -50 : 50;
        }

        /// <summary>
        /// Overrides the one-argument ShockField.CreateBullet, which the base constructor calls, so
        /// the spark gets an 8-sided polygon of size 8 instead of the 16-sided field.
        /// </summary>
        protected override void CreateBullet(string particle)
        {
            CreateSprite();

            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateEquilateral(8, 8f, 0));
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = ParticleEffects.TimedEmitParticlePool.Instance.Summon(particle, _sprite);
        }

        /// <summary>
        /// Updates the positions of the bullet based on its velocity
        /// </summary>
        public override void Update()
        {
            // Checked before movement, so the spark vanishes as soon as input control is disabled
            // instead of waiting for its lifetime.
            if (!InputControlBinder.Enabled)
            {
                Destroy();
                return;
            }

            // Each branch fires only while the spark still moves along the axis it just overran,
            // so it snaps and turns once per corner. For example, clockwise down X 2640 (YVelocity
            // -50): when Y reaches 48 it is set to 48 and sent left at XVelocity -50.
            if (_sprite.Y <= 48 && _sprite.YVelocity != 0)
            {
                _sprite.Y = 48;
                _sprite.YVelocity = 0;
                _sprite.XVelocity = _cw ? -50 : 50;
            }
            else if (_sprite.Y >= 160 && _sprite.YVelocity != 0)
            {
                _sprite.Y = 160;
                _sprite.YVelocity = 0;
                _sprite.XVelocity = _cw ? 50 : -50;
            }
            else if (_sprite.X <= 2448 && _sprite.XVelocity != 0)
            {
                _sprite.X = 2448;
                _sprite.XVelocity = 0;
                _sprite.YVelocity = _cw ? 50 : -50;
            }
            else if (_sprite.X >= 2640 && _sprite.XVelocity != 0)
            {
                _sprite.X = 2640;
                _sprite.XVelocity = 0;
                _sprite.YVelocity = _cw ? -50 : 50;
            }

            // Runs ShockField's lifetime countdown after the corner logic.
            base.Update();
        }
        
        #endregion
    }
}
