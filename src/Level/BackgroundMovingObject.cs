/*
 * A background model that also tracks its remaining seconds of travel.
 */
using Microsoft.Xna.Framework;

using FlatRedBall;
using FlatRedBall.Graphics.Model;

namespace Trashman.Level
{
    public class BackgroundMovingObject : PositionedModel
    {
        public float MoveTime;
    }
}
