/*
 * Drives the real TrashmanGame frame by frame to check the player in stage 1. StartStage1 makes a
 * throwaway home folder, starts the game on a new profile and runs frames until the player stands
 * on the ground. Each test then swaps key bindings for held inputs through Hold, runs frames and
 * checks states and values. Each test always calls Leave in finally, which returns to the main
 * menu, disposes the game and deletes the folder. The static _home carries the folder from
 * StartStage1 to Leave, so the two calls must pair up one to one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Items;
using Trashman.Profile;
using Trashman.Screens;
using Trashman.UI;
using Trashman.Weapons;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// The player in stage 1 of the running game: moves, shots, hits and pickups.
    /// </summary>
    [Collection("Game")]
    public class PlayerTests
    {
        /// <summary>
        /// Replaces every binding of the control with one HeldInput, so the test presses or
        /// releases the control by setting Down.
        /// </summary>
        static PlayTests.HeldInput Hold(TrashmanControl control)
        {
            PlayTests.HeldInput input = new PlayTests.HeldInput();
            InputControlBinder.Bindings[control] = new List<GameInput> { input };
            return input;
        }

        /// <summary>
        /// Starts the game on a new profile and plays frames until stage 1 runs with the player
        /// standing on the ground.
        /// </summary>
        static string _home;

        static TrashmanGame StartStage1()
        {
            // Creates a fresh folder with a Documents subfolder and sets it as HOME before the
            // game is built, so whatever the game writes under HOME lands there.
            _home = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", _home);
            TrashmanGame game = new TrashmanGame();
            game.RunOneFrame();
            GameSetting.CurrentProfile = new UserProfile("player");
            GameSetting.LastCheckPoint = Vector3.Zero;
            GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.PlayScreen");
            // Runs up to 600 frames until the play screen is up and the player stands on the
            // ground; if that never happens, the assert below fails.
            for (int i = 0; i < 600 && !(GameSetting.CurrentScreen is PlayScreen && GameSetting.CurrentPlayer.IsOnGround &&
                GameSetting.CurrentPlayer.FSM.CurrentState is State_Stand); i++)
                game.RunOneFrame();
            Assert.True(GameSetting.CurrentPlayer.FSM.CurrentState is State_Stand);
            return game;
        }

        /// <summary>
        /// Leaves the stage for the main menu, as the player would, and closes the game.
        /// </summary>
        static void Leave(TrashmanGame game)
        {
            GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.MainMenuScreen");
            // One frame lets the switch to the main menu happen before the game is disposed and
            // its folder is deleted along with everything in it.
            game.RunOneFrame();
            game.Dispose();
            Directory.Delete(_home, true);
        }

        static void Frames(TrashmanGame game, int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        [Fact]
        public void KeysTakeThePlayerFromStandToRunToJumpAndDownAgain()
        {
            TrashmanGame game = StartStage1();
            try
            {
                Player player = GameSetting.CurrentPlayer;
                PlayTests.HeldInput right = Hold(TrashmanControl.Right);
                PlayTests.HeldInput jump = Hold(TrashmanControl.Jump);
                float x = player.RootSprite.X;

                right.Down = true;
                Frames(game, 10);
                Assert.True(player.FSM.CurrentState is State_Run);
                Assert.True(player.RootSprite.X > x);
                Assert.Equal(Direction.Right, player.FaceDirection);

                float y = player.RootSprite.Y;
                jump.Down = true;
                // Jump is held for two frames and then released. Five frames later the root sprite
                // must be higher, since Y grows upward.
                Frames(game, 2);
                jump.Down = false;
                Assert.True(player.FSM.CurrentState is State_Jump);
                Frames(game, 5);
                Assert.True(player.RootSprite.Y > y);

                right.Down = false;
                // With no key held the player comes back down, and up to 300 frames are allowed
                // for the player to reach Stand.
                for (int i = 0; i < 300 && !(player.FSM.CurrentState is State_Stand); i++)
                    game.RunOneFrame();
                Assert.True(player.FSM.CurrentState is State_Stand);
                Assert.True(player.IsOnGround);
            }
            finally
            {
                Leave(game);
            }
        }

        [Fact]
        public void ShotFoeLosesHpDiesAndItsMaterialIsPickedUpAndKeptAtTheCheckpoint()
        {
            TrashmanGame game = StartStage1();
            try
            {
                Player player = GameSetting.CurrentPlayer;
                EnemyFactory.GetInstance().LoadEnemy("PodShooter");
                // Sight 0: the pod never shoots back.
                Enemy pod = EnemyFactory.GetInstance().CreateEnemy(new EnemySpawnDescription("PodShooter",
                    player.RootSprite.Position + new Vector3(24, 0, 0), 0, 0, Direction.Left), Direction.Left);
                // Two frames let the pod, spawned 24 units to the player's right, enter the game
                // before the material count is taken.
                Frames(game, 2);
                // Materials are Energy, Mechanical and Shard added together, and this is the count
                // before the kill.
                int materials = Inventory.GetInstance().GetItemAmount(ItemType.Energy) +
                    Inventory.GetInstance().GetItemAmount(ItemType.Mechanical) + Inventory.GetInstance().GetItemAmount(ItemType.Shard);

                PlayTests.HeldInput fire = Hold(TrashmanControl.Fire);
                fire.Down = true;
                // Fire stays held, first for up to 60 frames until any damage lands, then for up
                // to 600 more until the pod is destroyed.
                for (int i = 0; i < 60 && pod.HP == pod.HPMax; i++)
                    game.RunOneFrame();
                Assert.True(pod.HP < pod.HPMax);
                for (int i = 0; i < 600 && !pod.Destroyed; i++)
                    game.RunOneFrame();
                fire.Down = false;
                Assert.True(pod.Destroyed);

                // The player walks over the drops.
                PlayTests.HeldInput right = Hold(TrashmanControl.Right);
                right.Down = true;
                // Thirty frames of walking right reach the drops, and the 120 idle frames after
                // that give the pickups time to register.
                Frames(game, 30);
                right.Down = false;
                Frames(game, 120);
                int picked = Inventory.GetInstance().GetItemAmount(ItemType.Energy) +
                    Inventory.GetInstance().GetItemAmount(ItemType.Mechanical) + Inventory.GetInstance().GetItemAmount(ItemType.Shard);
                Assert.True(picked > materials);

                // Reaching a checkpoint stores the held materials in the profile, so the profile's
                // three totals must equal what was held after pickup.
                GameSetting.CurrentScreen.EventCheckPointReach(this, player.RootSprite.Position, new Rectangle(0, 0, 100, 50), false, false, 100f, false);
                UserProfile profile = GameSetting.CurrentProfile;
                Assert.Equal(picked, profile.Energy + profile.Mechanical + profile.Shard);
            }
            finally
            {
                Leave(game);
            }
        }

        [Fact]
        public void EnemyBulletCostsHpOnceAndNoHpLeftIsDeath()
        {
            TrashmanGame game = StartStage1();
            try
            {
                Player player = GameSetting.CurrentPlayer;
                // Each bullet is registered both with the collision processor, which tests it
                // against the player, and with the process manager, which updates it.
                TurretBullet bullet = new TurretBullet(player.RootSprite.Position, 0f);
                BulletCollisionProcesser.GetInstance().AddEnemyBullet(bullet);
                X10.FRB.ProcessManager.AddProcess(bullet);
                TurretBullet second = new TurretBullet(player.RootSprite.Position, 0f);
                BulletCollisionProcesser.GetInstance().AddEnemyBullet(second);
                X10.FRB.ProcessManager.AddProcess(second);
                // Both bullets start on the player and hit within three frames, yet HP ends only
                // 10 below the maximum, the cost of a single hit.
                Frames(game, 3);
                // Two hits inside the blink after damage cost HP only once.
                Assert.Equal(player.HPMax - 10, player.HP);

                // Takes away all remaining HP at once, leaving zero.
                player.ReceivedDamageWOImmortal(player.HP);
                Frames(game, 2);
                Assert.True(player.FSM.CurrentState is State_Die);
                // Dying takes time: the die state is not finished two frames in, but it is after
                // 200 more.
                Assert.False(State_Die.GetInstance().Finished);
                Frames(game, 200);
                Assert.True(State_Die.GetInstance().Finished);
            }
            finally
            {
                Leave(game);
            }
        }
    }
}
