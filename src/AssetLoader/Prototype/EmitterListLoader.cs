using FlatRedBall;
using FlatRedBall.Graphics.Particle;

namespace Trashman.AssetLoader.Prototype
{
    /// <summary>
    /// Base of the generated loaders of emitter list files (.emix); each subclass names its file.
    /// Every call gives a list of its own, which its user may move and rename.
    /// </summary>
    public class EmitterListLoader
    {
        private readonly string _fileName;

        protected EmitterListLoader(string fileName)
        {
            _fileName = fileName;
        }

        public EmitterList GetEmitterList(string contentManagerName)
        {
            return FlatRedBallServices.Load<EmitterList>(_fileName, contentManagerName).Clone();
        }
    }
}
