/*
 * Builds an invisible, stationary hazard that hurts the player on contact and also stops the
 * player from passing through it. The constructor registers a rectangular collision polygon as an
 * enemy bullet. It also adds a slightly narrower axis-aligned rectangle to CollisionData as a
 * player blocker. OnRemove takes that blocker back out, so the two registrations begin and end
 * together.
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
    /// Creates sentinel wall thingy
    /// </summary>
    public class EnergyBlocker : Bullet
    {
        /// <summary>
        /// Player blocker added in the constructor and removed in OnRemove; it must stay paired
        /// with the enemy-bullet registration or the wall stays solid after removal.
        /// </summary>
        AxisAlignedRectangle _blocker;

        public EnergyBlocker(Vector3 position, Vector2 size)
            : base(null)
        {
            _bulletDirection = Direction.None;

            _sprite = new Sprite();
            _sprite.Position = position;
            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateRectangle(size.X, size.Y));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this as IProcessable);

            // The blocker is half a unit narrower than the hit polygon, so the damage area reaches
            // slightly past the solid edge; for example, a size of 16 by 40 gives a 15.5 by 40
            // blocker.
            _blocker = new AxisAlignedRectangle(size.X - 0.5f, size.Y);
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
                // Deals a fixed 1 point here rather than _damage.
                GameSetting.CurrentPlayer.ReceivedDamage(1);
                // Pushes the player away from the wall's centre with strength 100: +1 when the
                // player is to the right of the wall, -1 otherwise.
                GameSetting.CurrentPlayer.KnockBack(GameSetting.CurrentPlayer.RootSprite.X > _sprite.X ? 1 : -1, 100);
            }

            return false;
        }
        #endregion

        public override void OnRemove()
        {
            base.OnRemove();

            CollisionData.RemoveRectangle(_blocker);
        }
    }
}
