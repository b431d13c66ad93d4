/*
 * Callback raised when the control options screen is exited.
 */
namespace Trashman.UI
{
    public delegate void ControlOptionExitEventHandler();
}
