using System;
using System.Collections.Generic;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Level;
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
        /// <summary>
        /// Plays the test in the given stage, with the whole stage in the camera's bounds, since the
        /// test takes the player to the stage's objects.
        /// </summary>
        static void PlayStage(int stage, Action<TrashmanGame> test)
        {
            PlayTests.PlayStage(stage, game =>
            {
                Assert.True(GameSetting.CurrentScreen is PlayScreen);
                GameSetting.ActiveCamera.SetBoundingBox(new Rectangle(0, 0, 4000, 2000));
                test(game);
            });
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

        /// <summary>
        /// Whether anything solid (or, when given, that shape) stands at x, y.
        /// </summary>
        static bool Solid(float x, float y, AxisAlignedRectangle shape = null)
        {
            AxisAlignedRectangle probe = new AxisAlignedRectangle(1, 1);
            probe.Position = new Vector3(x, y, 0);
            bool hit = CollisionData.CollideAgainst(probe);
            if (shape != null)
                hit = CollisionData.LastCollisionAxisAlignedRectangles.Contains(shape);
            CollisionData.LastCollisionAxisAlignedRectangles.Clear();
            return hit;
        }

        [Fact]
        public void DoorsBlockUntilThePlayerComesFromTheirOpenSideAndShutBehind()
        {
            PlayStage(1, game =>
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
                HoldPlayer(game, 530, 140, 90);
                Assert.Equal(140f, door1.Y, 1);
                Assert.True(Solid(476, 140));

                // door2 is inactive until something activates it.
                HoldPlayer(game, 585, 140, 60);
                Assert.Equal(140f, door2.Y, 1);
                door2.Activate = true;
                HoldPlayer(game, 585, 140, 60);
                Assert.True(door2.Y >= 160f);
            });
        }

        [Fact]
        public void ElevatorAndFloatingPlatformCarryThePlayer()
        {
            PlayStage(1, game =>
            {
                Player player = GameSetting.CurrentPlayer;
                // ele1 waits at its lower floor (Y 12) and heads up to Y 156 with the player on it.
                Elevator elevator = Find<Elevator>("ele1");
                Assert.Equal(12f, elevator.Y, 1);
                player.RootSprite.Position = new Vector3(2288, 40, 0);
                for (int i = 0; i < 150; i++)
                    game.RunOneFrame();
                Assert.True(elevator.Y > 80f);
                Assert.True(player.IsOnGround);
                Assert.Equal(elevator.Y + elevator.ScaleY + player.RootSprite.CollisionAxisAlignedRectangle.ScaleY, player.RootSprite.Y, 0);

            });

            PlayStage(4, game =>
            {
                // FP1 waits until the player comes within its ActivateRadius, then shuttles right.
                Player player = GameSetting.CurrentPlayer;
                FloatingPlatform platform = Find<FloatingPlatform>("FP1");
                player.RootSprite.Position = new Vector3(1024, 720, 0);
                for (int i = 0; i < 30; i++)
                    game.RunOneFrame();
                float x = player.RootSprite.X, platformX = platform.X;
                for (int i = 0; i < 60; i++)
                    game.RunOneFrame();
                Assert.True(platform.X > platformX + 20f);
                Assert.True(player.IsOnGround);
                Assert.Equal(platform.X - platformX, player.RootSprite.X - x, 0);
            });
        }

        [Fact]
        public void ShotsBreakABoxAndABrokenBarrelBlastsThePlayer()
        {
            PlayStage(2, game =>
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
                barrel.ReceivedDamage(barrel.HP);
                HoldPlayer(game, 2164, 380, 3);
                Assert.True(barrel.Destroyed);
                Assert.True(player.HP < hp);
            });
        }

        [Fact]
        public void ASpawnerRemovedTakesItsPlatformsAndTheirLoadsAlong()
        {
            PlayStage(2, game =>
            {
                // A spawner like stage 2's shaft, sending a platform up past the player every
                // tenth of a second while the player stays in its area.
                Vector3 player = GameSetting.CurrentPlayer.RootSprite.Position;
                Vector3 start = player + new Vector3(60, 40, 0), end = player + new Vector3(60, 400, 0);
                AxisAlignedRectangle area = new AxisAlignedRectangle(100, 100);
                area.Position = player;
                ContinuousFloatingPlatform spawner = new ContinuousFloatingPlatform(ref start, ref end, 0.1f, area, "probe");
                HoldPlayer(game, player.X, player.Y, 90);

                List<AxisAlignedRectangle> spawned = new List<AxisAlignedRectangle>();
                for (int i = 0; BulletCollisionProcesser.GetInstance().LevelObjectList.ContainsKey("probe" + i); i++)
                {
                    FloatingPlatform platform = Find<FloatingPlatform>("probe" + i);
                    spawned.Add(platform);
                    if (platform.LoadedObject != null)
                        spawned.Add(platform.LoadedObject);
                }
                Assert.True(spawned.Count > 12);
                Assert.True(spawned.TrueForAll(shape => Solid(shape.X, shape.Y, shape)));

                X10.FRB.ProcessManager.RemoveProcess(spawner);
                HoldPlayer(game, player.X, player.Y, 1);
                Assert.True(spawned.TrueForAll(shape => !Solid(shape.X, shape.Y, shape)));
            });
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
            PlayStage(4, game =>
            {
                Player player = GameSetting.CurrentPlayer;
                int hp = player.HP;
                HoldPlayer(game, 736, 470, 2);
                Assert.Equal(hp - Find<ElectricSurge>("surge1").Damage, player.HP);

                HoldPlayer(game, 2000, 376, 1);
                HoldPlayer(game, null, 376, 60);
                Assert.True(player.RootSprite.X > 2010f);
            });
        }
    }
}
