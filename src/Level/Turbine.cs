using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics.Model;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// A turbine housing with a blade that spins at the given speed, in radians a second; both
    /// models are made with the turbine and follow it.
    /// </summary>
    public class Turbine : PolygonObject, IModelAttachable
    {
        protected PositionedModel _model;
        protected PositionedModel _blade;

        public PositionedModel Model
        {
            get { return _model; }
        }

        public PositionedModel Blade
        {
            get { return _blade; }
        }

        public Turbine(int speed, string name)
            : base(12f, 12f, name)
        {
            _model = ModelObject.LoadModel(new PositionedModel(), this, "Content/LVL/GRP/Model/SM_turbine");
            _blade = ModelObject.LoadModel(new PositionedModel(), this, "Content/LVL/GRP/Model/SM_turbine_blade");
            _blade.Name = name + "_blade";
            _blade.RelativeRotationZVelocity = speed;
        }
    }
}
