using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using Trashman.Collision;

namespace Trashman.Level
{
    /// <summary>
    /// A moving wall that presses once when invoked, and keeps pressing while the player stays in
    /// its region. Partway through each press (NextWallInvokeFactor of the way) it invokes the
    /// walls in NextWall. It registers itself, and its attached polygon, as moving collision.
    /// </summary>
    public class CrushingWall : Piston
    {
        protected List<CrushingWall> _nextWall;
        protected float _nextWallInvokeFactor;
        protected bool _nextWallInvoked;
        protected bool _invoked;
        protected AxisAlignedRectangle _attachedPolygon;

        public List<CrushingWall> NextWall
        {
            get { return _nextWall; }
        }

        public float NextWallInvokeFactor
        {
            get { return _nextWallInvokeFactor; }
            set { _nextWallInvokeFactor = value; }
        }

        /// <summary>
        /// A further collision box that moves with the wall, placed by its relative position.
        /// </summary>
        public AxisAlignedRectangle AttachedPolygon
        {
            get { return _attachedPolygon; }
            set
            {
                _attachedPolygon = value;
                _attachedPolygon.AttachTo(this, false);
                CollisionData.AddMoveableObject(_attachedPolygon);
            }
        }

        public CrushingWall(ref Vector2 size, Vector3 start, Vector3 end, AxisAlignedRectangle region, string name)
            : base(ref size, start, end, region, 0f, name)
        {
            _nextWall = new List<CrushingWall>();
        }

        protected override bool Running
        {
            get { return _invoked && base.Running; }
        }

        public void Invoke()
        {
            _invoked = true;
            if (_state == 0)
            {
                _waitLeft = 0f;
                MoveTo(ref _endPosition, PressSpeed, 1);
            }
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            CollisionData.AddMoveableObject(this);
        }

        public override void Update()
        {
            base.Update();

            if (_state != 1)
            {
                _nextWallInvoked = false;
            }
            else if (!_nextWallInvoked && Vector3.Distance(_startPosition, Position)
                >= _nextWallInvokeFactor * Vector3.Distance(_startPosition, _endPosition))
            {
                _nextWallInvoked = true;
                foreach (CrushingWall wall in _nextWall)
                    wall.Invoke();
            }
        }
    }
}
