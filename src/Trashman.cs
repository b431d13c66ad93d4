/*
 * Hosts the game loop. The constructor loads or creates a config file in an ARES folder under the
 * user's Personal folder, starts the Steam wrapper and sizes the back buffer from GameSetting.
 * Initialize then brings up FlatRedBall, audio, the managers, profile, achievements, fonts, a
 * replacement camera and the splash screen. Each Update keeps the cursor inside the window, ticks
 * the libraries, and runs the screen, collision and process managers between the input binder's
 * frame-start and frame-end calls. Draw renders the scene and then the cursor. Each of these
 * catches any exception, appends it to error.log in the same folder and exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FlatRedBall;
using FlatRedBall.IO;
using FlatRedBall.Input;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;
using Microsoft.Xna.Framework.Media;
using FlatRedBall.Audio;
using X10.FRB;
using Trashman.Screens;
using Trashman.Spirit;
using Trashman.Collision;
using Trashman.Profile;

namespace Trashman {
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class TrashmanGame : Microsoft.Xna.Framework.Game {
		GraphicsDeviceManager graphics;
		/// <summary>
		/// Created and loaded once in Initialize, then shared with DrawMouse, which runs after the
		/// scene is drawn so the cursor stays on top.
		/// </summary>
		static SpriteBatch mouse;
		static Texture2D pointer, arrow;
		Text spriteCount, shapeCount, processCount, particleCount;
		static Sprite controlHint;

		/// <summary>
		/// The XNA Rectangle is passed by reference as the Win32 RECT, since both are four ints in
		/// a row. RECT reads them as left, top, right and bottom, so Update converts width and
		/// height before calling.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ClipCursor(ref Rectangle rcClip);

		public static MouseCursorMode MouseMode {
			get { return TrashmanGame.mouseMode; }
			set { TrashmanGame.mouseMode = value; }
		}

		public static Microsoft.Xna.Framework.Storage.StorageContainer Container = null;

        double reportFrequency = 3;
        double timeLastReport = 0;


		public TrashmanGame() {
			try {
				// Fixes the culture so that float and bool values in config.ini are read and
				// written with the same format on every machine.
				System.Windows.Forms.Application.CurrentCulture = CultureInfo.GetCultureInfo("en-us");

				// System Parameters
				LoadAndSetOptions(null);

				// SteamACHValid is set only when this start-up succeeds. SelectLanguage,
				// Initialize and Update all read it, so the Steam calls are skipped when it stays
				// false.
				if (SteamWrapper.Steamworks.Instance.Initialize()) {
					Achievement.SteamACHValid = true;
					GameSetting.DLCUnlock = SteamWrapper.Steamworks.Instance.IsDLCInstalled(92302);
				}


				graphics = new GraphicsDeviceManager(this);
				graphics.PreferredBackBufferHeight = GameSetting.Height;
				graphics.PreferredBackBufferWidth = GameSetting.Width;
				graphics.IsFullScreen = GameSetting.FullScreen;
				
			} catch(Exception exception) {
				ErrorLog(exception.ToString());
				this.Exit();
			}
		}

		private void OnDlcInstalled() {
			GameSetting.DLCUnlock = true;
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize() {
			// Depends on the constructor having already set SteamACHValid, since the language
			// comes from Steam only in that case.
			LoadTranslationLibrary(SelectLanguage());

			try {
				FlatRedBallServices.InitializeFlatRedBall(this, graphics);

				FlatRedBallServices.GraphicsOptions.TextureFilter = TextureFilter.Linear;

				TextManager.FilterTexts = true;

				KeyboardHelper.Initialize();

				#region Sound System

				string dir = "Content/Aud/Win/";
				// Audio failure is logged but does not abort start-up. The game continues
				// silently, and the FX volume below is set only if AudioManager reports it
				// initialized.
				try {
					AudioManager.Initialize(dir + "Trashman.xgs", dir + "Wave Bank.xwb", dir + "Sound Bank.xsb");
				} catch {
					ErrorLog("Cannot find supported audio device.");
				}
				
				#endregion

				ModelManager.Initialize();
				ProcessManager.Initialize();
				ProfileManager.Initialize();
				ProfileManager.LoadProfile();
				Achievement.LoadData();
				Achievement.SyncWithSteam();
				ProcessManager.AddProcess(UI.AchievementAcquireUI.GetInstance());
				
				SoundLibrary.Initialize();

				Weapons.ZytronBlaster.PreloadAsset();
				Weapons.LaserSMG.PreloadAsset();
				Weapons.PhotonLauncher.PreloadAsset();
				Weapons.WaveEmitter.PreloadAsset();
				Weapons.ArchCannon.PreloadAsset();

				// MaxBMGVolume is a float capped at 100 when read from the config, so the top
				// value 100 gives a player volume of 0.25.
				MediaPlayer.Volume = GameSetting.MaxBMGVolume / 400;
				if (AudioManager.IsInitialized)
					AudioManager.GlobalVariables["Volume_FX"] = GameSetting.MaxSEVolume;

				// The saved mapping is loaded before it is applied, so the binder starts with the
				// player's own controls.
				UI.ControlOptionUI.LoadControlMapping();
				UI.ControlOptionUI.ApplyControlMapping();

				mouse = new SpriteBatch(graphics.GraphicsDevice);
				pointer = FlatRedBallServices.Load<Texture2D>("Content/GUI/CTL/cursor");
				arrow = FlatRedBallServices.Load<Texture2D>("Content/GUI/CTL/cursor_arrow");

				#region controlHint
				controlHint = new Sprite();
				controlHint.Texture = FlatRedBallServices.Load<Texture2D>("Content/GUI/CTL/control_hint");
				controlHint.ScaleX = 13;
				controlHint.ScaleY = 2.5f;
				#endregion

				// Set new camera
				ProcessableCamera newCamera = new ProcessableCamera(GameSetting.Width, GameSetting.Height);
				newCamera.SideScrollingMode = false;
				newCamera.SetCameraTo(SpriteManager.Camera);
				SpriteManager.Cameras.Remove(SpriteManager.Camera);
				SpriteManager.Cameras.Add(newCamera);
				GameSetting.ActiveCamera = newCamera;
				newCamera.Position.Z = 90;
				
				// Set for string drawing
				GameSetting.UILayer = SpriteManager.AddLayer();
				GameSetting.UILayer.Name = "UILayer";

				GameSetting.SpeechFont = new BitmapFont("Content/FNT/speech_00", "Content/FNT/speech.fnt", "Global");
				GameSetting.CaptionFont = new BitmapFont("Content/FNT/caption_00", "Content/FNT/caption.fnt", "Global");
				GameSetting.CaptionFont.IsCaption = true;

				// The Japanese fonts are loaded only when that language is active.
				if (Translator.GetCurrentLang() == Translator.Lang.Japanese) {
					Translator.SetForeignFont(new BitmapFont("Content/FNT/JP/speech_0", "Content/FNT/JP/speech.fnt", "Global"),
											  new BitmapFont("Content/FNT/JP/caption_0", "Content/FNT/JP/caption.fnt", "Global") { IsCaption = true });
				}

				// Start ScreenManager
				ScreenManager.Start("Trashman.Screens.SplashScreen");

				SpriteManager.Camera.CameraCullMode = CameraCullMode.None;

				base.Initialize();
			} catch(Exception e) {
				ErrorLog(e.ToString());
				this.Exit();
			}
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime) {
			try {
				// Only while the window has focus. ClientBounds gives X, Y, Width and Height, but
				// RECT wants right and bottom edges. A window at (100, 50) of size 800x600 becomes
				// right 900 and bottom 650.
				if (this.IsActive) {
						Rectangle rect = this.Window.ClientBounds;
						rect.Width = rect.Width + rect.X;
						rect.Height = rect.Height + rect.Y;
						ClipCursor(ref rect);
				}

				FlatRedBallServices.Update(gameTime);

				if (Achievement.SteamACHValid) {
					SteamWrapper.Steamworks.Instance.Update();
				}
				// OnEnterFrame and OnExitFrame bracket every consumer of input this frame:
				// screens, collision and processes. Moving a call outside this pair changes which
				// frame it sees input for.
				InputControlBinder.OnEnterFrame();
				SoundLibrary.Update();

				Screens.ScreenManager.Activity();

				CollisionData.Update();

				ProcessManager.Process();
				InputControlBinder.OnExitFrame();

				base.Update(gameTime);
			} catch(Exception e) {
				ErrorLog(e.ToString());
				this.Exit();
			}
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime) {
			try {
				FlatRedBallServices.Draw();
				DrawMouse();

				base.Draw(gameTime);
			} catch(Exception e) {
				ErrorLog(e.ToString());
				this.Exit();
			}
		}

		/// <summary>
		/// Appends to error.log, creating the ARES folder if it is absent. Each entry is the
		/// message, the current local time and a blank separator line.
		/// </summary>
		private void ErrorLog(string message) {
			DirectoryInfo dir = new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
			DirectoryInfo[] subDirs = dir.GetDirectories("ARES");
			if (subDirs.Length == 0) {
				Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"/ARES");
			}

			StreamWriter newLog = new StreamWriter(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"/ARES/error.log", true);
			newLog.WriteLine(message);
			newLog.WriteLine(System.DateTime.Now.ToString());
			newLog.WriteLine();
			newLog.Close();
		}

		private void LoadAndSetOptions(IAsyncResult asyncResult) {
			#region Resolution Setting
			// The list is rebuilt on every call. Any resolution wider or taller than the primary
			// monitor is then removed, checking width and height separately.
			GameSetting.SupportedResolution = new List<Resolution>();
			GameSetting.SupportedResolution.Add(new Resolution(800, 600, "4:3"));
			GameSetting.SupportedResolution.Add(new Resolution(1024, 768, "4:3"));
			GameSetting.SupportedResolution.Add(new Resolution(1280, 720, "16:9"));
			GameSetting.SupportedResolution.Add(new Resolution(1280, 800, "16:10"));
			GameSetting.SupportedResolution.Add(new Resolution(1152, 864, "4:3"));
			GameSetting.SupportedResolution.Add(new Resolution(1280, 960, "4:3"));
			GameSetting.SupportedResolution.Add(new Resolution(1366, 768, "16:9"));
			GameSetting.SupportedResolution.Add(new Resolution(1440, 900, "16:10"));
			GameSetting.SupportedResolution.Add(new Resolution(1600, 900, "16:9"));
			GameSetting.SupportedResolution.Add(new Resolution(1680, 1050, "16:10"));
			GameSetting.SupportedResolution.Add(new Resolution(1600, 1200, "4:3"));
			GameSetting.SupportedResolution.Add(new Resolution(1920, 1080, "16:9"));
			GameSetting.SupportedResolution.Add(new Resolution(1920, 1200, "16:10"));
			GameSetting.SupportedResolution.Add(new Resolution(2048, 1536, "4:3"));
			GameSetting.SupportedResolution.Add(new Resolution(2560, 1600, "16:10"));

			// The loop walks a copy in an array so that removals from the list do not shift the
			// items still to be checked.
			Resolution[] removeList = GameSetting.SupportedResolution.ToArray();
			for (int i = 0; i < removeList.Length; i++) {
				if (removeList[i].Height > System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height ||
					removeList[i].Width > System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width)
					GameSetting.SupportedResolution.Remove(removeList[i]);
			}
			#endregion

			#region 環境設定ファイル読み込み
			DirectoryInfo dir = new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
			DirectoryInfo[] subDirs = dir.GetDirectories("ARES");
			if (subDirs.Length > 0) {
				FileInfo[] configs = subDirs[0].GetFiles("config.ini");
				if (configs.Length > 0) {
					StreamReader SR = new StreamReader(configs[0].FullName);

					// Each line is split on spaces into a key and a value. Unknown keys and blank
					// lines match no case. A bad value or a missing value throws inside the try
					// and skips only that line, leaving the earlier setting in place.
					while (!SR.EndOfStream) {
						string[] token = SR.ReadLine().Split(' ');
						try {
							switch (token[0]) {
								case "width":
									GameSetting.Width = int.Parse(token[1]);
									break;
								case "height":
									GameSetting.Height = int.Parse(token[1]);
									break;
								case "fullscreen":
									GameSetting.FullScreen = bool.Parse(token[1]);
									break;
								case "bgmvol":
									GameSetting.MaxBMGVolume = float.Parse(token[1]);
									break;
								case "sevol":
									GameSetting.MaxSEVolume = float.Parse(token[1]);
									break;
								case "vibration":
									GameSetting.Vibration = bool.Parse(token[1]);
									break;
							}
						} catch (Exception) {
						}
					}

					SR.Close();

					// These clamps run only when config.ini already existed. Height is kept
					// between 600 and the monitor height. Width is then held between height*4/3
					// and height*16/9 in integer math, so height 720 allows widths 960 to 1280,
					// and a stored width of 1920 becomes 1280.
					if (GameSetting.Height < 600)
						GameSetting.Height = 600;
					if (GameSetting.Height > System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height)
						GameSetting.Height = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;

					if (GameSetting.Width < (GameSetting.Height * 4 / 3))
						GameSetting.Width = GameSetting.Height * 4 / 3;
					else if (GameSetting.Width > (GameSetting.Height * 16 / 9))
						GameSetting.Width = GameSetting.Height * 16 / 9;

					// Volumes are capped at 100 but have no lower bound here.
					if (GameSetting.MaxBMGVolume > 100)
						GameSetting.MaxBMGVolume = 100;
					if (GameSetting.MaxSEVolume > 100)
						GameSetting.MaxSEVolume = 100;
				} else {
					// The ARES folder exists but has no config, so the current GameSetting values
					// are written unchanged as a new config.ini in the same key-space-value format
					// the reader expects.
					StreamWriter SW = new StreamWriter(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"/ARES/config.ini");
					SW.WriteLine("width " + GameSetting.Width);
					SW.WriteLine("height " + GameSetting.Height);
					SW.WriteLine("fullscreen " + GameSetting.FullScreen);
					SW.WriteLine("bgmvol " + GameSetting.MaxBMGVolume);
					SW.WriteLine("sevol " + GameSetting.MaxSEVolume);
					SW.WriteLine("vibration " + GameSetting.Vibration);
					SW.Close();
				}
			} else {
				// No ARES folder yet, so it is created and a config.ini is written from the
				// current GameSetting values, again without the clamps above.
				Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"/ARES");
				StreamWriter SW = new StreamWriter(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"/ARES/config.ini");
				SW.WriteLine("width " + GameSetting.Width);
				SW.WriteLine("height " + GameSetting.Height);
				SW.WriteLine("fullscreen " + GameSetting.FullScreen);
				SW.WriteLine("bgmvol " + GameSetting.MaxBMGVolume);
				SW.WriteLine("sevol " + GameSetting.MaxSEVolume);
				SW.WriteLine("vibration " + GameSetting.Vibration);
				SW.Close();
			}
			#endregion
		}

		#region Translator
		private unsafe Translator.Lang SelectLanguage() {
			// Asks Steam for the game language only when Steam start-up succeeded. An unlisted
			// language name or any exception from the call falls through to English.
			if (Achievement.SteamACHValid) { // Steam을 통해 언어가 도출!
				try {
					string steamLang = new string(SteamWrapper.Steamworks.Instance.GetCurrentGameLanguage());
					switch (steamLang) {
						case "english": return Translator.Lang.English;
						case "italian": return Translator.Lang.Italish;
						case "german": return Translator.Lang.German;
						case "portuguese": return Translator.Lang.Portuguese;
						case "french": return Translator.Lang.French;
						case "spanish": return Translator.Lang.Spanish;
						case "japanese": return Translator.Lang.Japanese;
					}
				} catch { }
			}
			
			return Translator.Lang.English;
		}
		#endregion
	}
}
