/*
 * Drives a row of spinning roller models and, optionally, a stream of objects carried along the
 * belt while the current player is inside an activation rectangle. Callers supply an appear
 * callback that produces a new carried object and a destroy callback that disposes of one. The
 * conveyor itself only keeps the list of objects in transit. Roller angular speed is multiplied by
 * the roller size to give the carried objects' linear speed, so belt and rollers move together.
 * Each Update starts or stops the rollers as the player enters or leaves, spawns an object every
 * interval, and returns objects past the destroy length through the destroy callback. Leaving the
 * rectangle or removal returns all of them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using X10.FRB;

namespace Trashman.Level
{
    public class BackgroundConveyor : IProcessable, IModelAttachable
    {
        protected int                           _processID;
        protected ProcessStatus                 _status;
        /// <summary>
        /// Acts as the roller radius. Rollers are placed twice this apart, so neighbours touch, and
        /// it converts angular speed to belt speed (speed = _velocity * _rollerSize).
        /// </summary>
        protected float                         _rollerSize;
        protected float                         _velocity; //angular velocity
        /// <summary>
        /// Seconds between spawned objects while active.
        /// </summary>
        protected float                         _interval;
        /// <summary>
        /// Countdown to the next spawn. It is zeroed on activation, so the first object appears in
        /// the same Update that starts the rollers.
        /// </summary>
        protected float                         _objectAppearTime;
        /// <summary>
        /// Distance past _objectStartPosition, on the positive side of the travel axis, after which
        /// a carried object goes to the destroy callback.
        /// </summary>
        protected float                         _destroyLength;
        protected Vector3                       _startPosition;
        protected Vector3                       _objectStartPosition;
        protected bool                          _zAxis; //true if it moves in z-axis, false if it moves in x-axis
        protected bool                          _clockwise;
        protected bool                          _activated;
        /// <summary>
        /// When false, the rollers still spin but nothing is spawned; objects given through
        /// AddShiftedObject are still moved and handed back.
        /// </summary>
        protected bool                          _shiftingObject;
        protected AxisAlignedRectangle          _activateBounding;
        /// <summary>
        /// Objects currently on the belt; each moves at the belt's linear speed on the travel axis.
        /// </summary>
        protected List<PositionedObject>        _shiftedObjects;
        protected PositionedModel[]             _model;
        protected string                        _name;

        public int ProcessID
        {
            get
            {
                return _processID;
            }
        }

        public ProcessStatus Status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Only the first roller is exposed as the representative model.
        /// </summary>
        public PositionedModel Model
        {
            get
            {
                return _model[0];
            }
        }

        /// <summary>
        /// The appear handler must return a new PositionedObject. It is invoked only when
        /// _shiftingObject is set.
        /// </summary>
        protected event ConveyorObjectAppearEventHandler OnObjectAppear;
        protected event ConveyorObjectDestroyEventHandler OnObjectDestroy;

        /// <summary>
        /// Both positions are Vector3 structs copied into fields, so later changes to the caller's
        /// vectors have no effect. Rollers are created empty here; AttachModel loads their model
        /// and OnRegister places them.
        /// </summary>
        public BackgroundConveyor( float rollerSize, int rollerNum, float velocity, float interval, ref Vector3 startPosition, ref Vector3 objectStartPosition, float destroyLength, bool shiftingObject, bool zAxis, bool clockwise, AxisAlignedRectangle activateBounding, ConveyorObjectAppearEventHandler onAppear, ConveyorObjectDestroyEventHandler onDestroy, string name )
        {
            _zAxis = zAxis;
            _clockwise = clockwise;
            _activateBounding = activateBounding;
            _shiftingObject = shiftingObject;
            // Each callback is wrapped only if one was given.
            if( onAppear != null )
            {
                OnObjectAppear = new ConveyorObjectAppearEventHandler( onAppear );
            }
            if( onDestroy != null )
            {
                OnObjectDestroy = new ConveyorObjectDestroyEventHandler( onDestroy );
            }
            _startPosition = startPosition;
            _objectStartPosition = objectStartPosition;
            _destroyLength = destroyLength;
            _rollerSize = rollerSize;
            _velocity = velocity;
            _interval = interval;
            _name = name;
            _model = new PositionedModel[rollerNum];
            for( int i = 0; i < rollerNum; i++ )
            {
                _model[i] = new PositionedModel();
            }
            _shiftedObjects = new List<FlatRedBall.PositionedObject>();
        }

        public PositionedModel[] AttachModel( string modelFile )
        {
            for( int i = 0; i < _model.Length; i++ )
            {
                // Every roller loads the same model file through the "PlayScreen" content manager
                // and is tagged with the conveyor name plus its index.
                _model[i].XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>( modelFile, "PlayScreen" );
                _model[i].ModelFileName = _name + i;
            }

            return _model;
        }

        /// <summary>
        /// Puts an outside object on the belt. It gets the belt's linear speed on the travel axis
        /// right away, whether or not the belt is running, and is later handed to the destroy
        /// callback like spawned objects.
        /// </summary>
        public void AddShiftedObject( FlatRedBall.PositionedObject newObject )
        {
            _shiftedObjects.Add( newObject );
            if( _zAxis )
            {
                // Linear speed is angular speed times roller size, positive along the axis when
                // clockwise. Example: _velocity 2 and _rollerSize 8 give 16 units per second.
                newObject.ZVelocity = ( _clockwise ? _velocity : -_velocity ) * _rollerSize;
            }
            else
            {
                newObject.XVelocity = ( _clockwise ? _velocity : -_velocity ) * _rollerSize;
            }
        }

        #region XYZ IProcessable Members

        public void OnRegister( int id )
        {
            _processID = id;
            _status = ProcessStatus.Active;

            Vector3 position = Vector3.Zero;
            if( _zAxis )
            {
                position.X = 0f;
                position.Y = 0f;
                for( int i = 0; i < _model.Length; i++ )
                {
                    // Rollers step two sizes apart along Z, forward when clockwise and backward
                    // otherwise. Example: size 8, clockwise, three rollers: offsets 0, 16 and 32
                    // from _startPosition.
                    position.Z = i * 2 * ( _clockwise ? _rollerSize : -_rollerSize );
                    Vector3.Add( ref _startPosition, ref position, out _model[i].Position );
                    _model[i].ScaleX = _rollerSize / 4f;
                    _model[i].ScaleY = _model[i].ScaleX;
                    // Z-axis rollers get a quarter turn about X and Z, and are spun later through
                    // RotationYVelocity instead of RotationZVelocity.
                    _model[i].RotationX = (float)Math.PI / 2f;
                    _model[i].RotationZ = (float)Math.PI / 2f;
                }
            }
            else
            {
                position.Y = 0f;
                position.Z = 0f;
                for( int i = 0; i < _model.Length; i++ )
                {
                    position.X = i * 2 * ( _clockwise ? _rollerSize : -_rollerSize );
                    Vector3.Add( ref _startPosition, ref position, out _model[i].Position );
                    _model[i].ScaleX = _rollerSize / 4f;
                    _model[i].ScaleY = _model[i].ScaleX;
                }
            }
            // Rollers start still; Update activates them once the player is inside the rectangle.
            _activated = false;
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;

            // Pausing stops roller spin on the axis in use and all motion of carried objects.
            // _activated is kept so OnResume knows whether to restart.
            for( int i = 0; i < _model.Length; i++ )
            {
                if( _zAxis )
                {
                    _model[i].RotationYVelocity = 0f;
                }
                else
                {
                    _model[i].RotationZVelocity = 0f;
                }
            }
            foreach( PositionedObject shiftedObject in _shiftedObjects )
            {
                shiftedObject.Velocity = Vector3.Zero;
            }
        }

        public void OnResume()
        {
            _status = ProcessStatus.Active;

            // Nothing restarts if the belt was inactive. Only the travel-axis velocity of carried
            // objects is restored.
            if( _activated )
            {
                if( _zAxis )
                {
                    for( int i = 0; i < _model.Length; i++ )
                    {
                        _model[i].RotationYVelocity = _clockwise ? -_velocity : _velocity;
                    }
                    foreach( PositionedObject shiftedObject in _shiftedObjects )
                    {
                        shiftedObject.ZVelocity = ( _clockwise ? _velocity : -_velocity ) * _rollerSize;
                    }
                }
                else
                {
                    for( int i = 0; i < _model.Length; i++ )
                    {
                        _model[i].RotationZVelocity = _clockwise ? -_velocity : _velocity;
                    }
                    foreach( PositionedObject shiftedObject in _shiftedObjects )
                    {
                        shiftedObject.XVelocity = ( _clockwise ? _velocity : -_velocity ) * _rollerSize;
                    }
                }
            }
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Unregistered;

            // Every carried object goes to the destroy callback before the list is emptied; the
            // rollers are left as they are.
            foreach( PositionedObject shiftedObject in _shiftedObjects )
            {
                OnObjectDestroy( shiftedObject );
            }
            _shiftedObjects.Clear();
        }

        public void Update()
        {
            // Entering the rectangle starts the rollers once; staying inside changes nothing here.
            if( _activateBounding.IsPointInside( ref GameSetting.CurrentPlayer.RootSprite.Position ) )
            {
                if( !_activated )
                {
                    if( _zAxis )
                    {
                        for( int i = 0; i < _model.Length; i++ )
                        {
                            // Roller spin is opposite in sign to the carried objects' velocity:
                            // clockwise gives negative spin and positive travel.
                            _model[i].RotationYVelocity = _clockwise ? -_velocity : _velocity;
                        }
                    }
                    else
                    {
                        for( int i = 0; i < _model.Length; i++ )
                        {
                            _model[i].RotationZVelocity = _clockwise ? -_velocity : _velocity;
                        }
                    }
                    _activated = true;
                    _objectAppearTime = 0f;
                }
            }
            else
            {
                if( _activated )
                {
                    if( _zAxis )
                    {
                        for( int i = 0; i < _model.Length; i++ )
                        {
                            _model[i].RotationYVelocity = 0f;
                        }
                    }
                    else
                    {
                        for( int i = 0; i < _model.Length; i++ )
                        {
                            _model[i].RotationZVelocity = 0f;
                        }
                    }
                    // Leaving the rectangle stops the rollers and hands every carried object to
                    // the destroy callback, so the belt restarts empty.
                    foreach( PositionedObject shiftedObject in _shiftedObjects )
                    {
                        OnObjectDestroy( shiftedObject );
                    }
                    _shiftedObjects.Clear();
                    _activated = false;
                }
            }

            if( _activated )
            {
                _objectAppearTime -= TimeManager.SecondDifference;
                // At most one object spawns per Update, and the timer restarts from _interval
                // without carrying over any overshoot.
                if( _objectAppearTime <= 0f )
                {
                    if( _shiftingObject )
                    {
                        PositionedObject appearObject = OnObjectAppear();
                        // Position is a struct value, so each object gets its own copy of the
                        // start point.
                        appearObject.Position = _objectStartPosition;
                        if( _zAxis )
                        {
                            appearObject.ZVelocity = ( _clockwise ? _velocity : -_velocity ) * _rollerSize;
                        }
                        else
                        {
                            appearObject.XVelocity = ( _clockwise ? _velocity : -_velocity ) * _rollerSize;
                        }
                        _shiftedObjects.Add( appearObject );
                    }
                    _objectAppearTime = _interval;
                }
                if( _zAxis )
                {
                    foreach( PositionedObject shiftedObject in _shiftedObjects )
                    {
                        // An object is removed once its coordinate passes the start plus
                        // _destroyLength. The break follows Remove because the enumerator is no
                        // longer usable after the list changes, so at most one object leaves per
                        // Update.
                        if( shiftedObject.Z > _objectStartPosition.Z + _destroyLength )
                        {
                            OnObjectDestroy( shiftedObject );
                            _shiftedObjects.Remove( shiftedObject );
                            break;
                        }
                    }
                }
                else
                {
                    foreach( PositionedObject shiftedObject in _shiftedObjects )
                    {
                        if( shiftedObject.X > _objectStartPosition.X + _destroyLength )
                        {
                            OnObjectDestroy( shiftedObject );
                            _shiftedObjects.Remove( shiftedObject );
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A paused conveyor does no work.
        /// </summary>
        public void PausedUpdate()
        {
        }

        #endregion

    }

}
