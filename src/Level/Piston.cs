using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math.Geometry;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// A press that, while the player is inside its region, shoots from start to end, holds,
    /// draws back slowly and rests, over and over. What stands on it rides along; a press with
    /// CrushingFlag set crushes what it pins.
    /// </summary>
    public class Piston : MoveableObject, IModelAttachable
    {
        protected const float PressSpeed = 64f;
        const float ReturnSpeed = 16f;
        const float HoldTime = 0.5f;
        const float RestTime = 0.5f;

        protected PositionedModel _model;
        protected Vector3 _startPosition;
        protected Vector3 _endPosition;
        protected AxisAlignedRectangle _region;
        protected Vector3 _direction;
        /// <summary>
        /// 0 resting at start, 1 pressing, 2 holding at end, 3 drawing back.
        /// </summary>
        protected int _state;
        protected float _waitLeft;

        public PositionedModel Model
        {
            get { return _model; }
        }

        /// <summary>
        /// The press runs from start to end, the way direction points; a phase of 1 starts it half
        /// a cycle after a piston of phase 0.
        /// </summary>
        public Piston(ref Vector2 size, Vector3 start, Vector3 end, AxisAlignedRectangle region, int phase, Direction direction, string name)
            : this(ref size, start, end, region, phase * CycleTime(start, end) / 2f, name)
        {
        }

        protected Piston(ref Vector2 size, Vector3 start, Vector3 end, AxisAlignedRectangle region, float delay, string name)
            : base(ref size, name)
        {
            _model = new PositionedModel();
            _startPosition = start;
            _endPosition = end;
            _region = region;
            _waitLeft = delay;
        }

        public PositionedModel AttachModel(string modelFile)
        {
            return ModelObject.LoadModel(_model, this, modelFile);
        }

        /// <summary>
        /// Whether the press keeps working.
        /// </summary>
        protected virtual bool Running
        {
            get { return _region.IsPointInside(ref GameSetting.CurrentPlayer.RootSprite.Position); }
        }

        public override void Update()
        {
            base.Update();

            switch (_state)
            {
                case 0:
                    if (_waitLeft > 0f)
                        _waitLeft -= TimeManager.SecondDifference;
                    else if (Running)
                        MoveTo(ref _endPosition, PressSpeed, 1);
                    break;
                case 1:
                    if (Reached(ref _endPosition))
                    {
                        _state = 2;
                        _waitLeft = HoldTime;
                    }
                    break;
                case 2:
                    _waitLeft -= TimeManager.SecondDifference;
                    if (_waitLeft <= 0f)
                        MoveTo(ref _startPosition, ReturnSpeed, 3);
                    break;
                case 3:
                    if (Reached(ref _startPosition))
                    {
                        _state = 0;
                        _waitLeft = RestTime;
                    }
                    break;
            }
        }

        protected void MoveTo(ref Vector3 target, float speed, int state)
        {
            _state = state;
            _direction = Vector3.Normalize(target - Position);
            SetVelocity(_direction * speed);
        }

        /// <summary>
        /// Stops on the target once it is no longer ahead.
        /// </summary>
        protected bool Reached(ref Vector3 target)
        {
            if (Vector3.Dot(target - Position, _direction) > 0f)
                return false;
            Position = target;
            SetVelocity(Vector3.Zero);
            return true;
        }

        private void SetVelocity(Vector3 velocity)
        {
            _velocity.X = velocity.X;
            _velocity.Y = velocity.Y;
            XVelocity = velocity.X;
            YVelocity = velocity.Y;
            ZVelocity = velocity.Z;
        }

        private static float CycleTime(Vector3 start, Vector3 end)
        {
            float distance = Vector3.Distance(start, end);
            return distance / PressSpeed + HoldTime + distance / ReturnSpeed + RestTime;
        }
    }
}
