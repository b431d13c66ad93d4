using Microsoft.Xna.Framework;
using FlatRedBall.Graphics.Model;

namespace Trashman.Level
{
    /// <summary>
    /// A platform on a spring: it gives way under the player, sinking up to half its height, and
    /// springs back to its place when the player steps off. Riders move with it.
    /// </summary>
    public class SpringPlatform : MoveableObject, IModelAttachable
    {
        const float SinkSpeed = 16f;
        const float ReturnSpeed = 32f;

        protected PositionedModel _model;
        protected float _originY;

        public PositionedModel Model
        {
            get { return _model; }
        }

        public SpringPlatform(ref Vector2 size, string name)
            : base(ref size, name)
        {
            _model = new PositionedModel();
        }

        public PositionedModel AttachModel(string modelFile)
        {
            return ModelObject.LoadModel(_model, this, modelFile);
        }

        public override void Create(ref Vector3 position, bool addToScreen)
        {
            _originY = position.Y;
            base.Create(ref position, addToScreen);
        }

        public override void Update()
        {
            base.Update();

            Vector3 top = Position;
            top.Y += ScaleY + 2f;
            float velocity = 0f;
            if (ModelObject.PlayerTouches(top, ScaleX, 2f))
            {
                if (Y > _originY - ScaleY)
                    velocity = -SinkSpeed;
            }
            else if (Y < _originY)
            {
                velocity = ReturnSpeed;
            }

            // Clamped so the platform never sinks past half its height or rises above its place.
            if (Y + velocity * FlatRedBall.TimeManager.SecondDifference > _originY)
            {
                Y = _originY;
                velocity = 0f;
            }
            _velocity.Y = velocity;
            YVelocity = velocity;
        }
    }
}
