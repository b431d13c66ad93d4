using System;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics.Model;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// A door that slides its own height along openDirection when the player comes within
    /// openRange of it, and slides back once the player is out of range and further than
    /// CloseRange. A one-way door opens only for a player coming from the side opposite openWay,
    /// that is, travelling toward openWay. An inactive door stays as it is.
    /// </summary>
    public class BlastDoor : ModelObject
    {
        protected Direction _openDirection;
        protected bool _oneWayOpen;
        protected Direction _openWay;
        protected float _openVelocity;
        protected float _openRange;
        protected float _closeRange;
        protected Vector3 _originPosition;
        protected bool _activate;
        /// <summary>
        /// Whether the door is open or opening.
        /// </summary>
        protected bool _opened;
        /// <summary>
        /// Set while Close runs Open backward, so that Open knows it is no real opening.
        /// </summary>
        protected bool close;
        protected float _openTime;
        protected bool _firstFrameOpen;
        /// <summary>
        /// Whether the door's rectangle is in CollisionData; kept by doors that leave it while open.
        /// </summary>
        protected bool _checkCollision;

        public bool Activate
        {
            get { return _activate; }
            set
            {
                // An open door that is switched off shuts first, while it can still move.
                if (!value && _activate && _opened)
                {
                    _opened = false;
                    Close(_openVelocity);
                }
                _activate = value;
            }
        }

        public float CloseRange
        {
            get { return _closeRange; }
            set { _closeRange = value; }
        }

        public BlastDoor(ref Vector2 size, Direction openDirection, bool oneWayOpen, Direction openWay, float openVelocity, float openRange, string name)
            : base(ref size, name)
        {
            _openDirection = openDirection;
            _oneWayOpen = oneWayOpen;
            _openWay = openWay;
            _openVelocity = openVelocity;
            _openRange = openRange;
            _closeRange = openRange;
        }

        public override void Create(ref Vector3 position, bool addToScreen)
        {
            _originPosition = position;
            base.Create(ref position, addToScreen);
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            _firstFrameOpen = true;
            ModelManager.ConvertToManuallyUpdated(_model);
        }

        /// <summary>
        /// Moves toward the open place; a negative velocity moves back toward the origin.
        /// </summary>
        public virtual void Open(float openVelocity)
        {
            Notify();
            if (_activate)
            {
                if (!close && !_firstFrameOpen)
                    AudioManager.PlaySound("door");

                float angle = (int)_openDirection * MathHelper.PiOver4;
                Velocity.X = (float)Math.Cos(angle) * openVelocity;
                Velocity.Y = (float)Math.Sin(angle) * openVelocity;
                // The travel is the door's full height.
                _openTime = ScaleY * 2 / Math.Abs(openVelocity);
            }
            close = false;
        }

        /// <summary>
        /// Jumps to the fully open place, then runs Open backward so the door slides shut.
        /// </summary>
        public virtual void Close(float closeVelocity)
        {
            close = true;
            float angle = (int)_openDirection * MathHelper.PiOver4;
            Position = _originPosition;
            Position.X += (float)Math.Cos(angle) * ScaleY * 2;
            Position.Y += (float)Math.Sin(angle) * ScaleY * 2;
            AudioManager.PlaySound("doorclose");
            Open(-closeVelocity);
        }

        /// <summary>
        /// Wakes the door's model so it follows the door while it moves; Update puts it back to
        /// sleep once the door stops.
        /// </summary>
        protected void Notify()
        {
            ModelManager.ConvertToAutomaticallyUpdated(_model);
        }

        public override void Update()
        {
            base.Update();

            if (_openTime > 0f)
            {
                _openTime -= TimeManager.SecondDifference;
                if (_openTime <= 0f)
                {
                    Velocity = Vector3.Zero;
                    if (!_opened)
                        Position = _originPosition;
                    ModelManager.ConvertToManuallyUpdated(_model);
                }
            }

            if (_activate)
            {
                Vector3 player = GameSetting.CurrentPlayer.RootSprite.Position;
                float distance = player.X - _originPosition.X;
                bool fromOpenSide = !_oneWayOpen || (_openWay == Direction.Left ? distance > 0f : distance < 0f);
                bool inRange = fromOpenSide && Math.Abs(distance) <= _openRange
                    && Math.Abs(player.Y - _originPosition.Y) <= ScaleY * 2;

                if (!_opened)
                {
                    if (inRange)
                    {
                        _opened = true;
                        Open(_openVelocity);
                    }
                }
                else if (!inRange && Math.Abs(distance) > _closeRange)
                {
                    _opened = false;
                    Close(_openVelocity);
                }
            }
            _firstFrameOpen = false;
        }
    }
}
