using System;
using System.Collections.Generic;
using System.IO;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Level;
using Trashman.Profile;
using Trashman.Screens;
using Trashman.UI;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// The level objects that LoadLevelObject places, met by the player in the running game.
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        static TrashmanGame StartStage(int stage)
        {
            string home = Path.Combine(Path.GetTempPath(), "level-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            TrashmanGame game = new TrashmanGame();
            game.RunOneFrame();
            GameSetting.CurrentProfile = new UserProfile("level");
            GameSetting.CurrentProfile.CurrentStage = stage;
            GameSetting.LastCheckPoint = Vector3.Zero;
            GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.PlayScreen");
            for (int i = 0; i < 600 && !(GameSetting.CurrentScreen is PlayScreen && GameSetting.CurrentPlayer.IsOnGround); i++)
                game.RunOneFrame();
            Assert.True(GameSetting.CurrentScreen is PlayScreen);
            return game;
        }

        static T Find<T>(string name) where T : class
        {
            return BulletCollisionProcesser.GetInstance().LevelObjectList[name] as T;
        }

        /// <summary>
        /// Plays frames with the player held at x, y (x is left free when null).
        /// </summary>
        static void HoldPlayer(TrashmanGame game, float? x, float y, int frames)
        {
            FlatRedBall.PositionedObject root = GameSetting.CurrentPlayer.RootSprite;
            for (int i = 0; i < frames; i++)
            {
                root.Position = new Vector3(x ?? root.X, y, 0);
                root.Velocity = Vector3.Zero;
                game.RunOneFrame();
            }
        }

        static bool Solid(float x, float y)
        {
            AxisAlignedRectangle probe = new AxisAlignedRectangle(1, 1);
            probe.Position = new Vector3(x, y, 0);
            bool hit = CollisionData.CollideAgaint(probe);
            CollisionData.LastCollisionAxisAlignedRectangles.Clear();
            return hit;
        }

        [Fact]
        public void DoorsBlockUntilThePlayerComesFromTheirOpenSideAndShutBehind()
        {
            using (TrashmanGame game = StartStage(1))
            {
                BlastDoor door1 = Find<BlastDoor>("door1");
                BlastDoor door2 = Find<BlastDoor>("door2");
                Assert.True(Solid(476, 140));

                // door1 opens to the right only: from its right side it stays shut.
                HoldPlayer(game, 500, 140, 60);
                Assert.Equal(140f, door1.Y, 1);
                HoldPlayer(game, 440, 140, 60);
                Assert.True(door1.Y >= 160f);
                Assert.False(Solid(476, 140));
                // Past it and out of range, it shuts again.
                HoldPlayer(game, 560, 140, 90);
                Assert.Equal(140f, door1.Y, 1);
                Assert.True(Solid(476, 140));

                // door2 is inactive until something activates it.
                HoldPlayer(game, 570, 140, 60);
                Assert.Equal(140f, door2.Y, 1);
                door2.Activate = true;
                HoldPlayer(game, 570, 140, 60);
                Assert.True(door2.Y >= 160f);
            }
        }

        [Fact]
        public void ElevatorAndFloatingPlatformCarryThePlayer()
        {
            using (TrashmanGame game = StartStage(1))
            {
                Player player = GameSetting.CurrentPlayer;
                // ele1 waits at its lower floor (Y 12) and goes up to Y 156 with the player on it.
                Elevator elevator = Find<Elevator>("ele1");
                Assert.Equal(12f, elevator.Y, 1);
                player.RootSprite.Position = new Vector3(2288, 40, 0);
                for (int i = 0; i < 400 && elevator.Y < 156f; i++)
                    game.RunOneFrame();
                Assert.Equal(156f, elevator.Y, 1);
                Assert.True(player.IsOnGround);
                Assert.True(player.RootSprite.Y > 156f);

                // lfp1 drops once started and leaves the level at the end of its path.
                LargeFloatingPlatform platform = Find<LargeFloatingPlatform>("lfp1");
                player.RootSprite.Position = new Vector3(1568, 150, 0);
                HoldPlayer(game, null, 150, 1);
                for (int i = 0; i < 60 && !player.IsOnGround; i++)
                    game.RunOneFrame();
                Assert.True(player.IsOnGround);
                platform.Start();
                game.RunOneFrame();
                game.RunOneFrame();
                Assert.True(platform.Velocity.Y < 0f);
                Assert.True(player.RootSprite.YVelocity < 0f);
                for (int i = 0; i < 60 && !platform.Destroyed; i++)
                    game.RunOneFrame();
                Assert.True(platform.Destroyed);
                Assert.False(BulletCollisionProcesser.GetInstance().LevelObjectList.ContainsKey("lfp1"));
            }
        }

        [Fact]
        public void ShotsBreakABoxAndABrokenBarrelBlastsThePlayer()
        {
            using (TrashmanGame game = StartStage(2))
            {
                Player player = GameSetting.CurrentPlayer;
                BreakableObject box = Find<BreakableObject>("box1");
                Assert.True(Solid(344, 632));
                HeldFire fire = new HeldFire();
                InputControlBinder.Bindings[TrashmanControl.Fire] = new List<GameInput> { fire };
                fire.Down = true;
                for (int i = 0; i < 300 && !box.Destroyed; i++)
                    HoldPlayer(game, 310, 632, 1);
                fire.Down = false;
                Assert.True(box.Destroyed);
                Assert.False(Solid(344, 632));

                Barrel barrel = Find<Barrel>("bbox1");
                int hp = player.HP;
                HoldPlayer(game, 2164, 380, 30);
                ((IBreakable)barrel).ReceivedDamage(barrel.HP);
                HoldPlayer(game, 2164, 380, 3);
                Assert.True(barrel.Destroyed);
                Assert.True(player.HP < hp);
            }
        }

        class HeldFire : GameInput
        {
            public bool Down;
            public override bool IsDown() { return Down; }
            public override string GetName() { return "Held"; }
        }

        [Fact]
        public void ASurgeHurtsThePlayerAndTheWindPushesIt()
        {
            using (TrashmanGame game = StartStage(4))
            {
                Player player = GameSetting.CurrentPlayer;
                int hp = player.HP;
                HoldPlayer(game, 736, 470, 2);
                Assert.Equal(hp - Find<ElectricSurge>("surge1").Damage, player.HP);

                HoldPlayer(game, 2000, 376, 1);
                HoldPlayer(game, null, 376, 60);
                Assert.True(player.RootSprite.X > 2010f);
            }
        }
    }
}
