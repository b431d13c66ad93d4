using FlatRedBall;

namespace Trashman.AssetLoader.Prototype
{
    /// <summary>
    /// Base of the generated loaders of Sprite Editor scene files (.scnx); each subclass names its
    /// file.
    /// </summary>
    public class SpriteEditorSceneLoader
    {
        private readonly string _fileName;

        protected SpriteEditorSceneLoader(string fileName)
        {
            _fileName = fileName;
        }

        public Scene GetScene(string contentManagerName)
        {
            return FlatRedBallServices.Load<Scene>(_fileName, contentManagerName);
        }
    }
}
