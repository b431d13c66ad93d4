using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Graphics;
using Trashman.Character;
using Trashman.Profile;
using Trashman.Screens;
using Trashman.Spirit;

namespace Trashman
{
	/// <summary>
	/// Settings and state shared by the whole game: the options kept in config.ini, the screen,
	/// camera, player and profile in use, the physics constants, the last checkpoint and the
	/// statistics of the stage being played.
	/// </summary>
	public static class GameSetting
	{
		#region Options (config.ini)
		public static int Width = 800;
		public static int Height = 600;
		public static bool FullScreen = false;
		/// <summary>
		/// 0 to 100; the music player gets a quarter of it (100 gives volume 0.25).
		/// </summary>
		public static float MaxBMGVolume = 100;
		public static float MaxSEVolume = 100;
		public static bool Vibration = true;

		/// <summary>
		/// Resolutions the graphic options offer, those larger than the monitor taken out.
		/// </summary>
		public static List<Resolution> SupportedResolution;

		public static bool WideScreenMode
		{
			get { return Width * 3 > Height * 4; }
		}

		public static int ScreenWidth
		{
			get { return Width; }
		}

		public static int ScreenHeight
		{
			get { return Height; }
		}

		public static int NOTransFormScreenHeight
		{
			get { return Height; }
		}

		/// <summary>
		/// Writes the options in the format the game's constructor reads from config.ini.
		/// </summary>
		public static void SavePreference()
		{
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/ARES";
			Directory.CreateDirectory(dir);
			StreamWriter SW = new StreamWriter(dir + "/config.ini");
			SW.WriteLine("width " + Width);
			SW.WriteLine("height " + Height);
			SW.WriteLine("fullscreen " + FullScreen);
			SW.WriteLine("bgmvol " + MaxBMGVolume);
			SW.WriteLine("sevol " + MaxSEVolume);
			SW.WriteLine("vibration " + Vibration);
			SW.Close();
		}
		#endregion

		#region Game state
		public static bool DLCUnlock;
		public static Screen CurrentScreen;
		public static ProcessableCamera ActiveCamera;
		public static Layer UILayer;
		public static Player CurrentPlayer;
		public static UserProfile CurrentProfile;
		public static BitmapFont SpeechFont;
		public static BitmapFont CaptionFont;

		/// <summary>
		/// 0 dresses the player by the profile's armour; any other value forces that armour.
		/// </summary>
		public static int ArmorType;
		public static bool FoundCarrion;
		public static bool ShowInstruction;
		public static bool ShowRecycleMenu;
		/// <summary>
		/// One flag for each of the five stage-5 events: the node's, then the four coloured ones.
		/// </summary>
		public static bool[] LV5UnlockedEvent = new bool[5];
		public static int AchievementNumber = 25;
		#endregion

		#region Physics
		public static float GlobalGravity = -500f;
		public static float JumpVelocity = 200f;
		/// <summary>
		/// The fastest the player may fall; bosses lower it for a while and set it back.
		/// </summary>
		public static float MaxPlayerFallVelo = -200f;
		public static float YCameraOffsetFromPlayer = 12f;
		#endregion

		#region Check point
		public static Vector3 LastCheckPoint;
		public static Rectangle CheckPointRoom;
		public static bool CheckPointRoomCreateLeftWall;
		public static bool CheckPointRoomCreateRightWall;
		public static float CheckPointPlayerZOffset;
		public static bool CheckPointPlayerFaceLeft;
		public static bool CheckPointLightOut;
		public static bool CheckPointCriticalDamaged;
		#endregion

		#region Stage clear statistics
		public static float SCTotalDamage;
		public static int SCDamageFromBoss;
		public static bool SCEasyBoss;
		public static int SCCollectedMaterial;
		public static bool AchNotBlasterBossOnly;
		#endregion

		#region Shared textures
		static Texture2D[] _number;
		static Texture2D _black100;
		static Texture2D _black50;

		/// <summary>
		/// Digit textures 0 to 9, loaded on first use.
		/// </summary>
		public static Texture2D[] Number
		{
			get
			{
				if (_number == null)
				{
					Texture2D[] number = new Texture2D[10];
					for (int i = 0; i < 10; i++)
						number[i] = FlatRedBallServices.Load<Texture2D>("Content/GUI/HUD/num_" + i);
					_number = number;
				}
				return _number;
			}
		}

		public static Texture2D Black100
		{
			get
			{
				if (_black100 == null)
					_black100 = FlatRedBallServices.Load<Texture2D>("Content/GUI/CTL/black100");
				return _black100;
			}
		}

		public static Texture2D Black50
		{
			get
			{
				if (_black50 == null)
					_black50 = FlatRedBallServices.Load<Texture2D>("Content/GUI/CTL/black50");
				return _black50;
			}
		}
		#endregion
	}
}
