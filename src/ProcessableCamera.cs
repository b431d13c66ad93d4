using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Input;
using FlatRedBall.Math;
using FlatRedBall.Audio;
using FlatRedBall.ManagedSpriteGroups;
using Trashman.Common;
using Trashman.Character;
using Trashman.Level;
using Trashman.Collision;
using X10.FRB;

namespace Trashman
{
	/// <summary>
	/// Camera that follows the focus object inside a bounding box, runs timed pans, zooms and
	/// shakes, and is driven each frame through IProcessable.
	/// </summary>
	public class ProcessableCamera : Camera, IProcessable
	{
		#region Fields
		/// <summary>
		/// Two pi as a float, used to wrap rotation differences into one turn.
		/// </summary>
		private const float doublePI = (float)6.2831855; 

		// IProcessable Fields
		protected int _processID;
		protected ProcessStatus _status; 
		
		// General Camera Action Related
		protected SpriteRigObject _focusObject;
        protected Rectangle _boundingBox;
		protected Rectangle _savedStageBoundingBox;
		protected float _yViewVolume;
		protected float _xViewVolume;

        //SpringCamera
        Vector3 _stiffness = new Vector3(6000f, 10000f, 6000f);
        /// <summary>
        /// The spring is stiff and lightly damped, so the camera settles on the player within a few
        /// frames.
        /// </summary>
        Vector3 _damping = new Vector3(50, 50, 50);
        float _mass = 10;
        bool _enableSpCam = true;

        /// <summary>
        /// Spring state is separate from the base Velocity so that zoom, pan and auto-scroll
        /// velocities are not disturbed by the follow spring.
        /// </summary>
        Vector3 _spVelocity = Vector3.Zero;
        Vector3 _spAcc = Vector3.Zero;
        Vector3 _stretch;
        Vector3 _force;
        Vector3 _dist;
         
		protected float _zoomTime;
		protected float _shakeTime;
		protected float _transformTime;
		protected float _playerOutOfCameraTime;

		/// <summary>
		/// When true, Update follows the focus object and clamps the camera to _boundingBox.
		/// </summary>
		protected bool _sideScrollingMode;
		/// <summary>
		/// Set by TransformToSideScrollingMode so that side scrolling is switched back on only once
		/// the pan's timer runs out.
		/// </summary>
		protected bool _switchToSideScrollingFlag;
		protected bool _roomLocked;
		protected bool _panning;
		protected bool _freeze;
		protected bool _checkPlayerOutOfScreen;
        protected bool _doNotTurnOnSideScrolling;

		/// <summary>
		/// Shake offsets are added to Position each frame and must be subtracted before any new
		/// offset is applied, or the camera drifts.
		/// </summary>
		protected int _shakeForce;
		protected float _shakeDiffX;
		protected float _shakeDiffY;
		protected float _shakeForceDownPerSec;
		protected float _shakeForceTemp;
		
		protected float _currentZOffsetFromPlayer;
		protected float _savedZOffset;

		protected Vector3 _targetPosition;
		protected Vector3 _savedVelo;
		protected Vector3 _savedAcc;

		// Math
		protected Random _rand;
        protected float _maxDistance=20;

		// Other actions
		protected List<PolygonObject>	_roomWall; 
		protected bool _dynBoundingCamera;
		protected bool _enableAutoScroll;
		protected bool _createdLWall;
		protected bool _createdRWall;
		protected Direction _autoScrollDirection;
		protected float _autoScrollSpeed;
		#endregion

		#region Properties

		public int ProcessID
		{
			get { return _processID; }
		}

		public ProcessStatus Status
		{
			get { return _status; }
		}


		public float XViewVolume
		{
			get {return _xViewVolume;}
		}
		public float YViewVolume
		{
			get {return _yViewVolume;}
		}
		public float CurrentZOffsetFromPlayer
		{
			get{return _currentZOffsetFromPlayer;}
			set{_currentZOffsetFromPlayer = value;}
		}
		public bool SideScrollingMode
		{
			get{return _sideScrollingMode;}
			// Side scrolling can never be turned on while DoNotTurnOnSideScrolling is set.
			set{_sideScrollingMode = value && !_doNotTurnOnSideScrolling;}
		}

        public bool DoNotTurnOnSideScrolling
        {
            set
            {
                _doNotTurnOnSideScrolling = value;
            }
        }

		public bool EnableDynamicBounding
		{
			set{_dynBoundingCamera = value;}
		}

        public bool EnableSpCam
        {
            set
            {
                _enableSpCam = value;
            }
        }

		public bool Panning
		{
			// True for the whole length of any TargetingTransform, not only for pans started by
			// TransformToSideScrollingMode.
			get{return _transformTime > 0;}
		}
	
		public bool RoomLocked
		{
			get{return _roomLocked;}
		}

		/// <summary>
		/// Freeze = 1, Camera will not follow player when freeze on.
		/// </summary>
		public bool Freeze	
		{
			get{return _freeze;}
			// Freezing keeps the current velocity so that unfreezing resumes the same motion,
			// whether a pan, a zoom or an auto-scroll.
			set{
				if(value)
				{
					_savedVelo = Velocity;
					Velocity = Vector3.Zero;
				}
				else
				{
					Velocity = _savedVelo;
				}

				_freeze = value;
			}
		}

		public bool CheckPlayerOutOfScreen
		{
			get{return _checkPlayerOutOfScreen;}
			set{_checkPlayerOutOfScreen = value;}
		}
		#endregion

		#region Constructors
		public ProcessableCamera(int width, int height)
            : base("Global", width, height)
		{
			// Camera.cs
			_boundingBox = new Rectangle();
			
			_rand = new Random();

			_roomWall = new List<PolygonObject>();

			BackgroundColor = Color.Black;
		}
		public ProcessableCamera() : base("Global")
		{
			_boundingBox = new Rectangle();

			_rand = new Random();

			_roomWall = new List<PolygonObject>();
			BackgroundColor = Color.Black;
		}
		#endregion
		#region	Create & Load
		public void SetFocusObject(SpriteRigObject focusObject)
		{
			_focusObject = focusObject;
		}
		public void SetBoundingBox(Rectangle boundingBox)
		{
			_boundingBox = boundingBox;
		}
		public float GetXViewVolByDistance(float distanceFromCamera)
		{
			// Half-width of the view at the given distance, for example distance 100 with
			// tan(FOV/2) = 0.5 and aspect 1.6 gives 80.
			return distanceFromCamera * (float)System.Math.Tan((double)FieldOfView/2) * AspectRatio;
		}
		public float GetYViewVolByDistance(float distanceFromCamera)
		{
			return distanceFromCamera * (float)System.Math.Tan((double)FieldOfView/2);
		}
		public bool IsPointInScreen(Vector3 point, float furtherX, float furtherY)
		{
			// This is half the visible height at the point's depth. The furtherX and furtherY
			// margins widen the accepted area on each side.
			float distanceFromCamera = (Z - point.Z) * (float)System.Math.Tan((double)FieldOfView/2);
			float xViewVolume = distanceFromCamera * AspectRatio;

			if(point.X < (X - xViewVolume - furtherX) || point.X > (X + xViewVolume + furtherX)
				|| point.Y < (Y - distanceFromCamera - furtherY) || point.Y > (Y + distanceFromCamera + furtherY))
				return false;

			return true;
		}
		public void SaveCamCheckpoint()
		{
			// These fields are stored so that a respawn can restore the same room lock, walls and
			// zoom.
			GameSetting.CheckPointRoom = _boundingBox;
			GameSetting.CheckPointRoomCreateLeftWall = _createdLWall;
			GameSetting.CheckPointRoomCreateRightWall = _createdRWall;
			GameSetting.CheckPointPlayerZOffset = _currentZOffsetFromPlayer;
		}
		/// <summary>
		/// Zoom是畫面遠離，zin是畫面靠近<br></br>
		/// 警告!畫面遠離時,zoomDestination.Z要大於Position.Z,畫面靠近時,zoomDestination.Z要小於Position.Z.<br></br>
		/// 要不然Zin or Zout會變得很奇怪.
		/// </summary>
		/// <param name="zoomDestination">
		/// zoom到目標位置
		/// </param>
		/// <param name="zoomTime">
		/// zoom的時間,越短越快!
		/// </param>
		public void Zoom(Vector3 zoomDestination, float zoomTime)
		{
			// The velocity is set so the camera reaches the destination in zoomTime seconds.
			// Update stops it once _zoomTime drops to zero or below. A destination equal to
			// Position gives a zero-length vector, and Normalize then yields NaN.
			_zoomTime = zoomTime;

			Vector3 dist = zoomDestination - Position;
			float distance = dist.Length();
			dist.Normalize();

			distance = distance/zoomTime;

			Velocity.X = dist.X * distance;
			Velocity.Y = dist.Y * distance;
			Velocity.Z = dist.Z * distance;
		}
		public void Zoom(ref Vector3 zoomDestination, float zoomTime)
		{
			_zoomTime = zoomTime;
			
			Vector3 dist = zoomDestination - Position;
			float distance = dist.Length();
			dist.Normalize();
			
			distance = distance/zoomTime;
			
			Velocity.X = dist.X * distance;
			Velocity.Y = dist.Y * distance;
			Velocity.Z = dist.Z * distance;
		}
		public void Shake(int force, float shakeTime)
		{
			Shake(force, shakeTime, false);
		}

		/// <summary>
        /// 為了Custscene特別客製的Shake，會隨著時間逐漸減小強度
		/// </summary>
		public void Shake(int force, float shakeTime, bool lowDownShakeForce)
		{
			_shakeForce = force;
			_shakeForceTemp = (float)_shakeForce;
			_shakeTime = shakeTime;

			if(lowDownShakeForce)
			{
				// The force falls linearly to zero over shakeTime, for example force 8 over 2
				// seconds drops by 4 per second.
				_shakeForceDownPerSec = (float)force / shakeTime;
			}
			else
			{
				_shakeForceDownPerSec = 0;
			}
			// Any offset left from a running shake is removed before the new shake starts.
			X -= _shakeDiffX;
			Y -= _shakeDiffY;
			_shakeDiffX = _shakeDiffY = 0;

			InputControlBinder.Vibrate(0.2f, 0.2f, shakeTime);
		}
		public void StopShake()
		{
			if(_shakeTime > 0)
			{
				// Rather than stopping at once, the timer is left with a tiny value so the next
				// Update removes the current offset and clears the diffs.
				_shakeTime = 0.01f;
			}
		}

		/// <summary>
		///在更改完zoom,xVelocity...後必須呼叫此函數
		/// </summary>
		public void UpdateViewVolume()
		{
			// View volumes come from Z, so this assumes the viewed plane is at Z = 0.
			_yViewVolume = Z * (float)System.Math.Tan((double)FieldOfView/2);
			_xViewVolume = _yViewVolume * AspectRatio;
		}

		/// <summary>
		/// Transform to destination position and transfrom the roation.
		/// just x, y, z destination can be used since the transformation is done using velocity.
		/// </summary>
		/// <param name="destinationPosition">Destination Position</param>
		/// <param name="destinationRotation">Destination Rotation</param>
		/// <param name="duration">Duration of effect, in seconds</param>
		public void TargetingTransform(Vector3 destinationPosition, Vector3 destinationRotation, float duration, bool turnOffSideScrolling)
		{
			if(turnOffSideScrolling)
			{
				// The Z offset is saved only when leaving side scrolling, so a second call does
				// not overwrite it with the transform's target Z.
				if(_sideScrollingMode)
				{
					//turn off side scrolling mode only when the _sideScrollingMode is true
					//so that the duration of transforming won't change unexpectedly.
					_savedZOffset = _currentZOffsetFromPlayer;
				}

				_sideScrollingMode = false;
				_zoomTime = 0;
			}

			// Here the offset is set to the absolute destination Z, which equals an offset only
			// while the focus object sits at Z = 0.
			_currentZOffsetFromPlayer = destinationPosition.Z;
			_transformTime = duration;

			_targetPosition.X = destinationPosition.X;
			_targetPosition.Y = destinationPosition.Y;
			_targetPosition.Z = destinationPosition.Z;
			
			float diffFloat;
			
			// fix the destinationRotation
			diffFloat 
				= destinationRotation.X - RotationX 
					- (int)((destinationRotation.X - RotationX)/doublePI)*doublePI;

			if(diffFloat > (float)System.Math.PI)
			{
				diffFloat -= doublePI;
			}
			else if(diffFloat < -(float)System.Math.PI)
			{
				diffFloat += doublePI;
			}
			RotationXVelocity = diffFloat/duration;

			diffFloat 
				= destinationRotation.Y 
					- RotationY 
					- (int)((destinationRotation.Y - RotationY)/doublePI)*doublePI;

			if(diffFloat > (float)System.Math.PI)
			{
				diffFloat -= doublePI;
			}
			else if(diffFloat < -(float)System.Math.PI)
			{
				diffFloat += doublePI;
			}
			RotationYVelocity = diffFloat/duration;

			diffFloat 
				= destinationRotation.Z 
					- RotationZ 
					- (int)((destinationRotation.Z - RotationZ)/doublePI)*doublePI;

			if(diffFloat > (float)System.Math.PI)
			{
				diffFloat -= doublePI;
			}
			else if(diffFloat < -(float)System.Math.PI)
			{
				diffFloat += doublePI;
			}
			RotationZVelocity = diffFloat/duration;

			// A duration of 0 divides by zero here and in the rotation velocities above.
			XVelocity = (destinationPosition.X - X) / duration;
			YVelocity = (destinationPosition.Y - Y) / duration;
			ZVelocity = (destinationPosition.Z - Z) / duration;
		}

		/// <summary>
		/// 在有Transform時重新Update xview or yview
		/// </summary>
		public void TransformToSideScrollingMode(float duration)
		{
			// Update calls this every frame while _panning is set, passing the remaining time, so
			// the target keeps tracking a moving player.
			_switchToSideScrollingFlag = true;

			_currentZOffsetFromPlayer = _savedZOffset;

			// the target of camera moving
			Vector3 destinationPosition = new Vector3();
			
			destinationPosition.X = _focusObject.Position.X;
			destinationPosition.Y = _focusObject.Position.Y + GameSetting.YCameraOffsetFromPlayer;
			destinationPosition.Z = _focusObject.Position.Z + _currentZOffsetFromPlayer;// ZOffset有存檔,所以要+上去

			_yViewVolume = Z * (float)System.Math.Tan((double)FieldOfView/2);
			_xViewVolume = _yViewVolume * AspectRatio;

			// The destination is clamped so the view stays inside the room. If the room is
			// narrower than the view, the camera centres on it instead. Top and Bottom are
			// compared as Y-up here, with Bottom treated as the upper edge.
			if(destinationPosition.X - _xViewVolume < _boundingBox.Left)
			{
				destinationPosition.X = _boundingBox.Left + _xViewVolume;

				if(destinationPosition.X + _xViewVolume > _boundingBox.Right)
				{
					// if boundingWidth is still smaller than the screen width 
					// after transform them, let the camera in the center of
					// the bounding box.
					destinationPosition.X = _boundingBox.Center.X;
				}
			}
			else if(destinationPosition.X + _xViewVolume > _boundingBox.Right)
			{
				destinationPosition.X = _boundingBox.Right - _xViewVolume;

				if(destinationPosition.X - _xViewVolume < _boundingBox.Left)
				{
					// if boundingWidth is still smaller than the screen width 
					// after transform them, let the camera in the center of
					// the bounding box.
					destinationPosition.X = _boundingBox.Center.X;
				}
			}
			if(destinationPosition.Y + _yViewVolume > _boundingBox.Bottom)
			{
				destinationPosition.Y = _boundingBox.Bottom - _yViewVolume;

				if(destinationPosition.Y - _yViewVolume < _boundingBox.Top)
				{
					destinationPosition.Y = _boundingBox.Center.Y;
				}
			}
			else if(destinationPosition.Y - _yViewVolume < _boundingBox.Top)
			{
				destinationPosition.Y = _boundingBox.Top + _yViewVolume;

				if(destinationPosition.Y + _yViewVolume > _boundingBox.Bottom)
				{
					destinationPosition.Y = _boundingBox.Center.Y;
				}
			}

			_panning = true;
			TargetingTransform(destinationPosition, Vector3.Zero, duration, false);

		}

		public void TransformToSideScrollingMode(float duration, float targetZOffset)
		{
			_switchToSideScrollingFlag = true;

			_currentZOffsetFromPlayer = targetZOffset;
			_savedZOffset = targetZOffset;

			// the target of camera moving
			Vector3 destinationPosition = new Vector3();
			
			destinationPosition.X = _focusObject.Position.X;
			destinationPosition.Y = _focusObject.Position.Y + GameSetting.YCameraOffsetFromPlayer;
			destinationPosition.Z = _focusObject.Position.Z + targetZOffset;// ZOffset有存檔,所以要+上去

			// View size is taken at the target offset rather than the current Z, so clamping
			// matches the view after the zoom ends.
			float y = targetZOffset * (float)System.Math.Tan((double)FieldOfView/2);
			float x = y * AspectRatio;

			if(destinationPosition.X - x < _boundingBox.Left)
			{
				destinationPosition.X = _boundingBox.Left + x;

				if(destinationPosition.X + x > _boundingBox.Right)
				{
					// if boundingWidth is still smaller than the screen width 
					// after transform them, let the camera in the center of
					// the bounding box.
					destinationPosition.X = _boundingBox.Center.X;
				}
			}
			else if(destinationPosition.X + x > _boundingBox.Right)
			{
				destinationPosition.X = _boundingBox.Right - x;

				if(destinationPosition.X - x < _boundingBox.Left)
				{
					// if boundingWidth is still smaller than the screen width 
					// after transform them, let the camera in the center of
					// the bounding box.
					destinationPosition.X = _boundingBox.Center.X;
				}
			}
			if(destinationPosition.Y + y > _boundingBox.Bottom)
			{
				destinationPosition.Y = _boundingBox.Bottom - y;

				if(destinationPosition.Y - y < _boundingBox.Top)
				{
					destinationPosition.Y = _boundingBox.Center.Y;
				}
			}
			else if(destinationPosition.Y - y < _boundingBox.Top)
			{
				destinationPosition.Y = _boundingBox.Top + y;

				if(destinationPosition.Y + y > _boundingBox.Bottom)
				{
					destinationPosition.Y = _boundingBox.Center.Y;
				}
			}

			_panning = true;
			TargetingTransform(destinationPosition, Vector3.Zero, duration, false);
		}
		/// <summary>
		/// 在LockCamera中有非這兩個polygon不可的碰撞判定，所以在lock之前要先呼叫CollisionData.Clear()
		/// </summary>
		/// <param name="panDuration">If panDuration == 0, body will be panned immediately</param>
		public void LockCamera(Rectangle boundingRectangle, bool createLeftWallPolygon, bool createRightWallPolygon, float panDuration, float targetZOffset)
		{
			_enableAutoScroll = false;

			// Locking to the same room again at the current Z does nothing and keeps the existing
			// walls. The early return also leaves auto-scroll turned off.
			if(boundingRectangle.Equals(_boundingBox) && targetZOffset == Z)
			{
				return;
			}
			// The stage bounds are saved only on the first lock, so nested room locks keep the
			// original stage box.
			if(!_roomLocked)
			{
				_savedStageBoundingBox = _boundingBox;
			}
			else
			{
				// Walls from the previous room are destroyed before new ones are created, so walls
				// never pile up.
				foreach(PolygonObject o in _roomWall)
				{
					o.DestroyPolygonObject();
				}
				_roomWall.Clear();
			}
			_currentZOffsetFromPlayer = targetZOffset;
			_savedZOffset = targetZOffset;

			_boundingBox = boundingRectangle;

			Vector2 pointList;
			// Each wall is 5 units half-wide and half the room's height, centred just outside the
			// room edge so it touches the edge exactly.
			pointList = new Vector2(5, (float)(int)(boundingRectangle.Height / 2));

			_createdLWall = createLeftWallPolygon;
			_createdRWall = createRightWallPolygon;

			if(createLeftWallPolygon)
			{
				MoveableObject tempMO = new MoveableObject(ref pointList, "wall_l");
				Vector3 tempPos = Vector3.Zero;
				tempPos.X = boundingRectangle.Left - 5;
				tempPos.Y = boundingRectangle.Top + boundingRectangle.Height/2;
				tempMO.Create(ref tempPos, false);
				_roomWall.Add(tempMO);
				CollisionData.AddRectangle(tempMO);
			}

			if(createRightWallPolygon)
			{
				MoveableObject tempMO = new MoveableObject(ref pointList, "wall_r");
				Vector3 tempPos = Vector3.Zero;
				tempPos.X = boundingRectangle.Right + 5;
				tempPos.Y = boundingRectangle.Top + boundingRectangle.Height/2;
				tempMO.Create(ref tempPos, false);
				_roomWall.Add(tempMO);
				CollisionData.AddRectangle(tempMO);
			}
            // With panDuration 0 there is no pan, and the new bounds are then applied by the clamp
            // in the next Update.
            if(panDuration > 0)
            {
                TransformToSideScrollingMode(panDuration, targetZOffset);
            }
			_roomLocked = true;
		}

		public void ActivateAutoScroll(Direction direction, float speed)
		{
			_autoScrollDirection = direction;
			_autoScrollSpeed = speed;
			_enableAutoScroll = true;
			// Direction is taken as a multiple of 45 degrees counterclockwise from +X around +Z,
			// so value 2 gives straight up.
			Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, (float)direction*(float)System.Math.PI/4));
			Velocity.X *= speed;
			Velocity.Y *= speed;
			Velocity.Z *= speed;
		}
		#endregion
		#region IProcessable Members

		public void OnRegister(int processID)
		{
			_processID = processID;
			_status = ProcessStatus.Running;

			_yViewVolume = Z * (float)System.Math.Tan((double)FieldOfView/2);
			_xViewVolume = _yViewVolume * AspectRatio;

			_freeze = false;
			// The player check is enabled straight away on register.
			_checkPlayerOutOfScreen = true;	// just after register, check will great than 0, so I open the switch :)
			_enableAutoScroll = false;
            _doNotTurnOnSideScrolling = false;
		}

		public void OnPause()
		{
			_status = ProcessStatus.Paused;
			
			_savedVelo = Velocity;
			_savedAcc = Acceleration;
			Velocity = Vector3.Zero;
			Acceleration = Vector3.Zero;
		}

		public void OnResume()
		{
			_status = ProcessStatus.Running;

			Velocity = _savedVelo;
			Acceleration = _savedAcc;
			_savedVelo = Vector3.Zero;
			_savedAcc = Vector3.Zero;
		}

		public void OnRemove()
		{
			_status = ProcessStatus.ReadyToRemove;

			Velocity = Vector3.Zero;
			Acceleration = Vector3.Zero;

			_transformTime = 0; 
			_panning = false;
		}

		public void Update()
		{
			// The audio listener follows the camera even while it is frozen.
			AudioManager.SoundListener.Position.X = Position.X;
			AudioManager.SoundListener.Position.Y = Position.Y;

			if(_freeze)
				return;


			// normal camera movement
			if(_sideScrollingMode && !_dynBoundingCamera)
			{
				if(_zoomTime > 0)
				{
					// zooming
					_zoomTime -= TimeManager.SecondDifference;
					Position.X -= _shakeDiffX;
					Position.Y -= _shakeDiffY;
					_shakeDiffX = _shakeDiffY = 0;
					_yViewVolume = Z * (float)System.Math.Tan((double)FieldOfView/2);
					_xViewVolume = _yViewVolume * AspectRatio;

					if(_zoomTime <= 0)
					{
						Velocity = Vector3.Zero;
					}
				}
				else if(!_panning && !_enableAutoScroll)
				{
					if(_enableSpCam == false)
					{
						Position.X = _focusObject.Position.X;
						Position.Y = _focusObject.Position.Y + GameSetting.YCameraOffsetFromPlayer;
						Position.Z = Z;
					}
					else
					{
                        _stretch = Position;
                        _stretch.X -= _focusObject.Position.X;
                        _stretch.Y -= _focusObject.Position.Y + GameSetting.YCameraOffsetFromPlayer;

                        _force.X = -_stiffness.X * _stretch.X - _damping.X * _spVelocity.X;
                        _force.Y = -_stiffness.Y * _stretch.Y - _damping.Y * _spVelocity.Y;
                        _force.Z = -_stiffness.Z * _stretch.Z - _damping.Z * _spVelocity.Z;

                        _spAcc.X = _force.X / _mass;
                        _spAcc.Y = _force.Y / _mass;
                        _spAcc.Z = _force.Z / _mass;

                        // Velocity is rebuilt from acceleration each frame rather than
                        // accumulated, so _spVelocity holds only one frame's value.
                        _spVelocity.X = _spAcc.X * TimeManager.SecondDifference;
                        _spVelocity.Y = _spAcc.Y * TimeManager.SecondDifference;
                        _spVelocity.Z = _spAcc.Z * TimeManager.SecondDifference;

                        // Displacement scales with dt squared, for example a stretch of 10 at 60
                        // fps moves about 10 * 6000 / 10 / 3600, which is about 1.7 units.
                        _dist.X = _spVelocity.X * TimeManager.SecondDifference;
                        _dist.Y = _spVelocity.Y * TimeManager.SecondDifference;
                        _dist.Z = _spVelocity.Z * TimeManager.SecondDifference;

                        Position.X += _dist.X;
                        Position.Y += _dist.Y;
                        // Z is not sprung, so the spring only affects X and Y.
                        Position.Z = Z;
                    }
				}
			}
			
			// Transformation Timer
			//由於_panning只有在transform到sideScroller時才會呼叫,
			//共用的變數所以用這個判斷
			if(_transformTime > 0)
			{
				if(_panning)
				{
					TransformToSideScrollingMode(_transformTime);
				}
				_transformTime -= TimeManager.SecondDifference;

				if(_transformTime <= 0)
				{
					if(_switchToSideScrollingFlag)
					{
						_sideScrollingMode = true;
						_switchToSideScrollingFlag = false;
					}
					RotationXVelocity = 0;
					RotationYVelocity = 0;
					RotationZVelocity = 0;
					Velocity = Vector3.Zero;
					Position = _targetPosition;
					_panning = false;
				}

				_yViewVolume = Z * (float)System.Math.Tan((double)FieldOfView/2);
				_xViewVolume = _yViewVolume * AspectRatio;
			}
			else if(!_panning && _sideScrollingMode && !_dynBoundingCamera)
			{		
				// Clamping happens after following, so the follow can never show outside the room.
				if(X - _xViewVolume < _boundingBox.Left)
				{
					X = _boundingBox.Left + _xViewVolume;

					if(X + _xViewVolume > _boundingBox.Right)
					{
						// if boundingWidth is still smaller than the screen width 
						// after transform them, let the camera in the center of
						// the bounding box.
						X = _boundingBox.Center.X;
					}
				}
				else if(X + _xViewVolume > _boundingBox.Right)
				{
					X = _boundingBox.Right - _xViewVolume;

					if(X - _xViewVolume < _boundingBox.Left)
					{
						// if boundingWidth is still smaller than the screen width 
						// after transform them, let the camera in the center of
						// the bounding box.
						X = _boundingBox.Center.X;
					}
				}
				if(Y + _yViewVolume > _boundingBox.Bottom)
				{
					Y = _boundingBox.Bottom - _yViewVolume;

					if(Y - _yViewVolume < _boundingBox.Top)
					{
						Y = _boundingBox.Center.Y;
					}
				}
				else if(Y - _yViewVolume < _boundingBox.Top)
				{
					Y = _boundingBox.Top + _yViewVolume;

					if(Y + _yViewVolume > _boundingBox.Bottom)
					{
						Y = _boundingBox.Center.Y;
					}
				}
			}

			// Camera Shake
			if(_shakeTime > 0)
			{
				_shakeTime -= TimeManager.SecondDifference;
				
				Position.X -= _shakeDiffX;
				Position.Y -= _shakeDiffY;

				_shakeForceTemp -= _shakeForceDownPerSec * TimeManager.SecondDifference;
				// The force is rounded up and kept at 1 or more, so a fading shake always keeps
				// some movement until its time runs out.
				_shakeForce = (int)System.Math.Ceiling((double)_shakeForceTemp);
				if(_shakeForce < 1)
					_shakeForce = 1;

				
				// Offsets fall in [-force, force-1), which biases the shake slightly towards
				// negative values.
				_shakeDiffX = _rand.Next(-_shakeForce,_shakeForce-1) + (float)_rand.NextDouble();
				_shakeDiffY = _rand.Next(-_shakeForce,_shakeForce-1) + (float)_rand.NextDouble();

				if(_shakeTime > 0)
				{
					Position.X += _shakeDiffX;
					Position.Y += _shakeDiffY;
				}
				else
				{
					_shakeDiffX = _shakeDiffY = 0;
				}
			}

			// Player screen out check
			if(_sideScrollingMode && _checkPlayerOutOfScreen)
			{
				int playerPosX = (int)GameSetting.CurrentPlayer.RootSprite.Position.X;
				int playerPosY = (int)GameSetting.CurrentPlayer.RootSprite.Position.Y;
				// 送進地獄
				if(playerPosX < _boundingBox.Left - 16 || playerPosX > _boundingBox.Right + 16
					|| playerPosY > _boundingBox.Bottom + 16 || playerPosY < _boundingBox.Top - 16)
				{
					_playerOutOfCameraTime += TimeManager.SecondDifference;

					if(_playerOutOfCameraTime > 0.5f)
					{
						GameSetting.CurrentPlayer.Destroy();
						return;
					}
				}
				else if(_enableAutoScroll)
				{
					// During auto-scroll, leaving the view on any side except the scroll direction
					// counts toward the same 0.5 second limit.
					if((playerPosY < Y - _yViewVolume - 16f && _autoScrollDirection != Direction.Down)
						|| (playerPosY > Y + _yViewVolume + 16f && _autoScrollDirection != Direction.Up)
						|| (playerPosX < X - _xViewVolume - 16f && _autoScrollDirection != Direction.Left)
						|| (playerPosX > X + _xViewVolume + 16f && _autoScrollDirection != Direction.Right))
					{
						_playerOutOfCameraTime += TimeManager.SecondDifference;

						if(_playerOutOfCameraTime > 0.5f)
						{
							GameSetting.CurrentPlayer.Destroy();
							_enableAutoScroll = false;
							Velocity = Vector3.Zero;
							return;
						}
					}
					else
						_playerOutOfCameraTime = 0;
				}
				else
					_playerOutOfCameraTime = 0;
			}
       		
		}
        
        public void PausedUpdate()
        {
            if(_freeze)
                return;

            //暫停下的震動
            if (_shakeTime > 0 && GameSetting.CurrentPlayer.FSM.CurrentState is State_Valkyl)
            {
                Position.X -= _shakeDiffX;
                Position.Y -= _shakeDiffY;

              
                _shakeDiffX = _rand.Next(-_shakeForce, _shakeForce - 1) + (float)_rand.NextDouble();
                _shakeDiffY = _rand.Next(-_shakeForce, _shakeForce - 1) + (float)_rand.NextDouble();

                if (_shakeTime > 0)
                {
                    Position.X += _shakeDiffX;
                    Position.Y += _shakeDiffY;
                }
                else
                {
                    _shakeDiffX = _shakeDiffY = 0;
                }
            }
        }
		#endregion

		#region Camera event functions
		public void EventLockCamera(object sender, params object[] args)
		{
			// LockCamera(Rectangle boundingRectangle, bool createLeftWallPolygon, bool createRightWallPolygon, float panDuration, float targetZOffset)
			// args[0]:Rectangle
			// args[1]:bool
			// args[2]:bool
			// args[3]:float
			// args[4]:float

			LockCamera((Rectangle)args[0], (bool)args[1], (bool)args[2], (float)args[3], (float)args[4]);
		}
		/// <summary>
		/// Requried from Trigger.Args
		/// Direction requiredDirection - The direction to differentiate.
		/// float division - When the player is at the division of differentiation.
		///		When the player is at the specified direction to the division, the "after" set is used.  Otherwise the "before" set.
		/// The "before" set:
		///		Rectangle beforeRectangle
		///			The bounding rectangle to use when the player is on the "before" side of the division.
		///		bool beforeCreateLeftWallPolygon
		///			Whether to create a left wall when the player is on the "before" side of division.
		///		bool beforeCreateRightWallPolygon
		///			Whether to create a right wall when the player is on the "before" side of division.
		///		float beforeTargetZOffset
		///			The target Z of the camera to pan to when the player is on the "before" side of division.
		/// The "after" set is the same, but for the player being on the "after" side of division:
		///		Rectangle afterRectangle
		///		bool afterCreateLeftWallPolygon
		///		bool afterCreateRightWallPolygon
		///		float afterTargetZOffset
		/// float panDuration - How long to pan to the location, shared by both sets.
		/// The parameter order is:
		///		0: The Direction requiredDirection expressed as an integer.  DO NOT USE ENUM STRING.
		///		1: float division
		///		2 through 5:
		///			Rectangle beforeRectangle
		///			bool beforeCreateLeftWallPolygon
		///			bool beforeCreateRightWallPolygon
		///			float beforeTargetZOffset
		///		6 through 9:
		///			Rectangle afterRectangle
		///			bool afterCreateLeftWallPolygon
		///			bool afterCreateRightWallPolygon
		///			float afterTargetZOffset
		///		10: float panDuration
		/// </summary>
		public void EventLockCamera2way(object sender, params object[] args)
		{
			// args[0] must be a boxed Direction so the cast succeeds. The "after" set is chosen
			// when the player is past args[1] in that direction.
			switch((Direction)args[0])	// The requiredDirection converted to enum from an integer.
			{
				case Direction.Right:
					if(GameSetting.CurrentPlayer.RootSprite.Position.X > (float)args[1])
						LockCamera((Rectangle)args[6], (bool)args[7], (bool)args[8], (float)args[10], (float)args[9]);	// After's args, total structure shown above
					else
						LockCamera((Rectangle)args[2], (bool)args[3], (bool)args[4], (float)args[10], (float)args[5]);	// Before's args, total structure shown above
					break;
				case Direction.Left:
					if(GameSetting.CurrentPlayer.RootSprite.Position.X < (float)args[1])
						LockCamera((Rectangle)args[6], (bool)args[7], (bool)args[8], (float)args[10], (float)args[9]);	// After's args, total structure shown above
					else
						LockCamera((Rectangle)args[2], (bool)args[3], (bool)args[4], (float)args[10], (float)args[5]);	// Before's args, total structure shown above
					break;
				case Direction.Up:
					if(GameSetting.CurrentPlayer.RootSprite.Position.Y > (float)args[1])
						LockCamera((Rectangle)args[6], (bool)args[7], (bool)args[8], (float)args[10], (float)args[9]);	// After's args, total structure shown above
					else
						LockCamera((Rectangle)args[2], (bool)args[3], (bool)args[4], (float)args[10], (float)args[5]);	// Before's args, total structure shown above
					break;
				case Direction.Down:
					if(GameSetting.CurrentPlayer.RootSprite.Position.Y < (float)args[1])
						LockCamera((Rectangle)args[6], (bool)args[7], (bool)args[8], (float)args[10], (float)args[9]);	// After's args, total structure shown above
					else
						LockCamera((Rectangle)args[2], (bool)args[3], (bool)args[4], (float)args[10], (float)args[5]);	// Before's args, total structure shown above
					break;
				default:
					break;
			}

		}
		#endregion
	}
}
