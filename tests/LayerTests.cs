/*
 * Checks, through ProcessManager, how a process is started, paused, resumed and removed, how an
 * AnimatorChain drives an enemy's root sprite, and how TimedEmitParticlePool lends emitters and
 * takes them back. Each test calls ProcessManager.Initialize first, and the time-based tests fix
 * TimeManager.SecondDifference at 0.1, so every Process call counts as a tenth of a second. The
 * Game collection makes xUnit run these tests one at a time, because they share static managers.
 */
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;
using Microsoft.Xna.Framework;
using Trashman.Animation;
using Trashman.Character;
using Trashman.ParticleEffects;
using X10.FRB;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using Xunit;

namespace Trashman.Tests
{
    [Collection("Game")]
    public class LayerTests
    {
        [Fact]
        public void ProcessIsRegisteredNextFramePausedAtFrameEndResumedAndRemoved()
        {
            ProcessManager.Initialize();
            ProcessableCamera camera = new ProcessableCamera(800, 600);
            camera.SideScrollingMode = false;
            camera.Velocity = new Vector3(5, 0, 0);

            // Adding does not start the process: it stays Inactive until the next Process call
            // makes it Running.
            ProcessManager.AddProcess(camera);
            Assert.Equal(ProcessStatus.Inactive, camera.Status);
            ProcessManager.Process();
            Assert.Equal(ProcessStatus.Running, camera.Status);

            // A pause cancelled in the frame it was asked for never happens.
            ProcessManager.Pause(null);
            ProcessManager.DoNotPause();
            ProcessManager.Process();
            Assert.False(ProcessManager.Paused);

            bool told = false;
            // A requested pause also waits for Process, which then calls the handler, pauses every
            // process and clears the camera's velocity. Resume acts at once and restores that
            // velocity.
            ProcessManager.Pause((sender, e) => told = true);
            Assert.False(ProcessManager.Paused);
            ProcessManager.Process();
            Assert.True(told && ProcessManager.Paused);
            Assert.Equal(ProcessStatus.Paused, camera.Status);
            Assert.Equal(Vector3.Zero, camera.Velocity);

            ProcessManager.Resume();
            Assert.Equal(ProcessStatus.Running, camera.Status);
            Assert.Equal(new Vector3(5, 0, 0), camera.Velocity);

            // Removal acts at once, and removing again and processing afterwards must not throw.
            ProcessManager.RemoveProcess(camera);
            Assert.Equal(ProcessStatus.Removed, camera.Status);
            ProcessManager.RemoveProcess(camera);
            ProcessManager.Process();
        }

        [Fact]
        public void AnimatorChainMovesEnemyThenHoldsIt()
        {
            ProcessManager.Initialize();
            TimeManager.SecondDifference = 0.1f;
            Enemy enemy = new Enemy();
            enemy.SpriteRig = new SpriteRig();
            ProcessManager.AddProcess(enemy);
            // Moves to (10, 20, 0) over 0.5 s and then holds for 0.3 s, 0.8 s in all.
            enemy.Animate(new AnimatorChain(new List<Animator> { new MoveTo(10, 20, 0, 0.5f), new Wait(0.3f) }));

            // After five frames the move is not finished yet, so X only has to lie between 1 and
            // 9.9.
            for (int i = 0; i < 5; i++)
                ProcessManager.Process();
            Assert.True(enemy.JustAnimating);
            Assert.InRange(enemy.RootSprite.X, 1f, 9.9f);

            // Fifteen more frames bring the total to 2 s, well past the chain's 0.8 s, so the
            // sprite sits exactly on the target and animating has stopped.
            for (int i = 0; i < 15; i++)
                ProcessManager.Process();
            Assert.Equal(new Vector3(10, 20, 0), enemy.RootSprite.Position);
            Assert.False(enemy.JustAnimating);
        }

        [Fact]
        public void PoolLendsEmitterForItsLifetimeThenTakesItBack()
        {
            ProcessManager.Initialize();
            TimeManager.SecondDifference = 0.1f;
            TimedEmitParticlePool.Clear();
            TimedEmitParticlePool.Instance.LoadParticle("flame", new Emitterflame(), 1);
            Vector3 position = new Vector3(10, 20, 0);

            TimedEmitParticle first = TimedEmitParticlePool.Instance.Summon("flame", ref position, 0.25f);
            TimedEmitParticle second = TimedEmitParticlePool.Instance.Summon("flame", ref position);
            Assert.NotSame(first, second);
            // Four frames make 0.4 s, which is past the first emitter's 0.25 s lifetime.
            for (int i = 0; i < 4; i++)
                ProcessManager.Process();

            // The first has run out and is back in the pool; the second lasts until destroyed.
            Assert.Same(first, TimedEmitParticlePool.Instance.Summon("flame", ref position, 1f));
            second.Destroy();
            Assert.Same(second, TimedEmitParticlePool.Instance.Summon("flame", ref position, 1f));
        }
    }
}
