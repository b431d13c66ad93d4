using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Cinematic;
using Trashman.Collision;
using Trashman.Event;
using Trashman.UI;
using X10.FRB;
using Xunit;

namespace Trashman.Tests
{
    /// <summary>
    /// Stage 2's boss: Carrion rises from its trigger between its walls, sinks for the cannon
    /// scene at a fifth of its health, and its death lets the player out to the stage clear.
    /// </summary>
    [Collection("Game")]
    public class Stage2Tests
    {
        /// <summary>
        /// Plays frames with the keys held (Ok and Jump pushed for three frames in twenty) until the
        /// condition holds.
        /// </summary>
        static void Play(TrashmanGame game, Func<bool> condition, params TrashmanControl[] held)
        {
            Dictionary<TrashmanControl, PlayTests.HeldInput> keys = new Dictionary<TrashmanControl, PlayTests.HeldInput>();
            foreach (TrashmanControl control in held)
            {
                keys[control] = new PlayTests.HeldInput();
                InputControlBinder.Bindings[control] = new List<GameInput> { keys[control] };
            }
            for (int i = 0; i < 1200 && !condition(); i++)
            {
                foreach (KeyValuePair<TrashmanControl, PlayTests.HeldInput> key in keys)
                    key.Value.Down = (key.Key != TrashmanControl.Ok && key.Key != TrashmanControl.Jump) || i % 20 < 3;
                game.RunOneFrame();
            }
            foreach (PlayTests.HeldInput key in keys.Values)
                key.Down = false;
            Assert.True(condition());
        }

        [Fact]
        public void CarrionFightsFromItsTriggerToItsDeathAndThePlayerWalksOutToTheStageClear()
        {
            PlayTests.PlayStage(2, game =>
            {
                Player player = GameSetting.CurrentPlayer;
                player.Invincible = true;
                Vector3 trigger = PositionTriggerLoader.GetInstance().PositionTriggerDict["carrion"].Position;
                PlayTests.MovePlayerTo(game, trigger.X, trigger.Y);
                Carrion carrion = BulletCollisionProcesser.GetInstance().EnemyList.OfType<Carrion>().Single();
                Play(game, () => !Director.GetInstance().Playing && InputControlBinder.Enabled, TrashmanControl.Ok);

                // At a fifth of its health it sinks once the player is in the air, walls the
                // arena in, and waits for the special move.
                carrion.ReceivedDamage(carrion.HP - carrion.HPMax / 5, 0f, false);
                Play(game, () => FinishingButtonUI.GetInstance().Showing && carrion.WaitStateSubState == 3, TrashmanControl.Jump);
                Play(game, () => !FinishingButtonUI.GetInstance().Showing, TrashmanControl.SpecialMove);
                Play(game, () => carrion.WaitStateSubState == 1 && InputControlBinder.Enabled);
                Assert.True(player.CanReceiveInput);

                carrion.ReceivedDamage(carrion.HP, 0f, false);
                Play(game, () => carrion.Destroyed && InputControlBinder.Enabled && player.RootSprite.X > 3456f, TrashmanControl.Ok);
                Play(game, () => ScoreUI.GetInstance().Showing, TrashmanControl.Right, TrashmanControl.Jump, TrashmanControl.Ok);
                Assert.True(GameSetting.CurrentProfile.Dash);
            });
        }
    }
}
