using Microsoft.Xna.Framework;
using Trashman.Common;
using Trashman.ParticleEffects;
using Trashman.Weapons;

namespace Trashman.Level
{
    /// <summary>
    /// An explosive box: when it breaks it blows up where it stood.
    /// </summary>
    public class Barrel : BreakableObject
    {
        public Barrel(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        protected override void Break()
        {
            base.Break();

            Vector3 position = Position;
            OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "explosion");
            SoundLibrary.PlaySound(SoundFile.Boom);
            // The blast is twice the barrel's half width across.
            new Explosive(ref position, ScaleX * 2, 20);
        }
    }
}
