using Microsoft.Xna.Framework;

namespace Trashman.Animation
{
    /// <summary>
    /// A flying pod rises out of the background onto the point where it was placed.
    /// </summary>
    public class FlyingPodFlyOut : ZoomOut
    {
        public FlyingPodFlyOut() : base(new Vector3(0f, -30f, -30f)) { }
    }
}
