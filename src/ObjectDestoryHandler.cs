/*
 * Parameterless callback signature for destruction notices.
 */
namespace Trashman
{
    public delegate void onDestroy();
}
