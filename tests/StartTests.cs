/*
 * Starts the game from a fresh temporary home and checks four things: the config file written on
 * first start and clamped when read back, the control mapping saved and reapplied, single-frame
 * push detection with input disabled, and the splash screen handing over to a main menu that
 * answers keys. NewHome points HOME at a new folder, so each test reads and writes its own config.
 * Hold swaps a control's bindings for a HeldInput, so the test decides each frame whether that
 * control is down. GameSetting and InputControlBinder are static and shared, so tests that change
 * them put them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Trashman.Screens;
using Trashman.UI;
using Xunit;

namespace Trashman.Tests
{
	[Collection("Game")]
	public class StartTests
	{
		/// <summary>
		/// Reports the control as down whenever the test sets Down; no device is involved.
		/// </summary>
		class HeldInput : GameInput
		{
			public bool Down;
			public override bool IsDown() { return Down; }
			public override string GetName() { return "Held"; }
		}

		/// <summary>
		/// A fresh home with its Documents folder, which .NET takes for the Personal folder; returns
		/// that folder.
		/// </summary>
		static string NewHome()
		{
			string home = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			Environment.SetEnvironmentVariable("HOME", home);
			// Clearing this variable keeps a value inherited from the environment out of the
			// folder lookup on the next line.
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
			return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		static HeldInput Hold(TrashmanControl control)
		{
			HeldInput input = new HeldInput();
			// This replaces the whole binding list, so keyboard or pad keys bound to the control
			// stop counting. The change stays in the static dictionary after the test.
			InputControlBinder.Bindings[control] = new List<GameInput> { input };
			return input;
		}

		[Fact]
		public void ConfigIsWrittenOnFirstStartThenReadAndClamped()
		{
			string personal = NewHome();
			string config = Path.Combine(personal, "ARES", "config.ini");
			// Building and disposing the game is enough to write the default config on a first
			// start.
			new TrashmanGame().Dispose();
			Assert.Contains("width 800", File.ReadAllText(config));

			// Every line is out of range or unreadable except height and vibration: width 5000,
			// bgmvol above 100, and a sevol that is not a number.
			File.WriteAllText(config, "width 5000\nheight 600\nbgmvol 150\nsevol loud\nvibration False\n");
			// Set before loading, so the check below proves that the unreadable sevol left the
			// value unchanged.
			GameSetting.MaxSEVolume = 40;
			new TrashmanGame().Dispose();
			// Width is derived from the height at 16:9 rather than read from the file. If the
			// height stays 600, integer math gives 9600 / 9 = 1066.
			Assert.Equal(GameSetting.Height * 16 / 9, GameSetting.Width);
			Assert.Equal(100, GameSetting.MaxBMGVolume);
			Assert.Equal(40, GameSetting.MaxSEVolume);
			Assert.False(GameSetting.Vibration);
			// Puts the shared setting back for the other tests.
			GameSetting.Vibration = true;
		}

		[Fact]
		public void ControlMappingIsSavedAndApplied()
		{
			NewHome();
			ControlOptionUI.LoadControlMapping();
			// In the default mapping, entries 5 and 8 carry Jump and SpecialMove.
			Assert.Equal(TrashmanControl.Jump, ControlOptionUI.MovementAndCombatInput[5].Control[0]);
			Assert.Equal(TrashmanControl.SpecialMove, ControlOptionUI.MovementAndCombatInput[8].Control[0]);

			ControlOptionUI.MovementAndCombatInput[5].PrimaryInput = new KeyboardButtonInput(Keys.Q);
			ControlOptionUI.SaveControlMapping();
			ControlOptionUI.LoadControlMapping();
			// Apply copies the reloaded mapping into InputControlBinder.Bindings, and that is
			// where the checks below look.
			ControlOptionUI.ApplyControlMapping();
			Assert.Contains(InputControlBinder.Bindings[TrashmanControl.Jump], input => input.GetName() == "Q");
			Assert.Contains(InputControlBinder.Bindings[TrashmanControl.Left], input => input is KeyboardButtonInput);
		}

		[Fact]
		public void ControlIsPushedOnceAndDisabledInputLeavesOnlyTheFinishingMove()
		{
			HeldInput jump = Hold(TrashmanControl.Jump);
			jump.Down = true;
			InputControlBinder.OnEnterFrame();
			Assert.True(InputControlBinder.KeyPushed(TrashmanControl.Jump));
			InputControlBinder.OnExitFrame();
			InputControlBinder.OnEnterFrame();
			// A push is only reported on the first frame the key is down. Holding it through a
			// second frame gives a hold but no push.
			Assert.False(InputControlBinder.KeyPushed(TrashmanControl.Jump));
			Assert.True(InputControlBinder.KeyHold(TrashmanControl.Jump));
			jump.Down = false;
			// One full frame with the key released, so pressing it again below counts as a new
			// push.
			InputControlBinder.OnExitFrame();
			InputControlBinder.OnEnterFrame();
			InputControlBinder.OnExitFrame();

			// With input disabled, only the control named as the current finishing move still
			// reports a push.
			InputControlBinder.Enabled = false;
			InputControlBinder.CurrentFinishingMoveControl = TrashmanControl.Jump;
			jump.Down = true;
			InputControlBinder.OnEnterFrame();
			try
			{
				Assert.False(InputControlBinder.KeyPushed(TrashmanControl.Jump));
				Assert.False(InputControlBinder.KeyHold(TrashmanControl.Jump));
				Assert.True(InputControlBinder.FinishingMoveKeyPushed());
			}
			finally
			{
				// The binder and the finishing-move control are static, so they are restored even
				// if an assert fails.
				InputControlBinder.OnExitFrame();
				InputControlBinder.Enabled = true;
				InputControlBinder.CurrentFinishingMoveControl = TrashmanControl.None;
			}
		}

		[Fact]
		public void SplashPassesToTheMainMenuWhichAnswersKeys()
		{
			string personal = NewHome();
			using (TrashmanGame game = new TrashmanGame())
			{
				game.RunOneFrame();
				Assert.IsType<SplashScreen>(GameSetting.CurrentScreen);

				HeldInput ok = Hold(TrashmanControl.Ok);
				HeldInput down = Hold(TrashmanControl.Down);
				HeldInput cancel = Hold(TrashmanControl.Cancel);
				ok.Down = true;
				// A single frame with Ok held is enough to leave the splash screen.
				game.RunOneFrame();
				ok.Down = false;
				Assert.IsType<MainMenuScreen>(GameSetting.CurrentScreen);
				game.RunOneFrame();

				// Down three times to Option, OK opens its submenu, Cancel goes back to it.
				for (int i = 0; i < 3; i++)
				{
					down.Down = true;
					game.RunOneFrame();
					down.Down = false;
					// Each press is followed by a released frame, so the menu sees three separate
					// pushes instead of one long hold.
					game.RunOneFrame();
				}
				ok.Down = true;
				game.RunOneFrame();
				ok.Down = false;
				// The submenu is open when its first entry shows and the top-level entries are
				// hidden.
				Assert.True(GameSetting.CurrentScreen.SpriteList.FindByName("mm_Gameplay").Visible);
				Assert.False(GameSetting.CurrentScreen.SpriteList.FindByName("mm_NewGame").Visible);

				cancel.Down = true;
				game.RunOneFrame();
				cancel.Down = false;
				// An alpha of 1 marks Option as the selected entry again after Cancel.
				Assert.Equal(1f, GameSetting.CurrentScreen.SpriteList.FindByName("mm_Option").Alpha);
				Assert.True(GameSetting.CurrentScreen.SpriteList.FindByName("mm_NewGame").Visible);
			}
			// The game wrote no error log while these frames ran.
			Assert.False(File.Exists(Path.Combine(personal, "ARES", "error.log")));
		}
	}
}
