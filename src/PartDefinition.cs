using FlatRedBall.Math.Geometry;
using Trashman.Character;
using Trashman.Common;

namespace Trashman
{
    /// <summary>
    /// One hit part of an enemy: a named collision polygon, the damage it deals to the player on
    /// touch, and whether bullets hurt the enemy through it.
    /// </summary>
    public class PartDefinition
    {
        /// <summary>
        /// Push speed, in units per second for KnockBack's 0.2 s, given to a player touched by a
        /// part.
        /// </summary>
        private const float _knockBackForce = 50f;

        private Polygon _part;
        private int _damage;
        private PartType _type;

        /// <summary>
        /// The collision polygon, named after the part; the enemy attaches it to its rig.
        /// </summary>
        public Polygon Part { get { return _part; } }

        /// <summary>
        /// Damage dealt to the player on touch; 0 makes the part harmless.
        /// </summary>
        public int Damage
        {
            get { return _damage; }
            set { _damage = value; }
        }

        /// <summary>
        /// Passed to the bullet that hits the part; most player bullets hurt only weak points.
        /// </summary>
        public PartType Type { get { return _type; } }

        /// <summary>
        /// A rectangle part; width and height are half sizes, as for AxisAlignedRectangle.
        /// </summary>
        public PartDefinition(string name, float width, float height, int damage, PartType type)
            : this(name, Polygon.CreateRectangle(width, height), damage, type)
        {
        }

        /// <summary>
        /// A harmless weak point.
        /// </summary>
        public PartDefinition(string name, float width, float height)
            : this(name, width, height, 0, PartType.WeakPoint)
        {
        }

        public PartDefinition(string name, Polygon part, int damage, PartType type)
        {
            _part = part;
            _part.Name = name;
            _damage = damage;
            _type = type;
        }

        /// <summary>
        /// The player touched this part. The direction is the side the hit comes from, so the
        /// player is pushed the other way, and only when the hit did take HP.
        /// </summary>
        public void OnHit(Direction hitDirection)
        {
            Player player = GameSetting.CurrentPlayer;
            int hp = player.HP;
            player.ReceivedDamage(_damage);
            if (player.HP < hp)
            {
                player.KnockBack(hitDirection == Direction.Right ? -1 : 1, _knockBackForce);
            }
        }
    }
}
