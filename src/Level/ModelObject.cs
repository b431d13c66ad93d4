using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math.Geometry;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// Collision box carrying one model that follows it. It is also a drawable batch, so a
    /// floating platform's load can be drawn either way.
    /// </summary>
    public class ModelObject : PolygonObject, IModelAttachable, IDrawableBatch
    {
        protected PositionedModel _model;

        public PositionedModel Model
        {
            get { return _model; }
        }

        public ModelObject(ref Vector2 size, string name)
            : base(ref size, name)
        {
            _model = new PositionedModel();
        }

        public PositionedModel AttachModel(string modelFile)
        {
            return LoadModel(_model, this, modelFile);
        }

        /// <summary>
        /// The model goes with the box: it leaves the engine and the screen lists when the box is
        /// destroyed.
        /// </summary>
        public override void DestroyPolygonObject()
        {
            base.DestroyPolygonObject();
            ModelManager.RemoveModel(_model);
            SpriteManager.RemoveDrawableBatch(this);
        }

        /// <summary>
        /// Loads the model into the PlayScreen content and attaches it to its owner at no offset,
        /// so it is placed and moved by the owner.
        /// </summary>
        internal static PositionedModel LoadModel(PositionedModel model, PositionedObject owner, string modelFile)
        {
            model.XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>(modelFile, "PlayScreen");
            model.ModelFileName = owner.Name;
            model.Name = owner.Name;
            model.AttachTo(owner, false);
            return model;
        }

        static AxisAlignedRectangle _probe = new AxisAlignedRectangle();

        /// <summary>
        /// Whether the player's collision box overlaps the box of the given half sizes around
        /// center. Level objects test the player this way, as PositionTrigger does.
        /// </summary>
        internal static bool PlayerTouches(Vector3 center, float scaleX, float scaleY)
        {
            _probe.Position = center;
            _probe.ScaleX = scaleX;
            _probe.ScaleY = scaleY;
            return _probe.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle);
        }
    }
}
