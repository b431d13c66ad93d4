using Microsoft.Xna.Framework;

namespace Trashman.Level
{
    /// <summary>
    /// A wall that drops into the boss stage and stays where it lands on the level.
    /// </summary>
    public class CarrionStageWall : ModelObject
    {
        public CarrionStageWall(Vector2 size, string name)
            : base(ref size, name)
        {
            _collideWithLevel = true;
        }
    }
}
