/*
 * Delegate signatures for tween callbacks, interrupt conditions, and interrupt callbacks.
 */
namespace Trashman.Cinematic
{
    public delegate void TweenCallBack(params object[] args);

    public delegate bool TweenInteruptCondition();

    public delegate void TweenInteruptCallBack(params object[] args);
}
