/*
 * Exposes the positioned 3D model attached to an object.
 */
using FlatRedBall.Graphics.Model;

namespace Trashman.Level
{
    public interface IModelAttachable
    {
        PositionedModel Model { get; }
    }
}
