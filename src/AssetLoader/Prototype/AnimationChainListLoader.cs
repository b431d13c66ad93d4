using FlatRedBall;
using FlatRedBall.Graphics.Animation;

namespace Trashman.AssetLoader.Prototype
{
    /// <summary>
    /// Base of the generated loaders of animation chain files (.achx); each subclass names its file.
    /// </summary>
    public class AnimationChainListLoader
    {
        private readonly string _fileName;

        protected AnimationChainListLoader(string fileName)
        {
            _fileName = fileName;
        }

        public AnimationChainList GetAnimationChainList(string contentManagerName)
        {
            return FlatRedBallServices.Load<AnimationChainList>(_fileName, contentManagerName);
        }
    }
}
