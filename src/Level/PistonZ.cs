using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using Trashman.Collision;

namespace Trashman.Level
{
    /// <summary>
    /// A press that shoots out of the background into the play plane (Z 0); it blocks the way only
    /// while it is near the plane, as a Z-axis door does.
    /// </summary>
    public class PistonZ : Piston
    {
        protected bool _checkCollision;

        public PistonZ(ref Vector2 size, Vector3 position, AxisAlignedRectangle region, float delay, string name)
            : base(ref size, position, new Vector3(position.X, position.Y, 0f), region, delay, name)
        {
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            // Created into the level collision, like a closed Z-axis door.
            _checkCollision = true;
        }

        public override void Update()
        {
            base.Update();

            if (_checkCollision && Z < -18f)
            {
                CollisionData.RemoveRectangle(this);
                _checkCollision = false;
            }
            else if (!_checkCollision && Z > -18f)
            {
                CollisionData.AddRectangle(this);
                _checkCollision = true;
            }
        }
    }
}
