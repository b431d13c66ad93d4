/*
 * Models a collidable conveyor belt: a polygon object that reports a horizontal surface velocity
 * through IMoveable and shows a row of spinning roller models. The number of rollers comes from
 * the belt width, and they are laid out centred on the object's position at registration. Update
 * switches the rollers between manual and automatic updating as the current player enters or
 * leaves a fixed rectangle around the conveyor.
 */
using Microsoft.Xna.Framework;

using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using Trashman.Collision;
using Trashman.Common;

namespace Trashman.Level
{
    public class Conveyor : PolygonObject, IMoveable, IModelAttachable
    {
        protected bool              _crushingFlag;
        private float               _speed;
        private bool                _clockwise;
        private bool                _activated;
        private bool                _inView;
        private int                 _size;
        private AxisAlignedRectangle _activeRadius;
        private PositionedModel[]    _model;

        #region Properties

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
        /// Surface speed along X: +_speed when clockwise, -_speed otherwise, and zero when not
        /// activated.
        /// </summary>
        public Vector2 Velocity
        {
            get
            {
                return new Vector2( _activated ? _speed * ( _clockwise ? 1 : -1 ) : 0f, 0f );
            }
        }

        public PositionedModel Model
        {
            get
            {
                return _model[0];
            }
        }
        #endregion
        
        public Conveyor( ref Vector2 size, float speed, bool clockwise, bool start, string name )
            :base( ref size, name )
        {
            _clockwise = clockwise;
            _speed = speed;
            _activated = start;
            // One roller per 4 units of width, truncated: width 30 gives 7 rollers.
            _size = (int)size.X / 4;
            _model = new PositionedModel[ _size ];
            _inView = false;

            for( int i = 0; i < _size; i++ )
            {
                _model[i] = new PositionedModel();
            }
        }

        public PositionedModel[] AttachModel( string modelFile )
        {
            for( int i = 0; i < _size; i++ )
            {
                _model[i].XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>( modelFile, "PlayScreen" );
                _model[i].ModelFileName = mName + i;
                _model[i].Name = mName + i;
            }

            return _model;
        }

        #region XYZ IProcessable Members

        public override void OnRegister( int processID )
        {
            base.OnRegister( processID );

            Vector3 temp = new Vector3( 0f, 0f, 0f );
            for( int i = 0; i < _size; i++ )
            {
                // Rollers are spaced 8 apart and centred on Position: with 8 rollers the offsets
                // run from -28 to 28.
                temp.X = i * 8 - (_size - 1) * 4;
                Vector3.Add( ref Position, ref temp, out _model[i].Position );
                // Spin is speed divided by 5, negative when clockwise; a belt that did not start
                // activated keeps still rollers. Rollers begin manually updated until Update sees
                // the player nearby.
                _model[i].RotationZVelocity = _activated ? _speed / ( _clockwise ? -5 : 5 ) : 0f;
                ModelManager.ConvertToManuallyUpdated( _model[i] );
            }
            // The proximity rectangle is placed once, at the position held when registered.
            _activeRadius = new AxisAlignedRectangle( 200f, 150f );
            _activeRadius.Position = Position;

        }

        public override void OnPause()
        {
            base.OnPause();

            for( int i = 0; i < _size; i++ )
            {
                _model[i].RotationZVelocity = 0f;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            for( int i = 0; i < _size; i++ )
            {
                // Spin is rebuilt from _speed, the direction and _activated, the same way as at
                // registration.
                _model[i].RotationZVelocity = _activated ? _speed / ( _clockwise ? -5 : 5 ) : 0f;
            }
        }

        public override void OnRemove()
        {
            base.OnRemove();

            for( int i = 0; i < _size; i++ )
            {
                ModelManager.RemoveModel( _model[i] );
            }
        }

        public override void Update()
        {
            // _inView flips only on a change, so rollers are converted once per entry or exit, not
            // every frame.
            if( _inView )
            {
                if( !_activeRadius.IsPointInside( ref GameSetting.CurrentPlayer.RootSprite.Position ) )
                {
                    _inView = false;
                    for( int i = 0; i < _size; i++ )
                    {
                        // Rollers are taken off the model manager's automatic updates, so they
                        // stop turning while the player is away.
                        ModelManager.ConvertToManuallyUpdated( _model[i] );
                    }
                }

            }
            else
            {
                if( _activeRadius.IsPointInside( ref GameSetting.CurrentPlayer.RootSprite.Position ) )
                {
                    _inView = true;
                    for( int i = 0; i < _size; i++ )
                    {
                        ModelManager.ConvertToAutomaticallyUpdated( _model[i] );
                    }
                }
            }
        }

        #endregion
    }
}
