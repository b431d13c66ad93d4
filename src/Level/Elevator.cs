/*
 * Moves between stored floor heights by setting a constant vertical speed and stopping when the
 * target height is reached or passed. Floors must be added before the first Update, which places
 * the lift at InitialFloor. After that each Update checks whether the player stands on top. It
 * finishes a trip in progress or, when Activate is set and the lift is at rest, starts a new one
 * with GoTo.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics.Model;

namespace Trashman.Level
{
    /// <summary>
    /// A lift between floors, given as heights in the order AddFloor is called. It starts at
    /// InitialFloor. When the player steps on, it goes to the next floor; once the player is off,
    /// it goes back to SettleFloor.
    /// </summary>
    public class Elevator : MoveableObject, IModelAttachable
    {
        /// <summary>
        /// Vertical speed used for every trip, upward or downward.
        /// </summary>
        const float Speed = 40f;

        protected PositionedModel _model;
        protected List<float> _floors;
        /// <summary>
        /// -1 until the first Update. While a trip is in progress it differs from _targetFloor.
        /// </summary>
        protected int _currentFloor;
        protected int _targetFloor;
        protected int _initialFloor;
        protected int _settleFloor;
        protected bool _activate;
        /// <summary>
        /// Whether the player was on top during the previous Update. It lets a ride start only on
        /// the frame the player steps on.
        /// </summary>
        protected bool _playerOn;

        public PositionedModel Model
        {
            get { return _model; }
        }

        public int InitialFloor
        {
            get { return _initialFloor; }
            set { _initialFloor = value; }
        }

        public int SettleFloor
        {
            get { return _settleFloor; }
            set { _settleFloor = value; }
        }

        public bool Activate
        {
            get { return _activate; }
            set { _activate = value; }
        }

        public Elevator(ref Vector2 size, string name)
            : base(ref size, name)
        {
            _model = new PositionedModel();
            _floors = new List<float>();
            // No floor yet: the first Update places the lift at InitialFloor.
            _currentFloor = -1;
        }

        /// <summary>
        /// Floors are numbered by the order they are added, starting at 0. The int height is stored
        /// as a float.
        /// </summary>
        public void AddFloor(int y)
        {
            _floors.Add(y);
        }

        public PositionedModel AttachModel(string modelFile)
        {
            return ModelObject.LoadModel(_model, this, modelFile);
        }

        public override void Update()
        {
            base.Update();

            if (_currentFloor < 0)
            {
                _currentFloor = _targetFloor = _initialFloor;
                // InitialFloor must be a valid index into _floors, or the list indexer throws.
                Y = _floors[_initialFloor];
            }

            Vector3 top = Position;
            // The player test looks just above the top face, Y + ScaleY, and spans the lift's
            // ScaleX.
            top.Y += ScaleY + 2f;
            bool playerOn = ModelObject.PlayerTouches(top, ScaleX, 2f);

            if (_targetFloor != _currentFloor)
            {
                float target = _floors[_targetFloor];
                // The product is zero or negative once the target is reached or passed in the
                // direction of travel. For example, going up at 40 toward 50: at Y = 48 it is 2 ×
                // 40 > 0, so the lift keeps moving; at Y = 51 it is -40, so it snaps back to 50.
                if ((target - Y) * _velocity.Y <= 0f)
                {
                    Y = target;
                    _velocity.Y = 0f;
                    // The stored _velocity and YVelocity are kept equal, as in GoTo, so both are
                    // cleared together.
                    YVelocity = 0f;
                    _currentFloor = _targetFloor;
                }
            }
            else if (_activate)
            {
                // Only the step-on edge starts a ride. A player who stays on after arriving does
                // not go further, and one who stepped on during a trip will not trigger a ride
                // until they step off and on again. For example, with 3 floors the lift goes 0 → 1
                // → 2 → 0.
                if (playerOn && !_playerOn)
                {
                    GoTo((_currentFloor + 1) % _floors.Count);
                }
                else if (!playerOn)
                {
                    // Whenever nobody is on top, the lift heads for SettleFloor; GoTo ignores this
                    // when the lift is already there.
                    GoTo(_settleFloor);
                }
            }
            _playerOn = playerOn;
        }

        private void GoTo(int floor)
        {
            if (floor == _currentFloor)
                return;
            _targetFloor = floor;
            // The direction is chosen from the current height, so the same call works upward or
            // downward.
            _velocity.Y = _floors[floor] > Y ? Speed : -Speed;
            YVelocity = _velocity.Y;
        }
    }
}
