/*
 * Holds the spawn settings of one placed enemy: its type, position, facing, sight and patrol
 * range, with flags for its living state and an optional move target with a duration.
 */
using Microsoft.Xna.Framework;

using Trashman.Common;

namespace Trashman.Character
{
    public class EnemySpawnDescription
    {
        public Vector3 Position;
        public string Type;
        public Direction RotationDirection;
        public bool IsAlive;
        public bool HaveMoveTo;
        public bool JustDead;
        public bool SpawnOnce;
        public float Sight;
        public float PatrolRange;
        public float MoveToX;
        public float MoveToY;
        public float MoveTime;

        /// <summary>
        /// Only the given values are set, with IsAlive and HaveMoveTo set to false; JustDead,
        /// SpawnOnce and the MoveTo fields keep their defaults, false and zero.
        /// </summary>
        public EnemySpawnDescription(string type, Vector3 position, float sight, float patrolRange, Direction rotationDirection)
        {
            Type = type;
            Position = position;
            IsAlive = false;
            RotationDirection = rotationDirection;
            Sight = sight;
            PatrolRange = patrolRange;
            HaveMoveTo = false;
        }
    }
}
