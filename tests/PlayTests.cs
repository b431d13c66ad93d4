using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Cinematic;
using Trashman.Collision;
using Trashman.Event;
using Trashman.Level;
using Trashman.Profile;
using Trashman.Screens;
using Trashman.UI;
using X10.FRB;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// Playing a stage: its files loaded into the running game, its triggers firing their events,
    /// and the stage left for the next one or entered again at its checkpoint.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        internal class HeldInput : GameInput
        {
            public bool Down;
            public override bool IsDown() { return Down; }
            public override string GetName() { return "Held"; }
        }

        /// <summary>
        /// Starts the game on a new profile at the given stage, plays frames until the player
        /// stands on the floor, plays the test, then leaves for the main menu.
        /// </summary>
        internal static void PlayStage(int stage, Action<TrashmanGame> test)
        {
            // A stage that an earlier test's game left running is taken down first, with the
            // triggers and the collision processor of one it left behind.
            if (GameSetting.CurrentScreen is PlayScreen)
                GameSetting.CurrentScreen.Destroy();
            PositionTriggerLoader.GetInstance().Clear();
            BulletCollisionProcesser.DeleteInstance();
            string home = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            TrashmanGame game = new TrashmanGame();
            try
            {
                game.RunOneFrame();
                GameSetting.CurrentProfile = new UserProfile("play");
                GameSetting.CurrentProfile.CurrentStage = stage;
                GameSetting.LastCheckPoint = Vector3.Zero;
                GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.PlayScreen");
                Frames(game, 2);
                Until(game, () => GameSetting.CurrentPlayer.IsOnGround);
                test(game);
                Assert.False(File.Exists(Path.Combine(home, "Documents", "ARES", "error.log")));
            }
            finally
            {
                GameSetting.CurrentScreen.MoveToScreen("Trashman.Screens.MainMenuScreen");
                game.RunOneFrame();
                game.Dispose();
                Directory.Delete(home, true);
            }
        }

        internal static void Frames(TrashmanGame game, int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        internal static void Until(TrashmanGame game, Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
                game.RunOneFrame();
            Assert.True(condition());
        }

        static void HoldPlayer(TrashmanGame game, float x, float y, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                GameSetting.CurrentPlayer.RootSprite.Velocity = Vector3.Zero;
                MovePlayerTo(game, x, y);
            }
        }

        internal static void MovePlayerTo(TrashmanGame game, float x, float y)
        {
            GameSetting.CurrentPlayer.RootSprite.Position = new Vector3(x, y, 0);
            game.RunOneFrame();
        }

        /// <summary>
        /// Pushes Ok until the stage clear's score board has gone and the next screen runs.
        /// </summary>
        static void LeaveScoreBoard(TrashmanGame game)
        {
            HeldInput ok = new HeldInput();
            InputControlBinder.Bindings[TrashmanControl.Ok] = new List<GameInput> { ok };
            Screen stage = GameSetting.CurrentScreen;
            for (int i = 0; i < 300 && GameSetting.CurrentScreen == stage; i++)
            {
                ok.Down = i % 10 == 9;
                game.RunOneFrame();
            }
            ok.Down = false;
        }

        [Fact]
        public void NewGameLandsThePlayerOnTheStageFloorWithTheCameraOnIt()
        {
            PlayStage(1, game =>
            {
                Assert.Equal(1, LevelLoader.Instance.CurrentStageNumber);
                Assert.Equal(48, GameSetting.CurrentPlayer.RootSprite.X, 1);
                Assert.Equal(136, GameSetting.CurrentPlayer.RootSprite.Y, 0);
                AxisAlignedRectangle probe = new AxisAlignedRectangle(1, 1);
                probe.Position = new Vector3(48, 120, 0);
                Assert.True(CollisionData.CollideAgainst(probe));
                CollisionData.LastCollisionAxisAlignedRectangles.Clear();
                // The camera follows the player but keeps its view inside the stage's bounds.
                Assert.True(GameSetting.ActiveCamera.SideScrollingMode);
                Assert.Equal(GameSetting.ActiveCamera.XViewVolume, GameSetting.ActiveCamera.X, 1);
            });
        }

        /// <summary>
        /// Leaving the checkpoint removes that trigger while the dispatcher walks its subjects,
        /// and the stage clear trigger reached in the same frame still fires.
        /// </summary>
        [Fact]
        public void TriggersSaveTheCheckpointThenClearTheStageForTheNextOne()
        {
            PlayStage(1, game =>
            {
                MovePlayerTo(game, 648, 136);
                Assert.Equal(new Vector3(648, 136, 0), GameSetting.LastCheckPoint);
                Assert.True(PositionTriggerLoader.GetInstance().PositionTriggerDict.ContainsKey("checkpoint1"));

                MovePlayerTo(game, 2760, 24);
                Assert.False(PositionTriggerLoader.GetInstance().PositionTriggerDict.ContainsKey("checkpoint1"));
                Assert.True(ScoreUI.GetInstance().Showing);

                LeaveScoreBoard(game);
                Until(game, () => GameSetting.CurrentPlayer.IsOnGround);
                Assert.Equal(2, LevelLoader.Instance.CurrentStageNumber);
                Assert.Equal(Vector3.Zero, GameSetting.LastCheckPoint);
                Assert.Equal(48, GameSetting.CurrentPlayer.RootSprite.X, 1);
                Assert.Equal(System.Xml.Linq.XDocument.Load("Content/LVL/LV2/trigger.xml").Descendants("PositionTriggerSave").Count(),
                    PositionTriggerLoader.GetInstance().PositionTriggerDict.Count);
                Assert.Empty(BulletCollisionProcesser.GetInstance().EnemyList);
            });
        }

        [Fact]
        public void TheStageEnteredAgainStartsAtItsCheckpoint()
        {
            PlayStage(1, game =>
            {
                MovePlayerTo(game, 648, 136);
                Director.GetInstance().Ending(EndingType.ChangeStage);
                Frames(game, 2);
                Until(game, () => GameSetting.CurrentPlayer.IsOnGround);
                Assert.Equal(648, GameSetting.CurrentPlayer.RootSprite.X, 1);
                Assert.Equal(new Vector3(648, 136, 0), GameSetting.LastCheckPoint);
            });
        }

        /// <summary>
        /// At its start point the crane draws up a pod body; over the belt it lets it fall, and
        /// the belt carries it off.
        /// </summary>
        [Fact]
        public void TheCraneDropsAPodBodyOntoTheBeltThatCarriesItOff()
        {
            PlayStage(2, game =>
            {
                GameSetting.ActiveCamera.SetBoundingBox(new Rectangle(0, 0, 4000, 2000));
                PositionedModel crane = GameSetting.CurrentScreen.ModelList.First(model => model.ModelFileName == "crane1");
                HoldPlayer(game, 1100, 224, 10);
                FlatRedBall.PositionedObject body = crane.Children[0];
                HoldPlayer(game, 1100, 224, 150);
                Assert.Null(body.Parent);
                Assert.Equal(190, body.Y, 1);
                Assert.Equal(12, body.XVelocity, 1);
            });
        }
    }
}
