/*
 * Moves an enemy by a fixed step per call for a set number of calls, after it faces the direction
 * and its rig speed is set. OnEnter does the one-time setup. Proceed counts the frames down and
 * restores the rig speed at the end.
 */
using System.Collections.Generic;
using Trashman.Character;
using Trashman.Common;

namespace Trashman.Animation
{
    /// <summary>
    /// The enemy turns to a direction and walks walkSpeed units a frame for the given number of
    /// frames, its rig playing at animationSpeed.
    /// </summary>
    public class Walk : Animator
    {
        private Direction _direction;
        private float _walkSpeed;
        private float _animationSpeed;
        private int _frame;

        public Walk(Direction direction, float walkSpeed, float animationSpeed, int frame)
        {
            _direction = direction;
            _walkSpeed = walkSpeed;
            _animationSpeed = animationSpeed;
            _frame = frame;
        }

        /// <summary>
        /// A stored value of another type than the default, such as a double for "walkSpeed", makes
        /// the unboxing cast throw InvalidCastException.
        /// </summary>
        private static T getOr<T>(Dictionary<string, object> description, string name, T defaultValue)
        {
            return (description.ContainsKey(name)) ? (T)description[name] : defaultValue;
        }

        public Walk(Dictionary<string, object> description)
            : this(getOr(description, "direction", Direction.Left), getOr(description, "walkSpeed", 0.2f),
                   getOr(description, "animationSpeed", 1f), getOr(description, "frame", 20)) { }

        protected override void OnEnter(Enemy enemy)
        {
            enemy.Face(_direction);
            enemy.SpriteRig.AnimationSpeed = _animationSpeed;
        }

        protected override Status Proceed(Enemy enemy)
        {
            // The post-decrement moves on exactly frame calls and finishes on the next one. For
            // example, 20 gives 20 steps, then Finished on call 21. Later calls keep returning
            // Finished as _frame goes further below zero.
            if (_frame-- > 0)
            {
                // Any direction other than Left walks to the right.
                enemy.RootSprite.X += (_direction == Direction.Left) ? -_walkSpeed : _walkSpeed;
                return Status.InProgress;
            }
            // The rig speed goes back to 1 only here, on the finishing call.
            enemy.SpriteRig.AnimationSpeed = 1f;
            return Status.Finished;
        }
    }
}
