/*
 * Callback raised when the gameplay options screen is exited.
 */
namespace Trashman.UI {
    public delegate void GameplayOptionExitEventHandler();
}
