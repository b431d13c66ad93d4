/*
 * Reuses the sentinel wall, an invisible thin hitbox plus a player blocker, with 20 damage and a
 * knockback that always points the same way.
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
    /// Creates leviathan stage wall
    /// </summary>
    public class LeviathanStageWall : SentinelShadowWall
    {
        public LeviathanStageWall(Vector3 position)
            : base(position)
        {
            _damage = 20;
        }

        #region Collision Changes
        /// <summary>
        /// The base wall picks the push direction from which side of X 1880 it sits on. This one
        /// always knocks toward -1 with strength 100 and deals _damage.
        /// </summary>
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Damage player
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
                (hitObject as Player).KnockBack(-1, 100);
            }

            return false;
        }

        #endregion
    }
}
