using Microsoft.Xna.Framework;

namespace Trashman.Level
{
    /// <summary>
    /// A wall that shots do not harm (it is not IBreakable); a grenade blast brings it down
    /// through DestroyPolygonObject.
    /// </summary>
    public class GrenadeDestroyableObject : ModelObject
    {
        public GrenadeDestroyableObject(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }
    }
}
