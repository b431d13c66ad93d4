/*
 * Spawns collidable floating platforms at a fixed interval while the current player is inside an
 * active rectangle. Each is sent from a start point toward an end point and may carry a crate, a
 * breakable crate or a barrel. Every new platform and its load are created at the start point,
 * added to collision data and drawing, and given matching X and Y velocity, so the load rides
 * along. The constructor registers with the process manager, and OnRegister resets the timer and
 * numbering. Leaving the rectangle stops every platform and entering starts them again; spawning
 * happens only while the player stays inside.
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
    public class ContinuousFloatingPlatform : IProcessable
    {
        protected int                   _processID;
        protected int                   _index;
        protected ProcessStatus         _status;
        /// <summary>
        /// Live platforms in spawn order; each platform is handed this same list through
        /// ChainBelongTo.
        /// </summary>
        protected List<FloatingPlatform>   _platform;
        protected Vector3               _startPosition;
        protected Vector3               _endPosition;
        protected float                 _gap;
        protected float                 _speed;
        /// <summary>
        /// Seconds to the next spawn. It is zero after registration, so a platform appears on the
        /// Update after the player first enters.
        /// </summary>
        protected float                 _gapTime;
        protected bool                  _active;
        protected AxisAlignedRectangle  _activeArea;
        /// <summary>
        /// Each instance seeds its own generator at construction.
        /// </summary>
        protected Random                _rand;
        protected string                _name;
        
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
        #endregion
        
        /// <summary>
        /// Both positions are copied into fields; gap is the fixed spawn interval in seconds.
        /// </summary>
        public ContinuousFloatingPlatform( ref Vector3 startPosition, ref Vector3 endPosition, float gap, AxisAlignedRectangle activeArea, string name )
        {
            _status = ProcessStatus.Unregistered;
            _startPosition = startPosition;
            _endPosition = endPosition;
            _gap = gap;
            _activeArea = activeArea;
            _name = name;
            _platform = new List<FloatingPlatform>();
            _rand = new Random();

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

        /// <summary>
        /// Pause and resume only change status; platforms are left as they are.
        /// </summary>
        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Active;
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Unregistered;

            // Each platform leaves collision, processing and drawing with its load; a platform
            // takes itself out of _platform as it goes, so the loop runs over a copy.
            foreach( FloatingPlatform platform in _platform.ToArray() )
            {
                platform.DestroyPolygonObject();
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
                        // The wait restarts at exactly _gap, dropping any overshoot.
                        _gapTime = _gap;

                        // Every platform is 16 by 4; loads below use 12 by 12.
                        Vector2 size = new Vector2( 16f, 4f );
                        // The platform takes the current _index, which is bumped right after, so
                        // loads use _index - 1 to share the platform's number.
                        FloatingPlatform floatingPlatform = new FloatingPlatform( ref size, _name + _index.ToString() );

                        _index++;

                        // The platform is created at the start point and registered for collision,
                        // then set moving from start toward end at 40.
                        floatingPlatform.Create( ref _startPosition, false );
                        CollisionData.AddRectangle( floatingPlatform );

                        floatingPlatform.SetMoveDirection( ref _startPosition, ref _endPosition, 40f, false, true, true );
                        floatingPlatform.ChainBelongTo = _platform;
                        ModelManager.AddModel( floatingPlatform.AttachModel( "Content/LVL/GRP/Model/LV2_elevator_4" ) );
                        // The model sits 4 above the platform's own position.
                        floatingPlatform.Model.RelativeY = 4f;
                        _platform.Add( floatingPlatform );

                        // Next(4) yields 0 to 3: 0 leaves the platform empty, 1 adds a plain box,
                        // 2 a breakable box and 3 a barrel.
                        int randomNumber = _rand.Next( 4 );

                        switch( randomNumber )
                        {
                            case 1:
                                size = new Vector2( 12f, 12f );
                                floatingPlatform.LoadedObject = new ModelObject( ref size, _name + (_index - 1).ToString() + "load" );
                                // Loads start 16 up and 8 forward in Z from the platform's start
                                // point.
                                Vector3 platformPosition = new Vector3( 0f, 16f, 8f );
                                Vector3.Add( ref _startPosition, ref platformPosition, out platformPosition );
                                floatingPlatform.LoadedObject.Create( ref platformPosition , false);
                                CollisionData.AddRectangle( floatingPlatform.LoadedObject );
                                ModelManager.AddModel( floatingPlatform.LoadedObject.AttachModel( "Content/LVL/GRP/Model/SM_lv2_box" ) );
                                floatingPlatform.LoadedObject.Model.ScaleX = 1.5f;
                                floatingPlatform.LoadedObject.Model.ScaleY = 1.5f;
                                floatingPlatform.LoadedObject.Model.ScaleZ = 1.5f;
                                floatingPlatform.LoadedObject.Model.RelativeY = -12f;
                                // platformPosition is reused to hold the load's velocity: the
                                // platform's X and Y velocity with Z zero, so the load keeps pace
                                // with the platform.
                                platformPosition.X = floatingPlatform.Velocity.X;
                                platformPosition.Y = floatingPlatform.Velocity.Y;
                                platformPosition.Z = 0f;
                                floatingPlatform.LoadedObject.Velocity = platformPosition;
                                break;
                            case 2:
                                size = new Vector2( 12f, 12f );
                                // Breakable and barrel loads go to the sprite manager as drawable
                                // batches; their attached model is not passed to the model manager
                                // the way the plain box's is.
                                floatingPlatform.LoadedObject = new BreakableObject( ref size, _name + (_index - 1).ToString() + "load" );
                                platformPosition = new Vector3( 0f, 16f, 8f );
                                Vector3.Add( ref _startPosition, ref platformPosition, out platformPosition );
                                ( floatingPlatform.LoadedObject as BreakableObject ).Create( ref platformPosition, 40, false );
                                CollisionData.AddRectangle( floatingPlatform.LoadedObject );
                                floatingPlatform.LoadedObject.AttachModel( "Content/LVL/GRP/Model/SM_LV2_box_destroyable" );
                                FlatRedBall.SpriteManager.AddDrawableBatch( floatingPlatform.LoadedObject );
                                platformPosition.X = floatingPlatform.Velocity.X;
                                platformPosition.Y = floatingPlatform.Velocity.Y;
                                platformPosition.Z = 0f;
                                floatingPlatform.LoadedObject.Velocity = platformPosition;
                                break;
                            case 3:
                                size = new Vector2( 12f, 12f );
                                // The barrel is created through the BreakableObject overload, with
                                // the same arguments as the breakable box.
                                floatingPlatform.LoadedObject = new Barrel( ref size, _name + (_index - 1).ToString() + "load" );
                                platformPosition = new Vector3( 0f, 16f, 8f );
                                Vector3.Add( ref _startPosition, ref platformPosition, out platformPosition );
                                ( floatingPlatform.LoadedObject as BreakableObject ).Create( ref platformPosition, 40, false );
                                CollisionData.AddRectangle( floatingPlatform.LoadedObject );
                                floatingPlatform.LoadedObject.AttachModel( "Content/LVL/GRP/Model/SM_explosive_box" );
                                FlatRedBall.SpriteManager.AddDrawableBatch( floatingPlatform.LoadedObject );
                                platformPosition.X = floatingPlatform.Velocity.X;
                                platformPosition.Y = floatingPlatform.Velocity.Y;
                                platformPosition.Z = 0f;
                                floatingPlatform.LoadedObject.Velocity = platformPosition;
                                break;
                        }
                    }
                }
                else
                {
                    // Leaving the area stops spawning and halts every platform; the timer keeps
                    // its remaining time for when the player returns.
                    _active = false;
                    foreach( FloatingPlatform platform in _platform )
                    {
                        platform.Stop( -1f );
                    }
                }
            }
            else
            {
                // Entering restarts every platform; the spawn countdown resumes on the next
                // Update.
                if( _activeArea.IsPointInside( GameSetting.CurrentPlayer.RootSprite.Position.X, GameSetting.CurrentPlayer.RootSprite.Position.Y ) )
                {
                    _active = true;
                    foreach( FloatingPlatform platform in _platform )
                    {
                        platform.Start();
                    }
                }
            }
        }

        public void PausedUpdate()
        {
            
        }

    }
}
