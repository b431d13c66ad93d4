using System;
using System.Collections.Generic;
using System.IO;
using FlatRedBall;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Event;
using Trashman.Profile;
using Trashman.UI;
using X10.FRB;
using Xunit;

namespace Trashman.Tests
{
	/// <summary>
	/// Objects moved by the engine and pushed out of the level, stepped as the game's Update steps
	/// them: engine, collision sort, then the processes.
	/// </summary>
	[Collection("Game")]
	public class EngineTests
	{
		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				FlatRedBallServices.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
				CollisionData.Update();
				ProcessManager.Process();
			}
		}

		static AxisAlignedRectangle Rectangle(float x, float y, float scaleX, float scaleY)
		{
			AxisAlignedRectangle rectangle = new AxisAlignedRectangle(scaleX, scaleY);
			rectangle.Position = new Vector3(x, y, 0);
			return rectangle;
		}

		/// <summary>A floor whose top is at Y 0 from X -200 to 200, and a wall whose left side is at X 50.</summary>
		static void Level()
		{
			ProcessManager.Initialize();
			CollisionData.Clear();
			PositionedObjectList<AxisAlignedRectangle> level = new PositionedObjectList<AxisAlignedRectangle>();
			level.Add(Rectangle(0, -10, 200, 10));
			level.Add(Rectangle(60, 90, 10, 100));
			CollisionData.SetStaticRectangle(level, Axis.X);
		}

		[Fact]
		public void ASpriteObjectThrownAtAWallStopsThereThenFallsToTheFloor()
		{
			Level();
			SpriteObject thrown = new SpriteObject();
			thrown.CreateSprite();
			thrown.SetCollisionPolygon(2, 4);
			thrown.CollideWithLevel = true;
			thrown.Sprite.Position = new Vector3(30, 20, 0);
			thrown.Sprite.Velocity = new Vector3(200, 0, 0);
			thrown.Sprite.YAcceleration = GameSetting.GlobalGravity;
			Frames(1);
			Assert.True(thrown.Sprite.X > 30 && thrown.Sprite.Y < 20);
			for (int i = 0; i < 120; i++)
			{
				Frames(1);
				thrown.CheckLevelCollision();
			}
			thrown.Destroy();
			Assert.Equal(4, thrown.Sprite.Y, 1);
			Assert.Equal(48, thrown.Sprite.X, 1);
			Assert.Equal(Vector3.Zero, thrown.Sprite.Velocity);
		}

		[Fact]
		public void APolygonObjectFallsUnderGravityAndLandsOnTheLevel()
		{
			Level();
			PolygonObject box = new PolygonObject(4, 4, "box");
			box.CollideWithLevel = true;
			Vector3 start = new Vector3(-20, 30, 0);
			box.Create(ref start, false);
			Frames(20);
			Assert.True(box.Y < 30 && !box.IsCollide);
			Frames(40);
			box.DestroyPolygonObject();
			Assert.True(box.IsCollide);
			Assert.Equal(4, box.Y, 1);
			Assert.Equal(-20, box.X, 3);
		}

		[Fact]
		public void PlayerBlockersStopOnlyThePlayer()
		{
			Level();
			AxisAlignedRectangle blocker = Rectangle(0, 50, 5, 5);
			CollisionData.AddPlayerBlocker(blocker);
			AxisAlignedRectangle box = Rectangle(4, 50, 2, 2);
			bool other = CollisionData.CollideAgainst(box);
			bool player = CollisionData.CollideAgainstMove(box, 0, 1, true);
			CollisionData.RemoveRectangle(blocker);
			Assert.False(other);
			Assert.True(player);
			Assert.Equal(7, box.X, 3);
			Assert.Contains(blocker, CollisionData.LastCollisionAxisAlignedRectangles);
		}

		class HeldInput : GameInput
		{
			public bool Down;
			public override bool IsDown() { return Down; }
			public override string GetName() { return "Held"; }
		}

		/// <summary>
		/// Starts the game on a new profile at the stage, plays the test with the control held by
		/// the given input, then leaves the stage for the main menu.
		/// </summary>
		static void PlayStage(int stage, TrashmanControl control, Action<TrashmanGame, HeldInput> test)
		{
			// A stage an earlier game left running is taken down first; one whose screen was
			// replaced without leaving it still holds its triggers.
			if (GameSetting.CurrentScreen != null)
				GameSetting.CurrentScreen.Destroy();
			PositionTriggerLoader.GetInstance().Clear();
			string home = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			Environment.SetEnvironmentVariable("HOME", home);
			using (TrashmanGame game = new TrashmanGame())
			{
				game.RunOneFrame();
				Assert.Same(GameSetting.ActiveCamera, SpriteManager.Camera);
				HeldInput input = new HeldInput();
				List<GameInput> keys = InputControlBinder.Bindings[control];
				InputControlBinder.Bindings[control] = new List<GameInput> { input };
				GameSetting.CurrentProfile = new UserProfile("engine");
				GameSetting.CurrentProfile.CurrentStage = stage;
				GameSetting.LastCheckPoint = Vector3.Zero;
				GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.PlayScreen");
				for (int i = 0; i < 300 && !(GameSetting.CurrentPlayer != null && GameSetting.CurrentPlayer.IsOnGround); i++)
					game.RunOneFrame();
				try
				{
					test(game, input);
				}
				finally
				{
					InputControlBinder.Bindings[control] = keys;
				}
				Assert.False(File.Exists(Path.Combine(home, "Documents", "ARES", "error.log")));
				GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.MainMenuScreen");
				game.RunOneFrame();
			}
			Directory.Delete(home, true);
		}

		/// <summary>
		/// The game's camera is the engine's after the start, so the foe just past the right edge
		/// of the view spawns when the player runs toward it.
		/// </summary>
		[Fact]
		public void FoesSpawnAsTheyComeIntoTheGameCamerasView()
		{
			PlayStage(1, TrashmanControl.Right, (game, right) =>
			{
				Assert.Empty(BulletCollisionProcesser.GetInstance().EnemyList);
				right.Down = true;
				for (int i = 0; i < 300 && BulletCollisionProcesser.GetInstance().EnemyList.Count == 0; i++)
					game.RunOneFrame();
				Assert.NotEmpty(BulletCollisionProcesser.GetInstance().EnemyList);
			});
		}

		/// <summary>
		/// A shocker charging at the player takes its arm from its rig after it registered; the
		/// pause menu then pauses it with the others.
		/// </summary>
		[Fact]
		public void TheGamePausesWhileAShockerCharges()
		{
			PlayStage(4, TrashmanControl.SystemMenu, (game, menu) =>
			{
				GameSetting.CurrentPlayer.RootSprite.Position = new Vector3(930, 900, 0);
				for (int i = 0; i < 240; i++)
					game.RunOneFrame();
				menu.Down = true;
				game.RunOneFrame();
				menu.Down = false;
				game.RunOneFrame();
				Assert.True(ProcessManager.Paused);
			});
		}

		[Fact]
		public void ACameraTransformMovesTheCameraToItsTargetInTheGivenTime()
		{
			ProcessManager.Initialize();
			ProcessableCamera camera = new ProcessableCamera(800, 600);
			camera.Position = new Vector3(0, 0, 90);
			SpriteManager.Cameras.Remove(SpriteManager.Camera);
			SpriteManager.Cameras.Add(camera);
			ProcessManager.AddProcess(camera);
			Frames(1);
			camera.TargetingTransform(new Vector3(120, 60, 150), new Vector3(0, 0, MathHelper.PiOver2), 1, true);
			Frames(30);
			Assert.Equal(60, camera.X, 0);
			Assert.Equal(120, camera.Z, 0);
			Assert.True(camera.Panning);
			Frames(31);
			ProcessManager.RemoveProcess(camera);
			Assert.False(camera.Panning);
			Assert.Equal(new Vector3(120, 60, 150), camera.Position);
			Assert.Equal(MathHelper.PiOver2, camera.RotationZ, 1);
			Assert.Equal(Vector3.Zero, camera.Velocity);
		}
	}
}
