/*
 * Drives real stages through their story events: a boss fight handing over its grenades, a
 * checkpoint saved and used again after death, a cleared stage leading to the next one, the pause
 * menu, and the recycle purchase menu. StartStage gives each test a fresh home, a new profile set
 * to the chosen stage and a running PlayScreen. It binds the menu controls to HeldInput objects
 * kept in Keys. Push, Frames and Until then play the game frame by frame through those inputs.
 * Until pushes Ok now and then, so menus waiting for confirmation move on by themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Cinematic;
using Trashman.Items;
using Trashman.Level;
using Trashman.Profile;
using Trashman.Screens;
using Trashman.UI;
using Trashman.Weapons;
using X10.FRB;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// The story side of a running stage: boss hand-overs, checkpoints, the stage clear, the
    /// pause, game-over and recycle menus.
    /// </summary>
    [Collection("Game")]
    public class StoryTests
    {
        /// <summary>
        /// Filled again by every StartStage, so Push always drives the inputs bound in the game
        /// that is running now.
        /// </summary>
        static readonly Dictionary<TrashmanControl, PlayTests.HeldInput> Keys = new Dictionary<TrashmanControl, PlayTests.HeldInput>();

        static void Frames(TrashmanGame game, int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        /// <summary>
        /// One push of a control: held for a frame, then let go.
        /// </summary>
        static void Push(TrashmanGame game, TrashmanControl control)
        {
            Keys[control].Down = true;
            Frames(game, 1);
            Keys[control].Down = false;
            // The released frame lets the next Push register as a new push.
            Frames(game, 1);
        }

        /// <summary>
        /// Plays frames, pushing Ok now and then, until the condition holds.
        /// </summary>
        static void Until(TrashmanGame game, Func<bool> condition)
        {
            // Gives up after 1200 iterations. Every 30th one (i = 29, 59, …) pushes Ok instead of
            // running a plain frame, and that push takes two frames.
            for (int i = 0; i < 1200 && !condition(); i++)
            {
                if (i % 30 == 29)
                    Push(game, TrashmanControl.Ok);
                else
                    Frames(game, 1);
            }
            // Fails the test if the limit ran out before the condition held.
            Assert.True(condition());
        }

        static TrashmanGame StartStage(int stage)
        {
            // The stage an earlier game left running is taken down first.
            if (GameSetting.CurrentScreen != null)
                GameSetting.CurrentScreen.Destroy();
            // A fresh home, so profiles and config saved by earlier tests are not found.
            string home = Path.Combine(Path.GetTempPath(), "story-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            TrashmanGame game = new TrashmanGame();
            // One frame first, so a current screen exists for MoveToScreen to work from.
            game.RunOneFrame();
            foreach (TrashmanControl control in new[] { TrashmanControl.Ok, TrashmanControl.Up, TrashmanControl.Down,
                TrashmanControl.Cancel, TrashmanControl.SystemMenu, TrashmanControl.RecycleMenu })
            {
                Keys[control] = new PlayTests.HeldInput();
                InputControlBinder.Bindings[control] = new List<GameInput> { Keys[control] };
            }
            GameSetting.CurrentProfile = new UserProfile("story");
            GameSetting.CurrentProfile.CurrentStage = stage;
            // Clearing the checkpoint stops the stage from spawning at one saved by an earlier
            // test.
            GameSetting.LastCheckPoint = Vector3.Zero;
            GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.PlayScreen");
            Until(game, () => GameSetting.CurrentScreen is PlayScreen);
            // Lets the stage run for a short while before the test starts poking it.
            Frames(game, 30);
            return game;
        }

        [Fact]
        public void BossDeathHandsOverItsGrenadesAndEndsTheFight()
        {
            using (TrashmanGame game = StartStage(1))
            {
                // Starting the boss event takes control away from the player until its cinematic
                // ends.
                Director.GetInstance().EventBossZytronWalker(null);
                Assert.False(InputControlBinder.Enabled);
                Until(game, () => InputControlBinder.Enabled && !Director.GetInstance().Playing);

                Enemy walker = null;
                // Finds the boss in the enemy list of the collision processor. The loop keeps the
                // last match it sees.
                foreach (Enemy enemy in Collision.BulletCollisionProcesser.GetInstance().EnemyList)
                    if (enemy is ZytronWalkerBoss)
                        walker = enemy;
                // Destroying the boss starts the hand-over and disables input again.
                walker.Destroy();
                Assert.False(InputControlBinder.Enabled);

                // The hand-over is complete once the HE level reaches 1 and control has come back.
                Until(game, () => GameSetting.CurrentProfile.HELevel == 1 && InputControlBinder.Enabled && !Director.GetInstance().Playing);
                Assert.Equal(3, Inventory.GetInstance().GetItemAmount(ItemType.HEGrenade));
                Assert.False(ProcessManager.Paused);
            }
        }

        [Fact]
        public void ACheckpointIsSavedAndRespawnedAtAfterDeath()
        {
            using (TrashmanGame game = StartStage(1))
            {
                // The checkpoint sits 40 units to the right of the player, so respawning there can
                // be told apart from the start position.
                Vector3 checkPoint = GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(40f, 0f, 0f);
                GameSetting.CurrentScreen.EventCheckPointReach(null, checkPoint, new Rectangle(0, 316, 1200, 200), false, false, 100f, false);
                Assert.True(CheckPointUI.GetInstance().Showing);
                Assert.Equal(checkPoint, GameSetting.LastCheckPoint);
                // Reaching the checkpoint saves the profile under the new home's Documents folder.
                Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "ARES", "Profile", "story.xml")));

                GameSetting.CurrentPlayer.Destroy();
                // The player's death leads to the game-over menu, and the game stays paused while
                // it shows.
                Until(game, () => GameOverUI.GetInstance().Showing);
                Assert.True(ProcessManager.Paused);

                // The first entry loads the checkpoint.
                Screen dead = GameSetting.CurrentScreen;
                Until(game, () => GameSetting.CurrentScreen != dead && GameSetting.CurrentScreen is PlayScreen);
                // The respawned player's X must equal the checkpoint's X to one decimal place.
                Assert.Equal(checkPoint.X, GameSetting.CurrentPlayer.RootSprite.Position.X, 1);
                Assert.True(GameSetting.CurrentPlayer.HP > 0);
                Assert.False(ProcessManager.Paused);
            }
        }

        [Fact]
        public void AClearedStageShowsItsScoreAndLeadsToTheNext()
        {
            using (TrashmanGame game = StartStage(1))
            {
                // Fixed stage-clear counters make the score added below predictable.
                GameSetting.SCTotalDamage = 0;
                GameSetting.SCDamageFromBoss = 0;
                GameSetting.SCEasyBoss = false;
                GameSetting.SCCollectedMaterial = 100;
                GameSetting.CurrentScreen.EventStageClear(null);
                Assert.True(ScoreUI.GetInstance().Showing);
                Frames(game, 2);
                // Two frames after the score screen appears, the game is paused.
                Assert.True(ProcessManager.Paused);

                Screen cleared = GameSetting.CurrentScreen;
                Until(game, () => GameSetting.CurrentScreen != cleared && GameSetting.CurrentScreen is PlayScreen);
                Assert.Equal(2, GameSetting.CurrentProfile.CurrentStage);
                Assert.Equal(2, LevelLoader.Instance.CurrentStageNumber);
                Assert.Equal(6500, GameSetting.CurrentProfile.Score[0]);
                // The material counter is reset once the next stage begins.
                Assert.Equal(0, GameSetting.SCCollectedMaterial);
            }
        }

        [Fact]
        public void ThePauseMenuResumesOpensTheOptionsAndAborts()
        {
            using (TrashmanGame game = StartStage(1))
            {
                Push(game, TrashmanControl.SystemMenu);
                // The menu needs some frames to come up before it takes input.
                Frames(game, 20);
                Assert.True(InGameOptionUI.GetInstance().Showing);
                Assert.True(ProcessManager.Paused);

                // Resume is the first entry.
                Push(game, TrashmanControl.Ok);
                Assert.False(InGameOptionUI.GetInstance().Showing);
                // Play resumes a couple of frames after the menu closes, not on the same frame.
                Frames(game, 2);
                Assert.False(ProcessManager.Paused);

                // Option, then its second entry: audio.
                Push(game, TrashmanControl.SystemMenu);
                Frames(game, 20);
                Push(game, TrashmanControl.Down);
                Push(game, TrashmanControl.Ok);
                Push(game, TrashmanControl.Down);
                Push(game, TrashmanControl.Ok);
                Frames(game, 30);
                Assert.True(AudioOptionUI.GetInstance().Active);
                Push(game, TrashmanControl.Cancel);
                Frames(game, 30);
                Assert.False(AudioOptionUI.GetInstance().Active);

                // Back, then abort the mission from the fourth top entry.
                Push(game, TrashmanControl.Cancel);
                // After Cancel the cursor stays on Option, the second entry, so two Downs reach
                // the fourth.
                Push(game, TrashmanControl.Down);
                Push(game, TrashmanControl.Down);
                Push(game, TrashmanControl.Ok);
                Frames(game, 5);
                Assert.True(GameSetting.CurrentScreen is MainMenuScreen);
                Assert.False(ProcessManager.Paused);
            }
        }

        [Fact]
        public void TheRecycleMenuSpendsMaterialAndKeepsDlcItemsLocked()
        {
            using (TrashmanGame game = StartStage(1))
            {
                GameMenuUI menu = GameMenuUI.GetInstance();
                Inventory inventory = Inventory.GetInstance();
                // Puts 100 of each material into the inventory so the prices show up as
                // differences.
                inventory.AddItem(ItemType.Energy, 100);
                inventory.AddItem(ItemType.Mechanical, 100);
                inventory.AddItem(ItemType.Shard, 100);
                int kits = inventory.GetItemAmount(ItemType.RepairKit);

                Assert.True(menu.Purchase(ItemMenuType.RepairKit));
                // A repair kit costs 10 Energy and 10 Mechanical: 100 becomes 90.
                Assert.Equal(90, inventory.GetItemAmount(ItemType.Energy));
                Assert.Equal(90, inventory.GetItemAmount(ItemType.Mechanical));
                Assert.Equal(kits + 1, inventory.GetItemAmount(ItemType.RepairKit));

                // The blaster's level 2 is for sale; its level 3 is DLC and stays locked.
                Assert.True(menu.Purchase(ItemMenuType.ZytronBlasterLv2));
                // AcquiredWeapon holds the owned level for each weapon type.
                Assert.Equal(2, GameSetting.CurrentProfile.AcquiredWeapon[(int)WeaponType.ZytronBlaster]);
                Assert.Contains(ItemMenuType.ZytronBlasterLv3, menu.MenuItems);
                Assert.False(GameSetting.DLCUnlock);
                Assert.False(menu.Purchase(ItemMenuType.ZytronBlasterLv3));
                Assert.Equal(2, GameSetting.CurrentProfile.AcquiredWeapon[(int)WeaponType.ZytronBlaster]);
                // Level 2 took 30 more Energy (90 → 60). The refused level 3 took none.
                Assert.Equal(60, inventory.GetItemAmount(ItemType.Energy));

                // Too little material buys nothing.
                inventory.AddItem(ItemType.Shard, -inventory.GetItemAmount(ItemType.Shard));
                Assert.False(menu.Purchase(ItemMenuType.AmmoPack));
                Assert.Equal(60, inventory.GetItemAmount(ItemType.Energy));
            }
        }
    }
}
