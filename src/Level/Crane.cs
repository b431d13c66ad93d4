/*
 * Moves a model back and forth in a straight line between a start and an end point, but only while
 * the current player's root sprite is inside an activation rectangle. Update runs a small state
 * machine: the crane waits for the stop time at one end, travels to the other end, snaps onto that
 * end point, and then waits again. It fires reach callbacks when it arrives and hold callbacks on
 * every frame while it waits. OnRegister must run first to place the model and reset the state.
 * OnPause and OnResume freeze and later restore the motion of the model and of the objects in
 * DrewObject.
 */
using System;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Audio;
using FlatRedBall.Input;
using FlatRedBall.Math.Geometry;
using X10.FRB;

namespace Trashman.Level
{
    public class Crane : IProcessable, IModelAttachable
    {
        #region Properties
        public int ProcessID
        {
            get { return _processID; }
        }
        public ProcessStatus Status
        {
            get { return _status; }
        }
        
        public PositionedModel Model
        {
            get { return _model; }
        }
        /// <summary>
        /// Null when the crane was built with the constructor that takes no receiver.
        /// </summary>
        public BackgroundConveyor Receiver
        {
            get { return _receiver; }
        }
        /// <summary>
        /// Objects carried with the crane; their motion is saved and zeroed on pause, and any that
        /// are Sprites are removed when the player leaves the activation area.
        /// </summary>
        public PositionedObject[] DrewObject
        {
            get { return _drewObject; }
            set { _drewObject = value; }
        }
        public bool HitReceiver
        {
            get { return _hitReceiver; }
            set { _hitReceiver = value; }
        }
        #endregion

        #region Fields
        protected int _processID;
        protected ProcessStatus _status;
        protected PositionedModel _model;
        protected string _name;
        protected Vector3 _startPos;
        protected Vector3 _velocity;
        protected float _moveRange;
        /// <summary>
        /// Seconds spent waiting at each end point.
        /// </summary>
        protected float _stopTime;
        /// <summary>
        /// Countdown in seconds for the current phase, which is either waiting or travelling.
        /// </summary>
        protected float _delayTime;
        protected bool _activated;
        protected bool _back;
        protected bool _stopped;
        protected bool _hitReceiver;
        protected AxisAlignedRectangle _activateBounding;
        protected BackgroundConveyor _receiver;
        protected PositionedObject[] _drewObject;

        protected event CraneActivityEventHandler OnHoldStartPoint;
        protected event CraneActivityEventHandler OnHoldEndPoint;
        protected event CraneActivityEventHandler OnReachStartPoint;
        protected event CraneActivityEventHandler OnReachEndPoint;
        #endregion

        #region Methods
        /// <summary>
        /// _velocity becomes the unit direction from start to end scaled by speed, and _moveRange
        /// keeps the distance. For example, start (0,0,0), end (0,10,0) and speed 5 give a range of
        /// 10 and a velocity of (0,5,0), so one trip takes 2 seconds. Each handler is wrapped
        /// through Invoke, so a null handler throws here.
        /// </summary>
        public Crane(ref Vector3 startPosition, ref Vector3 endPosition,
             float speed, float stopTime, AxisAlignedRectangle activateBounding,
             CraneActivityEventHandler onHoldStartPoint,
             CraneActivityEventHandler onHoldEndPoint,
             CraneActivityEventHandler onReachStartPoint,
             CraneActivityEventHandler onReachEndPoint,
             string name)
         {
            this._startPos = startPosition;
            this._velocity = endPosition - startPosition;
            this._moveRange = this._velocity.Length();
            this._velocity.Normalize();
            this._velocity *= speed;
            this._stopTime = stopTime;

            this._activateBounding = activateBounding;
            this._name = name;

            this.OnHoldStartPoint = new CraneActivityEventHandler(onHoldStartPoint.Invoke);
            this.OnHoldEndPoint = new CraneActivityEventHandler(onHoldEndPoint.Invoke);
            this.OnReachStartPoint = new CraneActivityEventHandler(onReachStartPoint.Invoke);
            this.OnReachEndPoint = new CraneActivityEventHandler(onReachEndPoint.Invoke);

            _model = new PositionedModel();
         }

        /// <summary>
        /// Same setup as the other constructor, and also stores the conveyor exposed through
        /// Receiver.
        /// </summary>
        public Crane(ref Vector3 startPosition, ref Vector3 endPosition,
             float speed, float stopTime, AxisAlignedRectangle activateBounding,
             CraneActivityEventHandler onHoldStartPoint,
             CraneActivityEventHandler onHoldEndPoint,
             CraneActivityEventHandler onReachStartPoint,
             CraneActivityEventHandler onReachEndPoint,
             BackgroundConveyor receiver, string name)
        {
            this._startPos = startPosition;
            this._velocity = endPosition - startPosition;
            this._moveRange = this._velocity.Length();
            this._velocity.Normalize();
            this._velocity *= speed;
            this._stopTime = stopTime;

            this._activateBounding = activateBounding;
            this._name = name;
            this._receiver = receiver;

            this.OnHoldStartPoint = new CraneActivityEventHandler(onHoldStartPoint.Invoke);
            this.OnHoldEndPoint = new CraneActivityEventHandler(onHoldEndPoint.Invoke);
            this.OnReachStartPoint = new CraneActivityEventHandler(onReachStartPoint.Invoke);
            this.OnReachEndPoint = new CraneActivityEventHandler(onReachEndPoint.Invoke);

            _model = new PositionedModel();
        }
        public PositionedModel AttachModel(string modelFile)
        {
            // Loads the model into the "PlayScreen" content manager; ModelFileName is given the
            // crane's name, not the file path.
            _model.XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>(modelFile, "PlayScreen");
            _model.ModelFileName = _name;

            return _model;
        }
        public void OnRegister(int id)
        {
            // Leaves the crane inactive and stopped at the start point; only Update can activate
            // it.
            _processID = id;
            _status = ProcessStatus.Alive;
            this._model.Position = this._startPos;
            this._activated = false;
            this._back = false;
            this._stopped = true;
        }
        public void OnPause()
        {
            _status = ProcessStatus.Pause;
            this._model.Velocity = Vector3.Zero;
            
            // Motion of the carried objects is saved only when the crane is active and has
            // objects.
            if (!_activated) return;
            if (_drewObject == null) return;

            // save velocities, so that they can be restored on resume
            savedVelo = new Vector3[_drewObject.Length];
            savedAcc = new Vector3[_drewObject.Length];
            savedRotZ = new float[_drewObject.Length];
            for (int i = 0; i < _drewObject.Length; ++i)
            {
                savedVelo[i] = _drewObject[i].RelativeVelocity;
                savedAcc[i] = _drewObject[i].RelativeAcceleration;
                savedRotZ[i] = _drewObject[i].RelativeRotationZVelocity;
                _drewObject[i].RelativeVelocity = Vector3.Zero;
                _drewObject[i].RelativeAcceleration = Vector3.Zero;
                _drewObject[i].RelativeRotationZVelocity = 0f;
            }
        }
        /// <summary>
        /// Filled by OnPause and read back index by index in OnResume.
        /// </summary>
        Vector3[] savedVelo, savedAcc;
        float[] savedRotZ;
        public void OnResume()
        {
            _status = ProcessStatus.Alive;
            if (_activated)
            {
                // A stopped crane keeps zero velocity; a moving one gets its direction back from
                // _back.
                if (!_stopped) this._model.Velocity = _back ? -_velocity : _velocity;

                if (_drewObject == null) return;
                for (int i = 0; i < _drewObject.Length; ++i)
                {
                    _drewObject[i].RelativeVelocity = savedVelo[i];
                    _drewObject[i].RelativeAcceleration = savedAcc[i];
                    _drewObject[i].RelativeRotationZVelocity = savedRotZ[i];
                }
            }
        }
        public void OnRemove()
        {
            _status = ProcessStatus.Dead;
        }
        public void Update()
        {
            if (_activated)
            {
                // Leaving the activation area halts the model where it is and ends the cycle until
                // the player re-enters.
                if (!_activateBounding.IsPointInside(
                    ref GameSetting.CurrentPlayer.RootSprite.Position))
                {
                    _activated = false;
                    this._model.Velocity = Vector3.Zero;
                    if (_drewObject != null)
                    {
                        foreach (var drewObject in _drewObject)
                            if (drewObject is Sprite)
                                SpriteManager.RemoveSpriteOneWay(drewObject as Sprite);
                    }
                    return;
                }

                _delayTime -= TimeManager.SecondDifference;

                if (_delayTime <= 0)
                {
                    // The wait is over: start travelling and set the countdown to the travel time,
                    // range divided by speed (10 / 5 = 2 seconds in the constructor example).
                    if (_stopped)
                    {
                        this._model.Velocity = _back ? -_velocity : _velocity;
                        this._stopped = false;
                        _delayTime = _moveRange / _velocity.Length();
                    }
                    else
                    {
                        // The trip is over: the position is snapped onto the exact end point,
                        // which removes any overshoot from frame-step movement. _back is read
                        // before it is toggled, so a forward trip (_back false) lands at start +
                        // direction * range, the end point. After the toggle, _back being true
                        // means the end was just reached, so OnReachEndPoint fires.
                        this._model.Velocity = Vector3.Zero;
                        this._model.Position = this._startPos + (_back ?
                            Vector3.Zero : (Vector3.Normalize(_velocity) * _moveRange));
                        this._stopped = true;
                        _delayTime = _stopTime;
                        _back = !_back;
                        if (_back) OnReachEndPoint(this);
                        else OnReachStartPoint(this);
                    }
                }
                else
                {
                    // Hold callbacks fire on every frame of the wait, not just once.
                    if (_stopped)
                    {
                        if (_back) OnHoldEndPoint(this);
                        else OnHoldStartPoint(this);
                    }
                }
            }
            else if (_activateBounding.IsPointInside(
                ref GameSetting.CurrentPlayer.RootSprite.Position))
            {
                // Entering the area always restarts from the start point with a full stop-time
                // wait, and OnReachStartPoint fires.
                _activated = true;
                _back = false;
                _stopped = true;
                this._model.Position = this._startPos;
                _delayTime = _stopTime;
                OnReachStartPoint(this);
            }
        }
        /// <summary>
        /// No work is done while paused; the state frozen by OnPause stays as it is until OnResume.
        /// </summary>
        public void PausedUpdate()
        {
        }
        #endregion
    }
}
