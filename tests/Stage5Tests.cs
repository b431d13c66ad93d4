using System.Collections.Generic;
using System.Linq;
using Trashman.Character;
using Trashman.Collision;
using Trashman.UI;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// Stage 5: the core's fight, started by its trigger where the lift lands and played to the
    /// stage's score board.
    /// </summary>
    [Collection("Game")]
    public class Stage5Tests
    {
        [Fact]
        public void TheCoreFightStartsWhereTheLiftLandsAndEndsInTheScoreBoard()
        {
            PlayTests.PlayStage(5, game =>
            {
                PlayTests.HeldInput ok = new PlayTests.HeldInput();
                InputControlBinder.Bindings[TrashmanControl.Ok] = new List<GameInput> { ok };
                PlayTests.MovePlayerTo(game, 1072, 152);
                TheCore core = BulletCollisionProcesser.GetInstance().EnemyList.OfType<TheCore>().Single();
                Assert.False(InputControlBinder.Enabled);

                // The player's hits land on the turrets while they stand, then on the core itself
                // once it has sent out its weapons; Ok turns the dialogs on the way. The core rises
                // as it changes form, and stops at its fighting height.
                float top = 0f;
                for (int i = 0; i < 6000 && !ScoreUI.GetInstance().Showing; i++)
                {
                    ok.Down = i % 30 == 29;
                    foreach (Enemy enemy in BulletCollisionProcesser.GetInstance().EnemyList.ToList())
                        if (InputControlBinder.Enabled && (enemy is CoreTurret || core.State == TheCoreState.Dispatched))
                            enemy.ReceivedDamage(100, 0f);
                    game.RunOneFrame();
                    top = System.Math.Max(top, core.SpriteRig.Root.Y);
                }
                Assert.True(core.Destroyed);
                Assert.Equal(208f, top);
                Assert.True(ScoreUI.GetInstance().Showing);
            });
        }
    }
}
