/*
 * Plays stage 1 through PlayTests.PlayStage and checks two boss entrances. Each test moves the
 * player onto a named position trigger from the stage data, runs frames, and finds the bosses
 * among the collision processor's enemies by class name. ProcessManager.Paused serves as the sign
 * that a boss's talk has begun.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Event;
using Trashman.UI;
using Trashman.Weapons;
using X10.FRB;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// Stage 1's boss fights, started by touching their triggers where the stage data puts them.
    /// </summary>
    [Collection("Game")]
    public class Stage1Tests
    {
        static void Touch(TrashmanGame game, string trigger)
        {
            // Stands the player 4 units below the trigger's position.
            Vector3 at = PositionTriggerLoader.GetInstance().PositionTriggerDict[trigger].Position;
            PlayTests.MovePlayerTo(game, at.X, at.Y - 4);
        }

        static List<Enemy> Enemies(string type)
        {
            // Matches on the runtime class name, so a renamed enemy class no longer matches these
            // strings.
            return BulletCollisionProcesser.GetInstance().EnemyList.Where(e => e.GetType().Name == type).ToList();
        }

        [Fact]
        public void TheWalkerStridesInBeforeItSpeaks()
        {
            PlayTests.PlayStage(1, game =>
            {
                Touch(game, "walker");
                PlayTests.Frames(game, 60);
                Enemy walker = Enemies("ZytronWalkerBoss").Single();
                Assert.False(ProcessManager.Paused);
                // Sixty frames after the trigger, the walker has already passed 1760 without
                // pausing the game. Once the pause comes it stands at 1720, compared to zero
                // decimals.
                Assert.True(walker.RootSprite.X < 1760f);
                PlayTests.Until(game, () => ProcessManager.Paused);
                Assert.Equal(1720f, walker.RootSprite.X, 0);
            });
        }

        /// <summary>
        /// In the arena's camera lock the top turrets are in view; the two on Goliath's sockets are
        /// shot too, and then Goliath lands.
        /// </summary>
        [Fact]
        public void GoliathComesDownOnceEveryTurretIsShot()
        {
            PlayTests.PlayStage(1, game =>
            {
                Touch(game, "lockgoliath");
                PlayTests.Frames(game, 70);
                Touch(game, "goliath");
                PlayTests.Until(game, () => ProcessManager.Paused);
                PlayTests.HeldInput ok = new PlayTests.HeldInput();
                InputControlBinder.Bindings[TrashmanControl.Ok] = new List<GameInput> { ok };
                // While the game is paused, Ok is pressed for one frame in every 30, for up to 300
                // frames, to page through until the pause ends.
                for (int i = 0; i < 300 && ProcessManager.Paused; i++)
                {
                    ok.Down = i % 30 == 29;
                    game.RunOneFrame();
                }
                PlayTests.Frames(game, 2);

                Enemy goliath = Enemies("Goliath").Single();
                List<Enemy> turrets = Enemies("GoliathTurret");
                Assert.Equal(10, turrets.Count);
                Vector3 up = Vector3.Up;
                foreach (Enemy turret in turrets)
                {
                    for (int i = 0; i < 10 && !turret.Destroyed; i++)
                    {
                        Vector3 at = turret.RootSprite.Position;
                        // Each shot starts on the turret itself, with angle PiOver2 and Up as its
                        // vector, and up to ten shots are fired ten frames apart.
                        new EnergyBullet(ZytronBlaster.GetInstance()).Fire(ref at, MathHelper.PiOver2, ref up);
                        PlayTests.Frames(game, 10);
                    }
                    Assert.True(turret.Destroyed);
                }
                // Goliath has landed once its Z reaches 0.
                PlayTests.Until(game, () => goliath.RootSprite.Z == 0f);
                Assert.Equal(new Vector3(2616f, 36f, 0f), goliath.RootSprite.Position);
            });
        }
    }
}
