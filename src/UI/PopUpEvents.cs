/*
 * Callbacks for confirming a popup and for leaving the profile screen.
 */
namespace Trashman.UI
{
    public delegate void PopUpConfirmEventHandler();

    public delegate void ProfileOutEventHandler();
}
