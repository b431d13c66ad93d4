/*
 * Keeps one camera controller that frames both the carrion creature and the player by handing
 * their bounding polygons to the inherited dynamic-bounding logic. Each Update rebuilds the
 * player's box around the player's sprite and, depending on ComputePlayerBounding, adds it to or
 * removes it from the focus list before the base update runs. GetInstance builds the controller
 * once; DeleteInstance turns side-scrolling back on and clears it, so the next GetInstance builds
 * a fresh one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Character
{
	public class CarrionCameraController : DynamicBoundingCameraController
	{
		static private CarrionCameraController _instance;
		
		private CarrionCore _core;
		
		private bool _computePlayerBounding;
		
		private bool _smallPlayerBoundingPolygon;
		private Polygon _playerBoundPolygon;
		private Polygon _carrionBoundPolygon;
		
		public bool ComputePlayerBounding
		{
			set { _computePlayerBounding = value; }
		}



		private CarrionCameraController(CarrionCore core)
		{
			Player player = GameSetting.CurrentPlayer;
			_core = core;
			_computePlayerBounding = true;
			_smallPlayerBoundingPolygon = false;

			_playerBoundPolygon = new Polygon();
			_playerBoundPolygon.Color = Color.Green;
			_playerBoundPolygon.Position = player.Position;
			_playerBoundPolygon.Visible = false;
			_playerBoundPolygon.Points = new Point[]
			{
				new Point( -16, 16 ),
				new Point( 16, 16 ),
				new Point( 16, -16 ),
				new Point( -16, -16 ),
				new Point( -16, 16 )
			};

			_core.CarrionBoundingPolygon.Color = Color.Green;
			_core.CarrionBoundingPolygon.Visible = false;

			_focusBoundingPolygons.Add(_core.CarrionBoundingPolygon);
			_focusBoundingPolygons.Add(_playerBoundPolygon);

			YLimit = 370;
		}

		public static CarrionCameraController GetInstance(CarrionCore core)
		{
			if( _instance == null )
			{
				// The core argument is used only on the first call; later calls return the
				// existing instance and ignore it.
				_instance = new CarrionCameraController(core);
			}

			return _instance;
		}

		public static void DeleteInstance()
		{
			GameSetting.ActiveCamera.SideScrollingMode = true;
			_instance = null;
		}
		


		public override void Update()
		{
			UpdateObjectBoundPolygon();
			// The polygons are refreshed first so the base update works from this frame's
			// positions.
			base.Update();
		}

		public void ToggleSmallPlayerBoundingPolygon( bool small )
		{
			_smallPlayerBoundingPolygon = small;
		}

		private void UpdateObjectBoundPolygon()
		{
			// The half-width becomes 16 + X * 8: 16 when small, 16 + 5 * 8 = 56 otherwise, while
			// the height stays 32.
			Vector2 playerBound = _smallPlayerBoundingPolygon ? Vector2.Zero : new Vector2( 5, 5 );

			_playerBoundPolygon.Points = new Point[]
			{
				new Point( -( 16 + playerBound.X * 8 ), 16 ),
				new Point( 16 + playerBound.X * 8, 16 ),
				new Point( 16 + playerBound.X * 8, -16 ),
				new Point( -( 16 + playerBound.X * 8 ), -16 ),
				new Point( -( 16 + playerBound.X * 8 ), 16 )
			};

			_playerBoundPolygon.Position = GameSetting.CurrentPlayer.RootSprite.Position;
			_carrionBoundPolygon = _core.CarrionBoundingPolygon;

			if( _computePlayerBounding )
			{
				// The Contains check stops the player box from being added twice across frames.
				if( !_focusBoundingPolygons.Contains( _playerBoundPolygon ) )
				{
					_focusBoundingPolygons.Add( _playerBoundPolygon );
				}	
			}
			else
			{
				if( _focusBoundingPolygons.Contains(_playerBoundPolygon) )
				{
					_focusBoundingPolygons.Remove(_playerBoundPolygon);
				}
			}
		}
	}
}
