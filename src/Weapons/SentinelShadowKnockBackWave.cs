/*
 * A weaker sentinel wave with 5 damage and a taller 32 by 48 hitbox. On contact it moves the
 * player to one of two fixed X positions and then knocks them back. It inherits the half-second
 * lifetime, the spawn sound and the particle burst from SentinelShadowWave.
 */
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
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
    public class SentinelShadowKnockBackWave : SentinelShadowWave
    {
        public SentinelShadowKnockBackWave(Vector3 position)
            : base(position)
        {
            _damage = 5;

            // Replaces the base 10 by 24 rectangle with a 32 by 48 one whose bottom edge sits on
            // the sprite's origin; the fifth point repeats the first to close the outline.
            _sprite.CollisionPolygon.Points = new Point[5]
                {
                    new Point(-16, 48),
                    new Point(16, 48),
                    new Point(16, 0),
                    new Point(-16, 0),
                    new Point(-16, 48)
                };
        }

        #region Collision Changes
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Damage player
            if (hitObject is Player)
            {
                GameSetting.CurrentPlayer.ReceivedDamage(_damage);
                // The player is snapped to X 1820 when the wave is left of 1880 and to X 1940
                // otherwise, 60 units either side of 1880, keeping its Y and Z. The knockback then
                // uses the same test to push +1 or -1 with strength 10.
                GameSetting.CurrentPlayer.RootSprite.Position = new Vector3(_sprite.X < 1880 ? 1820 : 1940, GameSetting.CurrentPlayer.RootSprite.Position.Y, GameSetting.CurrentPlayer.RootSprite.Position.Z);
                GameSetting.CurrentPlayer.KnockBack(_sprite.X < 1880 ? 1 : -1, 10);
            }

            return false;
        }

        #endregion
    }
}
