/*
 * Level rectangle that other objects can stand on and ride, exposing a 2D velocity through
 * IMoveable together with a crushing flag.
 */
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Trashman.Common;
using X10.FRB;

namespace Trashman.Level
{   
    public class MoveableObject :PolygonObject,IMoveable
    {
        protected bool _crushingFlag;
        protected Vector2 _velocity;

        public bool CrushingFlag
        {
            get
            {
                return _crushingFlag; 
            }
            set
            {
                _crushingFlag = value;
            }
        }

        /// <summary>
        /// This Vector2 hides the inherited 3D Velocity; PolygonObject.Update reads it through
        /// IMoveable to move riders.
        /// </summary>
        public Vector2 Velocity
        {
            get { return _velocity; }
        }

        public MoveableObject(ref Vector2 size, string name)
            : base(ref size, name)
        { }
    }
}
