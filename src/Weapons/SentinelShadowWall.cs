/*
 * Creates a thin invisible barrier with a "boss_sentinel_wall" particle effect that both damages
 * the player and physically stops them. A 2 by 56 collision polygon is registered as an enemy
 * bullet. A 1.5 by 56 axis-aligned rectangle at the same spot is added to CollisionData as a
 * player blocker. Destroy removes that blocker after the base teardown.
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
    /// Creates sentinel wall thingy
    /// </summary>
    public class SentinelShadowWall : Bullet
    {
        /// <summary>
        /// Player blocker tied to this wall's life; only Destroy unregisters it.
        /// </summary>
        AxisAlignedRectangle _blocker;

        public SentinelShadowWall(Vector3 position)
            : base(null)
        {
            _bulletDirection = Direction.None;

            CreateSprite();
            _sprite.Position = position;
            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(2.0f, 56.0f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon("boss_sentinel_wall", _sprite);

            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this as IProcessable);

            _blocker = new AxisAlignedRectangle(1.5f, 56);
            _blocker.Position = position;
            CollisionData.AddPlayerBlocker(_blocker);

            _damage = 10;
            _collideWithLevel = false;
        }

        #region Collision Changes
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Damage player
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
                (hitObject as Player).KnockBack(_sprite.X < 1880 ? 1 : -1, 100);
            }

            return false;
        }

        #endregion
        public override void Destroy()
        {
            // The base teardown runs first, then the blocker is removed so the player can pass.
            base.Destroy();
            CollisionData.RemoveRectangle(_blocker);
        }

    }
}
