using Microsoft.Xna.Framework;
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

            // The blast reaches twice the barrel's half width and hurts the player it reaches.
            Vector3 position = Position;
            new Explosive(ref position, ScaleX * 2, 20);
            SoundLibrary.PlaySound(SoundFile.Boom);
        }
    }
}
