/*
 * Starts an enemy on a gravity jump and then checks it every frame until it lands or its time runs
 * out. OnEnter sets the root sprite's velocities and vertical acceleration once. Proceed only
 * advances the clock, tests for landing and, when done, stops the sideways motion. The vertical
 * speed is left for the landing to settle.
 */
using System.Collections.Generic;
using FlatRedBall;
using Trashman.Character;
using Trashman.Common;

namespace Trashman.Animation
{
    /// <summary>
    /// The enemy leaps toward a direction (straight up for None), covering the distance in
    /// timeOut seconds and landing back at its own height under gravity; it finishes on landing or
    /// when the time is up.
    /// </summary>
    public class JumpOut : Animator
    {
        private Direction _direction;
        private float _distance;
        private float _timeOut;
        private float _time;

        public JumpOut() : this(Direction.None) { }

        public JumpOut(Direction direction) : this(direction, 20f, 1f) { }

        public JumpOut(Direction direction, float distance, float timeOut)
        {
            _direction = direction;
            _distance = distance;
            _timeOut = timeOut;
        }

        private static T getOr<T>(Dictionary<string, object> description, string name, T defaultValue)
        {
            // The cast unboxes the stored value, so a value of another type under the key, such as
            // an int stored for "distance", throws InvalidCastException instead of using the
            // default.
            return (description.ContainsKey(name)) ? (T)description[name] : defaultValue;
        }

        public JumpOut(Dictionary<string, object> description)
            : this(getOr(description, "direction", Direction.None), getOr(description, "distance", 20f), getOr(description, "timeOut", 1f)) { }

        protected override void OnEnter(Enemy enemy)
        {
            // Only Left and Right move sideways; every other direction gives 0 and a straight-up
            // jump. For example, Right with the defaults (distance 20, timeOut 1) gives an
            // XVelocity of 20 units a second.
            float side = (_direction == Direction.Left) ? -1f : (_direction == Direction.Right) ? 1f : 0f;
            enemy.RootSprite.XVelocity = side * _distance / _timeOut;
            // With acceleration g, a start speed of -g·T/2 brings the sprite back to its starting
            // height at time T, since -g·T/2·T + g·T²/2 = 0, whatever the sign of GlobalGravity.
            enemy.RootSprite.YVelocity = -GameSetting.GlobalGravity * _timeOut / 2f;
            enemy.RootSprite.YAcceleration = GameSetting.GlobalGravity;
            enemy.HoverState = HoverState.Jumping;
        }

        protected override Status Proceed(Enemy enemy)
        {
            // Landing is tested before the clock advances and needs _time above zero. The enemy
            // usually still stands on the ground on the first call, so that call must not count as
            // a landing.
            bool landed = _time > 0f && enemy.IsOnGround;
            _time += TimeManager.SecondDifference;
            if (landed || _time >= _timeOut)
            {
                enemy.RootSprite.XVelocity = 0f;
                return Status.Finished;
            }
            return Status.InProgress;
        }
    }
}
