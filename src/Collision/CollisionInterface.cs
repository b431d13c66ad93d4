using X10.FRB;
using FlatRedBall.Math.Geometry;
using Trashman.Character;

namespace Trashman.Collision {
    /// <summary>
    /// A rectangle described by its top-left corner plus width and height, not by two corners.
    /// </summary>
    public interface IBoundary {
        float TopBound { get; }
        float LeftBound { get; }
        float BoundWidth { get; }
        float BoundHeight { get; }
    }

    public interface IHitable
    {
        /// <summary>
        /// Notifiy that collision which flagged as input argument is occured
        /// </summary>
        /// <param name="hitObject">collided object</param>
        /// <returns>whether target is hit by projectile or not</returns>
        bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon);
        /// <summary>
        /// Called for contact with level geometry rather than with simulated objects.
        /// </summary>
        bool HitLevel(AxisAlignedRectangle hitPolygon);        
    }
}
