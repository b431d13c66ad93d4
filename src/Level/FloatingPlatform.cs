using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics.Model;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Level
{
    /// <summary>
    /// A platform that travels between two points and carries what stands on it (through its
    /// IMoveable velocity) and what it is loaded with. SetMoveDirection sets the path: a looping
    /// platform goes back and forth, waiting at each end; a one-way platform stops at the end, or
    /// leaves the level there when told to. It starts at once, when the player comes within
    /// ActivateRadius of it, or when Start is called.
    /// </summary>
    public class FloatingPlatform : MoveableObject, IModelAttachable, IStopable
    {
        protected PositionedModel _model;
        protected PositionedModel _leftModel;
        protected PositionedModel _rightModel;
        protected Vector3 _startPosition;
        protected Vector3 _endPosition;
        protected Vector3 _direction;
        protected float _speed;
        protected bool _loop;
        protected bool _destroyAtEnd;
        protected float _waitTime;
        protected float _waitLeft;
        protected bool _toEnd;
        protected bool _moving;
        protected bool _started;
        protected bool _stopped;
        protected float _stopTime;
        protected int _activateRadius;
        protected bool _playSoundOnStart;
        protected bool _explode;
        protected List<FloatingPlatform> _chain;
        protected ModelObject _loadedObject;

        #region Properties

        public PositionedModel Model
        {
            get { return _model; }
        }

        public bool Stopped
        {
            get { return _stopped; }
        }

        /// <summary>
        /// Half the side of the square around the platform that starts it when the player enters;
        /// 0 leaves the start to Start or SetMoveDirection.
        /// </summary>
        public int ActivateRadius
        {
            get { return _activateRadius; }
            set { _activateRadius = value; }
        }

        public bool PlaySoundOnStart
        {
            get { return _playSoundOnStart; }
            set { _playSoundOnStart = value; }
        }

        /// <summary>
        /// Whether the platform blows up when a one-way trip ends.
        /// </summary>
        public bool Explode
        {
            get { return _explode; }
            set { _explode = value; }
        }

        /// <summary>
        /// The list of platforms this one was spawned with; it takes itself out when it leaves
        /// the level.
        /// </summary>
        public List<FloatingPlatform> ChainBelongTo
        {
            get { return _chain; }
            set { _chain = value; }
        }

        /// <summary>
        /// The object riding on the platform; it is given the platform's velocity.
        /// </summary>
        public ModelObject LoadedObject
        {
            get { return _loadedObject; }
            set { _loadedObject = value; }
        }
        #endregion

        public FloatingPlatform(ref Vector2 size, string name)
            : base(ref size, name)
        {
            _model = new PositionedModel();
        }

        public PositionedModel AttachModel(string modelFile)
        {
            return ModelObject.LoadModel(_model, this, modelFile);
        }

        /// <summary>
        /// Sets the path from start to end. loop sends the platform back and forth, waiting
        /// waitTime at each end; startMoving starts it at once; destroyAtEnd takes a one-way
        /// platform out of the level when it arrives.
        /// </summary>
        public void SetMoveDirection(ref Vector3 start, ref Vector3 end, float speed, bool loop, bool startMoving, bool destroyAtEnd, float waitTime)
        {
            _startPosition = start;
            _endPosition = end;
            _speed = speed;
            _loop = loop;
            _destroyAtEnd = destroyAtEnd;
            _waitTime = waitTime;
            _toEnd = true;

            if (startMoving)
                Start();
        }

        public void SetMoveDirection(ref Vector3 start, ref Vector3 end, float speed, bool loop, bool startMoving, bool destroyAtEnd)
        {
            SetMoveDirection(ref start, ref end, speed, loop, startMoving, destroyAtEnd, 0f);
        }

        #region IStopable Members

        public void Start()
        {
            if (_destroyed)
                return;

            if (!_started && _playSoundOnStart)
                AudioManager.PlaySound("door");
            _started = true;
            _stopped = false;
            _waitLeft = 0f;
            Move();
        }

        /// <summary>
        /// A negative stopTime stops the platform until Start.
        /// </summary>
        public void Stop(float stopTime)
        {
            _stopped = true;
            _stopTime = stopTime;
            _moving = false;
            SetVelocity(Vector3.Zero);
        }
        #endregion

        public override void Update()
        {
            base.Update();

            if (_stopped)
            {
                if (_stopTime > 0f)
                {
                    _stopTime -= TimeManager.SecondDifference;
                    if (_stopTime <= 0f)
                        Start();
                }
                return;
            }

            if (!_started)
            {
                Vector3 player = GameSetting.CurrentPlayer.RootSprite.Position;
                if (_activateRadius > 0 && System.Math.Abs(player.X - X) <= _activateRadius
                    && System.Math.Abs(player.Y - Y) <= _activateRadius)
                {
                    Start();
                }
                return;
            }

            if (_waitLeft > 0f)
            {
                _waitLeft -= TimeManager.SecondDifference;
                if (_waitLeft <= 0f)
                    Move();
                return;
            }

            // Arrived once the target is no longer ahead along the direction of travel.
            Vector3 target = _toEnd ? _endPosition : _startPosition;
            if (_moving && Vector3.Dot(target - Position, _direction) <= 0f)
                Arrive(ref target);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            ModelManager.RemoveModel(_model);
        }

        /// <summary>
        /// Leaves collision, bullets and processing, and takes its load along.
        /// </summary>
        public override void DestroyPolygonObject()
        {
            base.DestroyPolygonObject();
            if (_loadedObject != null && !_loadedObject.Destroyed)
                _loadedObject.DestroyPolygonObject();
            if (_chain != null)
                _chain.Remove(this);
            ModelManager.RemoveModel(_model);
            if (_leftModel != null)
                ModelManager.RemoveModel(_leftModel);
            if (_rightModel != null)
                ModelManager.RemoveModel(_rightModel);
        }

        private void Move()
        {
            // A one-way platform that has arrived stays where it is.
            Vector3 direction = (_toEnd ? _endPosition : _startPosition) - Position;
            if (direction == Vector3.Zero)
                return;
            _direction = Vector3.Normalize(direction);
            _moving = true;
            SetVelocity(_direction * _speed);
        }

        private void Arrive(ref Vector3 target)
        {
            Position = target;
            _moving = false;
            SetVelocity(Vector3.Zero);

            if (_loop)
            {
                _toEnd = !_toEnd;
                if (_waitTime > 0f)
                    _waitLeft = _waitTime;
                else
                    Move();
                return;
            }

            // A one-way trip ends here for good.
            if (_explode)
            {
                Vector3 position = Position;
                OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "explosion");
                SoundLibrary.PlaySound(SoundFile.Boom);
                GameSetting.ActiveCamera.Shake(2, 0.8f);
            }
            if (_destroyAtEnd)
                DestroyPolygonObject();
        }

        /// <summary>
        /// Riders read the in-plane velocity through IMoveable; the load is moved along in the
        /// plane only.
        /// </summary>
        private void SetVelocity(Vector3 velocity)
        {
            _velocity.X = velocity.X;
            _velocity.Y = velocity.Y;
            XVelocity = velocity.X;
            YVelocity = velocity.Y;
            ZVelocity = velocity.Z;
            if (_loadedObject != null && !_loadedObject.Destroyed)
            {
                _loadedObject.Velocity.X = velocity.X;
                _loadedObject.Velocity.Y = velocity.Y;
            }
        }
    }
}
