/*
 * Spawns a stream of background platforms, some carrying up to three boxes, that slide from a
 * start point toward an end point while the current player stands inside an active rectangle. The
 * constructor turns the two points and a speed into one shared velocity and a travel period, then
 * registers with the process manager; OnRegister takes the process id and resets the spawn timer
 * and numbering. Each Update checks the player against the rectangle. Inside, it counts down to
 * the next spawn and ages every object, removing those whose travel time is used up. On leaving,
 * every object is frozen; on re-entering, each gets the shared velocity back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using Trashman.Collision;

namespace Trashman.Level
{
    public class BackgroundContinuousFloatingPlatform : IProcessable
    {
        protected int                               _processID;
        protected int                               _index;
        /// <summary>
        /// Exclusive upper bound of the random whole number that scales each spawn's extra wait;
        /// Random.Next(1, _gapRange) needs it to be at least 1.
        /// </summary>
        protected int                               _gapRange;
        protected ProcessStatus                     _status;
        /// <summary>
        /// Every live platform and box in spawn order; all share _velocity, and each counts down
        /// its own MoveTime.
        /// </summary>
        protected List<BackgroundMovingObject>      _platform;
        /// <summary>
        /// Scratch list refilled each frame with expired objects, so they leave _platform after its
        /// enumeration ends rather than during it.
        /// </summary>
        protected List<BackgroundMovingObject>      _destroyedObject;
        protected Vector3                           _startPosition;
        protected Vector3                           _velocity;
        protected float                             _gap;
        protected float                             _speed;
        /// <summary>
        /// Seconds until the next spawn. It is zero after registration, so a platform appears on
        /// the Update after the player first enters.
        /// </summary>
        protected float                             _gapTime;
        /// <summary>
        /// Seconds an object needs to cover the start-to-end distance at _speed; every new object
        /// gets it as its MoveTime.
        /// </summary>
        protected float                             _period;
        protected bool                              _active;
        protected AxisAlignedRectangle              _activeArea;
        protected string                            _name;
        /// <summary>
        /// Static, so every instance draws from one shared random sequence.
        /// </summary>
        protected static Random                     _rand = new Random();

        #region Properties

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
 
        public List<BackgroundMovingObject> Platform
        {
            get 
            { 
                return _platform; 
            }
        }
        #endregion
        
        public BackgroundContinuousFloatingPlatform( Vector3 startPosition, Vector3 endPosition, float gap, int gapRange, float speed, AxisAlignedRectangle activeArea, string name )
        {
            _status = ProcessStatus.Unregistered;
            _startPosition = startPosition;
            _speed = speed;
            // The raw offset first gives the travel distance for the period, then is normalized
            // and rescaled to the chosen speed. Example: start (0,0,0), end (300,0,0) and speed 60
            // give a period of 5 seconds and a velocity of (60,0,0).
            _velocity = endPosition - startPosition;
            _period = _velocity.Length() / _speed;
            _velocity.Normalize();
            _velocity *= _speed;
            _gap = gap;
            _gapRange = gapRange;
            _activeArea = activeArea;
            _name = name;
            _platform = new List<BackgroundMovingObject>();
            _destroyedObject = new List<BackgroundMovingObject>();

            ProcessManager.AddProcess( this );
        }

        public void OnRegister( int processID )
        {
            _processID = processID;
            _status = ProcessStatus.Active;

            _active = false;
            _gapTime = 0f;
            _index = 0;
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;

            // Zeroing velocities freezes objects in place. Their MoveTime only counts down in
            // Update, and PausedUpdate does nothing.
            foreach( BackgroundMovingObject platform in _platform )
            {
                platform.Velocity = Vector3.Zero;
            }
        }

        public void OnResume()
        {
            _status = ProcessStatus.Active;

            // Motion comes back only if the player was inside the area; otherwise objects stay
            // still until Update sees the player re-enter.
            if( _active )
            {
                foreach( BackgroundMovingObject platform in _platform )
                {
                    platform.Velocity = _velocity;
                }
            }
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Unregistered;

            // Every object's model is taken out of the model manager.
            foreach( BackgroundMovingObject platform in _platform )
            {
                ModelManager.RemoveModel( platform );
            }
        }

        public void Update()
        {
            if( _active )
            {
                if( _activeArea.IsPointInside( GameSetting.CurrentPlayer.RootSprite.Position.X, GameSetting.CurrentPlayer.RootSprite.Position.Y ) )
                {
                    _gapTime -= TimeManager.SecondDifference;

                    if( _gapTime <= 0f )
                    {
                        // The next wait is _gap plus a whole number from 1 to _gapRange - 1, times
                        // a value in [0, 1). Example: gap 2 and gapRange 4 draw 1 to 3, so the
                        // wait falls in [2, 5) seconds.
                        _gapTime = _gap + _rand.Next( 1, _gapRange ) * (float)_rand.NextDouble();

                        BackgroundMovingObject platform = new BackgroundMovingObject();

                        platform.XnaModel = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>( "Content/LVL/GRP/Model/LV3_single_platform" );
                        // _index is bumped before naming, so the first platform is numbered 1. Its
                        // boxes reuse the same number, which ties them to their platform by name.
                        _index++;
                        platform.Name = _name + _index.ToString() + "Platform";
                        ModelManager.AddModel( platform );
                        platform.Position = _startPosition;
                        platform.Velocity = _velocity;
                        platform.MoveTime = _period;
                        platform.ScaleZ = 0.7f;
                        _platform.Add( platform );

                        // The bound calls Random.Next(4) again on every pass, so zero to three
                        // boxes are made and i never exceeds 2. Each index has its own offset from
                        // the start point: 8 back in Z, 8 forward in Z, or 16 up in Y.
                        for( int i = 0; i < _rand.Next( 4 ); i++ )
                        {
                            BackgroundMovingObject box = new BackgroundMovingObject();

                            box.XnaModel = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>( "Content/LVL/GRP/Model/SM_lv2_box" );
                            box.Name = _name + _index.ToString() + "Box" + i;
                            ModelManager.AddModel( box );
                            box.Position = _startPosition;
                            if( i == 0 )
                            {
                                box.Z -= 8f;
                            }
                            else if( i == 1 )
                            {
                                box.Z += 8f;
                            }
                            else if( i == 2 )
                            {
                                box.Y += 16f;
                            }
                            box.Velocity = _velocity;
                            box.MoveTime = _period;
                            _platform.Add( box );
                        }
                    }

                    _destroyedObject.Clear();
                    foreach( BackgroundMovingObject platform in _platform )
                    {
                        // Objects age only while the player is inside the area, so time spent
                        // frozen outside does not count toward removal.
                        platform.MoveTime -= TimeManager.SecondDifference;

                        if( platform.MoveTime <= 0f )
                        {
                            _destroyedObject.Add( platform );
                        }
                    }
                    // Removal happens here, after the scan, because removing from _platform while
                    // enumerating it would throw.
                    foreach( BackgroundMovingObject platform in _destroyedObject )
                    {
                        ModelManager.RemoveModel( platform );
                        _platform.Remove( platform );
                    }
                }
                else
                {
                    // Leaving the area stops spawning and aging and halts every object where it
                    // is.
                    _active = false;
                    foreach( BackgroundMovingObject platform in _platform )
                    {
                        platform.Velocity = Vector3.Zero;
                    }
                }
            }
            else
            {
                // Entering only restores motion this frame; countdown and spawning resume on the
                // next Update.
                if( _activeArea.IsPointInside( GameSetting.CurrentPlayer.RootSprite.Position.X, GameSetting.CurrentPlayer.RootSprite.Position.Y ) )
                {
                    _active = true;
                    foreach( BackgroundMovingObject platform in _platform )
                    {
                        platform.Velocity = _velocity;
                    }
                }

            }
        }

        /// <summary>
        /// Nothing moves or spawns while paused.
        /// </summary>
        public void PausedUpdate()
        {
            
        }

    }
}
