/*
 * Internal callback raised when a sprite-rig object touches the implementer.
 */
using Trashman.Common;

namespace Trashman.Level
{
    internal interface IObjectTouchNotifiable
    {
        void ObjectTouch(SpriteRigObject touchObject);
    }
}
