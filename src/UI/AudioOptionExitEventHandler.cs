/*
 * Callback raised when the audio options screen is exited.
 */
namespace Trashman.UI
{
    public delegate void AudioOptionExitEventHandler();
}
