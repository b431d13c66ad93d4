/*
 * A floating platform carrying two 3D models, one on each side. The constructor creates empty
 * placeholder models named after the platform. Each Attach overload either loads a model file into
 * the placeholder or replaces it with a supplied model. Both paths place the model 16 units left
 * or right of the platform's centre, level with it. OnRemove removes the platform through the base
 * class and then removes both models from ModelManager.
 */
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics.Model;

namespace Trashman.Level
{
    public class LargeFloatingPlatform : FloatingPlatform
    {
        public PositionedModel LeftModel
        {
            get { return _leftModel; }
        }

        public PositionedModel RightModel
        {
            get { return _rightModel; }
        }

        /// <summary>
        /// Placeholders exist from construction, so the string overloads always have an object to
        /// fill.
        /// </summary>
        public LargeFloatingPlatform(ref Vector2 size, string name)
            : base(ref size, name)
        {
            _leftModel = new PositionedModel();
            _rightModel = new PositionedModel();
            _leftModel.Name = name + "_L";
            _rightModel.Name = name + "_R";
        }

        /// <summary>
        /// Loaded into the "PlayScreen" content manager. ModelFileName is set from mName plus "L",
        /// not from modelFile.
        /// </summary>
        public PositionedModel AttachLeftModel(string modelFile)
        {
            _leftModel.XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>(modelFile, "PlayScreen");
            _leftModel.ModelFileName = mName + "L";
            PlaceModel(_leftModel, -16f);
            return _leftModel;
        }

        public PositionedModel AttachRightModel(string modelFile)
        {
            _rightModel.XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>(modelFile, "PlayScreen");
            _rightModel.ModelFileName = mName + "R";
            PlaceModel(_rightModel, 16f);
            return _rightModel;
        }

        /// <summary>
        /// Replaces the placeholder, discarding its "_L" name. Nothing is removed from ModelManager
        /// here.
        /// </summary>
        public void AttachLeftModel(PositionedModel model)
        {
            _leftModel = model;
            PlaceModel(_leftModel, -16f);
        }

        public void AttachRightModel(PositionedModel model)
        {
            _rightModel = model;
            PlaceModel(_rightModel, 16f);
        }

        /// <summary>
        /// After attaching, the relative position is set explicitly, so the model sits offsetX
        /// along X with zero Y and Z offset.
        /// </summary>
        private void PlaceModel(PositionedModel model, float offsetX)
        {
            model.AttachTo(this, false);
            model.RelativePosition.X = offsetX;
            model.RelativePosition.Y = 0f;
            model.RelativePosition.Z = 0f;
        }

        public override void OnRemove()
        {
            base.OnRemove();

            // Null checks cover a null passed to a model overload.
            if (_leftModel != null)
                ModelManager.RemoveModel(_leftModel);
            if (_rightModel != null)
                ModelManager.RemoveModel(_rightModel);
        }
    }
}
