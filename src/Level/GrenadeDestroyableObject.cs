using Microsoft.Xna.Framework;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Level
{
    /// <summary>
    /// A wall that shots do not harm (it is not IBreakable); only a grenade blast removes it, by
    /// calling DestroyPolygonObject.
    /// </summary>
    public class GrenadeDestroyableObject : ModelObject
    {
        public GrenadeDestroyableObject(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        public override void DestroyPolygonObject()
        {
            if (_destroyed)
                return;

            base.DestroyPolygonObject();
            Vector3 position = Position;
            OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "explosion");
            SoundLibrary.PlaySound(SoundFile.Boom);
        }
    }
}
