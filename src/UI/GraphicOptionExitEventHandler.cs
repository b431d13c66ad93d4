/*
 * Callback raised when the graphic options screen is exited.
 */
namespace Trashman.UI
{
    public delegate void GraphicOptionExitEventHandler();
}
