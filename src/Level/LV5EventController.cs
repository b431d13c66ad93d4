/*
 * Drives the level-five lock visuals. These are one central sprite and four tinted, tilted ring
 * sprites, plus up to five unlocker objects, each created only for an event not yet set in
 * GameSetting.LV5UnlockedEvent. GetInstance builds one shared instance lazily and DeleteInstance
 * drops it. OnRegister adds the sprites to the SpriteManager, places them and applies any
 * already-unlocked events. Update then spins the rings and advances the unlockers each frame, and
 * OnRemove takes everything out again. The release methods start a grow-and-fade animation, and
 * Update hides the sprite once its alpha reaches zero.
 */
namespace Trashman.Level
{
	#region Using Statements
	using System;
	
	using X10.FRB;
	using FlatRedBall;
	using FlatRedBall.Math;
	using FlatRedBall.Audio;
	using FlatRedBall.IO;
	using FlatRedBall.ManagedSpriteGroups;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Trashman.ParticleEffects;
	using Trashman.Collision;
	
	using FlatRedBall.Graphics;
	using FlatRedBall.Graphics.Model;
	using FlatRedBall.Graphics.Animation;
	using FlatRedBall.Graphics.Particle;

	using Key = Microsoft.Xna.Framework.Input.Keys;


	using X10.Trashman.AssetLoader.Content.EMX.TMD;
	#endregion

	public class LV5EventController : X10.FRB.IProcessable
	{
        /// <summary>
        /// DeleteInstance only clears this reference; it does not remove sprites or destroy
        /// unlockers, so OnRemove has to run before it.
        /// </summary>
        private static LV5EventController _instance = null;
        protected int _processID;
        protected ProcessStatus _status;

        public int ProcessID
        {
            get { return _processID; }
        }
        public ProcessStatus Status
        {
            get { return _status; }
        }

		/// <summary>
		/// Central lock sprite, built at scale 16; Locker0Release grows it at 60 scale units per
		/// second.
		/// </summary>
		protected FlatRedBall.Sprite _locker0;

        /// <summary>
        /// The four arrays below are parallel and indexed 0 to 3 by ring. Axis X and Y are tilt
        /// angles in radians about Right and then Up. Normal is Backward turned by those tilts.
        /// Angle is the accumulated spin, and the spin factor multiplies the spin speed: 1 until
        /// released, then 5.
        /// </summary>
        protected FlatRedBall.Sprite[] _locker;
		protected Vector3[] _lockerNormal;
		protected Vector2[] _lockerAxis;
		protected float[] _lockerAngle;
		protected float[] _lockerSpinFactor;

		/// <summary>
		/// One slot per event index 0 to 4; a slot stays null when its event was already unlocked
		/// at construction.
		/// </summary>
		protected LV5EventUnlocker[] _unlocker;

		private LV5EventController()
        {
            //Initialize
			_locker0 = new FlatRedBall.Sprite();
			_locker0.Texture = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Content/LVL/GRP/lv5_node_03");
			_locker0.ScaleX = 16f;
			_locker0.ScaleY = 16f;

			_locker = new FlatRedBall.Sprite[4];
			// Each ring shares the node texture but is drawn at scale 60, almost four times the
			// central sprite.
			for( int i=0; i<4; i++ )
			{
				_locker[i] = new FlatRedBall.Sprite();
				_locker[i].Texture = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Content/LVL/GRP/lv5_node_03");
				_locker[i].ScaleX = 60f;
				_locker[i].ScaleY = 60f;
			}

			_lockerNormal = new Vector3[4];
			_lockerAngle = new float[4];
			_lockerAxis = new Vector2[4]; 
			_lockerSpinFactor = new float[4]{1f,1f,1f,1f};

			_unlocker = new LV5EventUnlocker[5];

			TimedEmitParticlePool.Instance.LoadParticle( "scatter", new Emitterscatter(), 5 );
			// The last three Create arguments are 0/1 values that match the tint of the locker
			// tied to the same event, for example 1,0,0 for event 1 and the red ring.
			for( int i=0; i<5; i++ )
			{
				if( !GameSetting.LV5UnlockedEvent[i] )
				{
					_unlocker[i] = new LV5EventUnlocker();
					switch( i )
					{
					case 0:
						_unlocker[i].Create(new Vector3( 584, 688,0 ), 1, 0, 1 );
						break;
					case 1:
						_unlocker[i].Create(new Vector3( 776, 920,0 ), 1, 0, 0 );
						break;
					case 2:
						_unlocker[i].Create(new Vector3( 936, 1144,0 ), 0, 1, 0 );
						break;
					case 3:
						_unlocker[i].Create(new Vector3( 2240, 1056,0 ), 0, 1, 1 );
						break;
					case 4:
						_unlocker[i].Create(new Vector3( 1240, 1480,0 ), 1, 1, 0 );
						break;
					}
				}
			}
        }


		/// <summary>
		/// The first call builds the controller and loads its textures; later calls return that
		/// same object until DeleteInstance clears it.
		/// </summary>
		public static LV5EventController GetInstance()
		{
			if( _instance == null )
			{
				_instance = new LV5EventController();
			}
			
			return _instance;
		}
		public static void DeleteInstance()
		{
			_instance = null;
		}

		/// <summary>
		/// number is an event index 0 to 4, the same index used for _unlocker and LV5UnlockedEvent.
		/// </summary>
		public void UnlockerRelease( int number )
		{
			_unlocker[number].Unlock();
		}

		/// <summary>
		/// number is a ring index 0 to 3, not an event index. Scale grows by 100 per second and
		/// alpha drops by 1 per second, so a fully opaque ring fades out in about one second while
		/// spinning five times faster.
		/// </summary>
		public void LockerRelease( int number )
		{
			_locker[number].ScaleXVelocity = 100;
			_locker[number].ScaleYVelocity = 100;
			_locker[number].AlphaRate = -1;
			_lockerSpinFactor[number] = 5f;
		}
		/// <summary>
		/// Update notices when alpha reaches zero, then zeroes these velocities and hides the
		/// sprite.
		/// </summary>
		public void Locker0Release()
		{
			_locker0.ScaleXVelocity = 60;
			_locker0.ScaleYVelocity = 60;
			_locker0.AlphaRate = -1;
			_locker0.RotationYVelocity = 5f;
		}
		
		
        /// <summary>
        /// Must run after construction; ring colors and spin normals are set only here, before the
        /// first Update uses them.
        /// </summary>
        public void OnRegister(int id)
        {
            _processID = id;
            _status = ProcessStatus.Run;


            SpriteManager.AddSprite(_locker0);
            _locker0.Position = new Microsoft.Xna.Framework.Vector3( 952, 636, 8 );
            _locker0.ColorOperation = ColorOperation.ColorTextureAlpha;
            _locker0.Red = 1f;
            _locker0.Blue = 1f;
            // Degrees to radians: 90 × π / 180 ≈ 1.5708.
            _locker0.RotationX = (float)( 90f * Math.PI / 180f );	// floor to wall
            _locker0.RotationZ = (float)( 90f * Math.PI / 180f );	// spin to direction

            // Event 0 belongs to the central lock. While locked it turns slowly; once unlocked it
            // is hidden and the BlastDoor stored under "door3" is activated.
            if( !GameSetting.LV5UnlockedEvent[0] )
                _locker0.RotationYVelocity = 1f; // slow spin
            else
            {
                _locker0.Visible = false;
                (BulletCollisionProcesser.GetInstance().LevelObjectList[ "door3" ] as BlastDoor).Activate = true;
            }

            for( int i=0; i<4; i++ )
            {
                SpriteManager.AddSprite(_locker[i]);
                _locker[i].Position = new Microsoft.Xna.Framework.Vector3( 1072, 620, 0 );
                _locker[i].ColorOperation = ColorOperation.ColorTextureAlpha;
                // Event i+1 hides rings swapped in pairs: event 1 hides ring 1, event 2 ring 0,
                // event 3 ring 3 and event 4 ring 2. These match the ring colors set below (red,
                // green, cyan, yellow).
                if( GameSetting.LV5UnlockedEvent[i+1] )
                {
                    switch( i )
                    {
                    case 0:
                        _locker[1].Visible = false;
                        break;
                    case 1:
                        _locker[0].Visible = false;
                        break;
                    case 2:
                        _locker[3].Visible = false;
                        break;
                    case 3:
                        _locker[2].Visible = false;
                        break;
                    }
                }
            }

			// Each normal is Backward rotated about Right by axis X and then about Up by axis Y,
			// the same tilt Update applies before spinning around it.
			_locker[0].Green = 1f;
			_lockerAxis[0] = new Vector2( -4.18f, -0.75f );
			_lockerNormal[0] = Vector3.Transform( Vector3.Backward, Quaternion.CreateFromAxisAngle( Vector3.Right, _lockerAxis[0].X ) ); 
			_lockerNormal[0] = Vector3.Transform( _lockerNormal[0], Quaternion.CreateFromAxisAngle( Vector3.Up, _lockerAxis[0].Y ) ); 

			_locker[1].Red = 1f;
			_lockerAxis[1] = new Vector2( -0.83f, -5.48f );
			_lockerNormal[1] = Vector3.Transform( Vector3.Backward, Quaternion.CreateFromAxisAngle( Vector3.Right, _lockerAxis[1].X ) ); 
			_lockerNormal[1] = Vector3.Transform( _lockerNormal[1], Quaternion.CreateFromAxisAngle( Vector3.Up, _lockerAxis[1].Y ) ); 

			_locker[2].Red = 1f;
			_locker[2].Green = 1f;
			_lockerAxis[2] = new Vector2( -5.41f, -4.78f );
			_lockerNormal[2] = Vector3.Transform( Vector3.Backward, Quaternion.CreateFromAxisAngle( Vector3.Right, _lockerAxis[2].X ) ); 
			_lockerNormal[2] = Vector3.Transform( _lockerNormal[2], Quaternion.CreateFromAxisAngle( Vector3.Up, _lockerAxis[2].Y ) );

			_locker[3].Blue = 1f;
			_locker[3].Green = 1f;
			_lockerAxis[3] = new Vector2( -5.21f, -1.5f );
			_lockerNormal[3] = Vector3.Transform( Vector3.Backward, Quaternion.CreateFromAxisAngle( Vector3.Right, _lockerAxis[3].X ) ); 
			_lockerNormal[3] = Vector3.Transform( _lockerNormal[3], Quaternion.CreateFromAxisAngle( Vector3.Up, _lockerAxis[3].Y ) ); 

			// For events already unlocked, screen frames whose names start with the matching color
			// word get that tint. Frames starting with "blue" receive green and blue together.
			if( GameSetting.LV5UnlockedEvent[1] )
			{
				foreach( SpriteFrame frame in GameSetting.CurrentScreen.SpriteFrameList )
				{
					if( frame.Name.StartsWith( "red" ) )
                    {
                        frame.ColorOperation = ColorOperation.ColorTextureAlpha;
                        frame.Red = 1f;
                    }
				}
			}
			if( GameSetting.LV5UnlockedEvent[2] )
			{
				foreach( SpriteFrame frame in GameSetting.CurrentScreen.SpriteFrameList )
				{
					if( frame.Name.StartsWith( "green" ) )
                    {
                        frame.ColorOperation = ColorOperation.ColorTextureAlpha;
                        frame.Green = 1f;
                    }
				}
			}
			if( GameSetting.LV5UnlockedEvent[3] )
			{
				foreach( SpriteFrame frame in GameSetting.CurrentScreen.SpriteFrameList )
				{
					if( frame.Name.StartsWith( "blue" ) )
                    {
                        frame.ColorOperation = ColorOperation.ColorTextureAlpha;
                        frame.Green = 1f;
                        frame.Blue = 1f;
                    }
				}
			}			
			if( GameSetting.LV5UnlockedEvent[4] )
			{
				foreach( SpriteFrame frame in GameSetting.CurrentScreen.SpriteFrameList )
				{
					if( frame.Name.StartsWith( "yellow" ) )
                    {
                        frame.ColorOperation = ColorOperation.ColorTextureAlpha;
                        frame.Red = 1f;
                        frame.Green = 1f;
                    }
				}
			}
        }
        public void OnPause()
        {
            _status = ProcessStatus.Pause;
        }
        public void OnResume()
        {
            _status = ProcessStatus.Run;
        }
        /// <summary>
        /// Unlockers are destroyed but their slots are left as they are.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Remove;

            SpriteManager.RemoveSprite(_locker0);

            for( int i=0; i<4; i++ )
                SpriteManager.RemoveSprite(_locker[i]);

            for( int i=0; i<5; i++ )
            {
                if( _unlocker[i] != null )
                    _unlocker[i].Destroy();
            }
        }
        public void Update()
        {
			for( int i=0; i<4; i++ )
			{
				if( _locker[i].Visible == true )
				{
					// The sign term (i%2)*2-1 gives -1 for rings 0 and 2 and +1 for rings 1 and 3,
					// so neighbouring rings turn opposite ways. At 60 frames per second that is
					// about 0.0167 rad per frame, or 0.083 after release.
					_lockerAngle[i] += TimeManager.SecondDifference * ((i%2) * 2 -1) * _lockerSpinFactor[i];
					if( _lockerAngle[i] > MathHelper.TwoPi )
						_lockerAngle[i] -= MathHelper.TwoPi;

					// Rebuilt every frame in this order: tilt first, then spin about the tilted
					// normal. Changing the multiplication order changes the resulting orientation.
					_locker[i].RotationMatrix = Matrix.CreateFromAxisAngle( Vector3.Right, _lockerAxis[i].X ); 
					_locker[i].RotationMatrix *= Matrix.CreateFromAxisAngle( Vector3.Up, _lockerAxis[i].Y ); 
					_locker[i].RotationMatrix *= Matrix.CreateFromAxisAngle( _lockerNormal[i], _lockerAngle[i] ); 

					// Only a ring with a negative AlphaRate, meaning released, is hidden at zero
					// alpha. After that the Visible check skips it, so its angle stops advancing.
					if( _locker[i].AlphaRate < 0 && _locker[i].Alpha == 0f )
					{
						_locker[i].Visible = false;
                        _locker[i].ScaleXVelocity = 0;
                        _locker[i].ScaleYVelocity = 0;
					}
				}
			}

			// The central sprite is stopped as soon as its alpha is zero, whatever its AlphaRate.
			if( _locker0.Visible == true && _locker0.Alpha == 0f )
			{
				_locker0.AlphaRate = 0;
				_locker0.ScaleXVelocity = 0;
				_locker0.ScaleYVelocity = 0;
				_locker0.RotationYVelocity = 0;
				_locker0.Visible = false;
			}
			for( int i=0; i<5; i++ )
			{
				if( _unlocker[i] != null )
				{
					_unlocker[i].Update();
				}
			}

        }
		/// <summary>
		/// Nothing in this controller advances while paused.
		/// </summary>
		public void PausedUpdate()
		{
		}
	}
}
