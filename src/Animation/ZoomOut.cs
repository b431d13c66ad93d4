using FlatRedBall;
using Microsoft.Xna.Framework;
using Trashman.Character;

namespace Trashman.Animation
{
    /// <summary>
    /// The enemy comes out of the background: it starts 60 units behind the point where it was
    /// placed and moves onto it in one second.
    /// </summary>
    public class ZoomOut : Animator
    {
        private Vector3 _offset;
        private Vector3 _target;
        private float _timeOut = 1f;

        public ZoomOut() : this(new Vector3(0f, 0f, -60f)) { }

        protected ZoomOut(Vector3 offset)
        {
            _offset = offset;
        }

        protected override void OnEnter(Enemy enemy)
        {
            _target = enemy.RootSprite.Position;
            enemy.RootSprite.Position = _target + _offset;
        }

        protected override Status Proceed(Enemy enemy)
        {
            _timeOut -= TimeManager.SecondDifference;
            enemy.RootSprite.Velocity = Vector3.Zero;
            if (_timeOut > 0f)
            {
                enemy.RootSprite.Position = _target + _offset * _timeOut;
                return Status.InProgress;
            }
            enemy.RootSprite.Position = _target;
            return Status.Finished;
        }
    }
}
