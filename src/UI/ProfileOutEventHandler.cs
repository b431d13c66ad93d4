namespace Trashman.UI
{
    /// <summary>
    /// Raised when the profile screen closes.
    /// </summary>
    public delegate void ProfileOutEventHandler();
}
