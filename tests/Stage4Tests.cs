using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Event;
using Trashman.UI;
using Trashman.Weapons;
using X10.FRB;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// Stage 4 as its data lays it out: the guardian's trigger starts its fight, and its death
    /// ends the stage.
    /// </summary>
    [Collection("Game")]
    public class Stage4Tests
    {
        /// <summary>
        /// GoliathMK2's shock ball that expires without touching the player hands back nothing,
        /// so a scene that holds the camera keeps it.
        /// </summary>
        [Fact]
        public void AShockBallThatMissesLeavesTheCameraAsItWas()
        {
            PlayTests.PlayStage(4, game =>
            {
                GameSetting.ActiveCamera.SideScrollingMode = false;
                new ShockerBall(GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(0f, 200f, 0f), 0.2f);
                PlayTests.Frames(game, 30);
                Assert.False(GameSetting.ActiveCamera.SideScrollingMode);
            });
        }

        [Fact]
        public void TheGuardianFightStartsAtItsTriggerAndItsDeathClearsTheStage()
        {
            PlayTests.PlayStage(4, game =>
            {
                Vector3 trigger = PositionTriggerLoader.GetInstance().PositionTriggerDict["guardian"].Position;
                PlayTests.MovePlayerTo(game, trigger.X, trigger.Y);
                Enemy guardian = BulletCollisionProcesser.GetInstance().EnemyList.Single(enemy => enemy is PrimeGuardian);
                Assert.False(InputControlBinder.Enabled);
                // A hit taken from it keeps its no-damage achievement (which Steam would keep for
                // every later test) unearned.
                GameSetting.SCDamageFromBoss = 10;

                // Dialogs are closed with Ok while the guardian is worn down.
                PlayTests.HeldInput ok = new PlayTests.HeldInput();
                InputControlBinder.Bindings[TrashmanControl.Ok] = new List<GameInput> { ok };
                for (int i = 0; i < 4000 && !ScoreUI.GetInstance().Showing; i++)
                {
                    ok.Down = i % 20 == 19;
                    if (i % 10 == 0 && guardian.HP > 0)
                        guardian.ReceiveDirectDamage(100);
                    game.RunOneFrame();
                }
                Assert.Equal(0, guardian.HP);
                Assert.True(ScoreUI.GetInstance().Showing);
            });
        }
    }
}
