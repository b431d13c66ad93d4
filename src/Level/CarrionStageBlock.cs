using Microsoft.Xna.Framework;

namespace Trashman.Level
{
    /// <summary>
    /// A floor block of a boss stage; the boss breaks it through DestroyPolygonObject, which takes
    /// its collision and model away.
    /// </summary>
    public class CarrionStageBlock : ModelObject
    {
        public CarrionStageBlock(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        public CarrionStageBlock(Vector2 size, string name)
            : base(ref size, name)
        {
        }
    }
}
