using Trashman.Character;

namespace Trashman.Animation
{
    /// <summary>
    /// A scripted movement an enemy plays (Enemy.Animate). Each frame the enemy calls Animate:
    /// the first call runs OnEnter, and every call runs Proceed until it reports Finished.
    /// </summary>
    public abstract class Animator
    {
        protected enum Status
        {
            InProgress,
            Finished,
        }

        private bool _entered;
        private bool _finished;

        public bool IsFinished { get { return _finished; } }

        public void Animate(Enemy enemy)
        {
            if (!_entered)
            {
                _entered = true;
                OnEnter(enemy);
            }
            _finished = Proceed(enemy) == Status.Finished;
        }

        protected virtual void OnEnter(Enemy enemy)
        {
        }

        protected abstract Status Proceed(Enemy enemy);
    }
}
