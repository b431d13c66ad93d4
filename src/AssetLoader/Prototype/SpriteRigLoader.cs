using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;

namespace Trashman.AssetLoader.Prototype
{
    /// <summary>
    /// Base of the generated loaders of sprite rig files (.srgx); each subclass names its file.
    /// Every call gives a rig of its own, which its user may rename and pool.
    /// </summary>
    public class SpriteRigLoader
    {
        private readonly string _fileName;

        protected SpriteRigLoader(string fileName)
        {
            _fileName = fileName;
        }

        public SpriteRig ParseSpriteRig(string contentManagerName)
        {
            return FlatRedBallServices.Load<SpriteRig>(_fileName, contentManagerName).Clone();
        }
    }
}
