/*
 * Animator step that turns an enemy to one fixed direction and finishes on the same call; the
 * direction is given directly or read from a description dictionary.
 */
using Trashman.Character;
using Trashman.Common;
using System.Collections.Generic;

namespace Trashman.Animation 
{
    public class TurnTo : Animator
    {
        private Direction _direction;

        /// <summary>
        /// Returns the entry cast to T, or defaultValue when the key is absent; a present value of
        /// another type makes the cast throw.
        /// </summary>
        private static T getOr<T>(Dictionary<string, object> description, string name, T defaultValue)
        {
            if (!description.ContainsKey(name))
                return defaultValue;
            return (T) description[name];
        }

        public TurnTo(Direction direction)
        {
            _direction = direction;
        }

        public TurnTo(Dictionary<string, object> description)
        {
            // A missing "direction" key leaves the enemy facing Left.
            _direction = getOr(description, "direction", Direction.Left);
        }

        protected override Status Proceed(Enemy enemy)
        {
            enemy.Face(_direction);
            // Reports Finished at once, so the turn takes a single Proceed call.
            return Status.Finished;
        }
    }
}
