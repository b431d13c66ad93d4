using System;
using System.Collections.Generic;
using System.IO;
using Trashman.Profile;
using Trashman.UI;
using Xunit;

namespace Trashman.Tests
{
	[Collection("Game")]
	public class OptionsTests
	{
		class Key : GameInput
		{
			public bool Down;
			public override bool IsDown() { return Down; }
			public override string GetName() { return "Key"; }
		}

		readonly Dictionary<TrashmanControl, Key> _keys = new Dictionary<TrashmanControl, Key>();
		readonly string _personal;

		/// <summary>
		/// Each test has a fresh home with its Documents folder, which .NET takes for the Personal
		/// folder that holds ARES.
		/// </summary>
		public OptionsTests()
		{
			string home = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			Environment.SetEnvironmentVariable("HOME", home);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
			_personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		/// <summary>
		/// Starts the game and passes the splash screen; the controls used are bound to keys the
		/// test presses.
		/// </summary>
		TrashmanGame StartToMainMenu(params TrashmanControl[] controls)
		{
			TrashmanGame game = new TrashmanGame();
			game.RunOneFrame();
			foreach (TrashmanControl control in controls)
			{
				_keys[control] = new Key();
				InputControlBinder.Bindings[control] = new List<GameInput> { _keys[control] };
			}
			Press(game, TrashmanControl.Ok);
			return game;
		}

		/// <summary>
		/// Presses and lets go, then waits out a popup's slide.
		/// </summary>
		void Press(TrashmanGame game, TrashmanControl control, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				_keys[control].Down = true;
				game.RunOneFrame();
				_keys[control].Down = false;
				for (int frame = 0; frame < 20; frame++)
					game.RunOneFrame();
			}
		}

		[Fact]
		public void AchievementProgressIsReadAtStartAndACorruptFileStartsOver()
		{
			using (TrashmanGame game = new TrashmanGame())
			{
				game.RunOneFrame();
				// Progress an earlier test's game made stays in memory where no file is read.
				for (int i = 0; i < Achievement.Data.Length; i++)
					Achievement.Data[i].CurrentCount = 0;
				Achievement.Notify(Achievement.AchievementType.Hunter, 5);
				// Completing one shows its notice and saves all progress.
				Achievement.Notify(23);
				game.RunOneFrame();
				Achievement.Data[13].CurrentCount = 0;
				Achievement.Data[23].CurrentCount = 0;
			}
			using (TrashmanGame game = new TrashmanGame())
			{
				game.RunOneFrame();
				Assert.Equal(5, Achievement.Data[13].CurrentCount);
				Assert.Equal(1, Achievement.Data[23].CurrentCount);
			}

			// A file that can't be read is written over with no progress; Steam still knows of
			// the unlock and gives it back.
			File.WriteAllText(Path.Combine(_personal, "ARES", "current.ach"), "not an achievement file");
			// Unlocks an earlier test's boss kill left with Steam came back at start as well.
			for (int i = 0; i < Achievement.Data.Length; i++)
				Achievement.Data[i].CurrentCount = 0;
			Achievement.LoadData();
			Assert.Equal(new List<int>(new int[Achievement.Data.Length]), Achievement.Save.Current);
			Achievement.SyncWithSteam();
			Achievement.Data[23].CurrentCount = 0;
			Achievement.LoadData();
			Assert.Equal(1, Achievement.Data[23].CurrentCount);
			Achievement.Data[23].CurrentCount = 0;
		}

		[Fact]
		public void ResolutionAndVibrationChosenInTheOptionsAreAppliedAndSurviveARestart()
		{
			using (TrashmanGame game = StartToMainMenu(TrashmanControl.Ok, TrashmanControl.Up, TrashmanControl.Down, TrashmanControl.Right))
			{
				// Option, then Graphic: the next resolution, then OK.
				Press(game, TrashmanControl.Down, 3);
				Press(game, TrashmanControl.Ok);
				Press(game, TrashmanControl.Down, 2);
				Press(game, TrashmanControl.Ok);
				Press(game, TrashmanControl.Right);
				Press(game, TrashmanControl.Down, 2);
				Press(game, TrashmanControl.Ok);
				Assert.Equal(1024, game.GraphicsDevice.PresentationParameters.BackBufferWidth);

				// Gameplay: vibration off, then OK.
				Press(game, TrashmanControl.Up, 2);
				Press(game, TrashmanControl.Ok);
				Press(game, TrashmanControl.Right);
				Press(game, TrashmanControl.Down);
				Press(game, TrashmanControl.Ok);
			}

			GameSetting.Width = 800;
			GameSetting.Height = 600;
			GameSetting.Vibration = true;
			new TrashmanGame().Dispose();
			Assert.Equal(1024, GameSetting.Width);
			Assert.Equal(768, GameSetting.Height);
			Assert.False(GameSetting.Vibration);
			GameSetting.Width = 800;
			GameSetting.Height = 600;
			GameSetting.Vibration = true;
		}

		[Fact]
		public void AProfileIsChosenThenDeletedOnTheProfileScreen()
		{
			using (TrashmanGame game = StartToMainMenu(TrashmanControl.Ok, TrashmanControl.Down, TrashmanControl.DeleteProfile))
			{
				ProfileManager.CreateProfile("Second");
				Press(game, TrashmanControl.Down, 2);
				Press(game, TrashmanControl.Ok);
				Press(game, TrashmanControl.Down);
				Press(game, TrashmanControl.Ok);
				ProfileManager.LoadProfile();
				Assert.Equal("Second", GameSetting.CurrentProfile.Name);

				Press(game, TrashmanControl.DeleteProfile);
				Assert.Equal(2, ProfileManager.Profiles.Count);
				Press(game, TrashmanControl.Ok);
				Assert.False(File.Exists(Path.Combine(_personal, "ARES", "Profile", "Second.xml")));
				Assert.Equal("Player", GameSetting.CurrentProfile.Name);
				Assert.Single(ProfileManager.Profiles);
			}
		}
	}
}
