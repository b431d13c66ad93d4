using Microsoft.Xna.Framework;
using FlatRedBall;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// An area whose wind pushes the player along the wind velocity while the player is inside.
    /// </summary>
    public class WindyZone : PolygonObject
    {
        protected Vector3 _wind;

        public WindyZone(ref Vector2 size, ref Vector3 wind, string name)
            : base(ref size, name)
        {
            _wind = wind;
        }

        public override void Update()
        {
            base.Update();

            // The player clears its own velocity every frame, so the wind moves the position, as
            // a knock-back does.
            PositionedObject root = GameSetting.CurrentPlayer.RootSprite;
            if (IsPointInside(ref root.Position))
                root.Position += _wind * TimeManager.SecondDifference;
        }
    }
}
