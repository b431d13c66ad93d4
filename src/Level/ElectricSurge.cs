using Microsoft.Xna.Framework;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// An electrified strip that hurts the player on contact, whether or not it is solid.
    /// </summary>
    public class ElectricSurge : PolygonObject, IDamageable
    {
        protected int _damage;

        public int Damage
        {
            get { return _damage; }
        }

        public ElectricSurge(ref Vector2 size, int damage, string name)
            : base(ref size, name)
        {
            _damage = damage;
        }

        public override void Update()
        {
            base.Update();

            // One unit of margin, so a player pushed out of a solid strip still touches it.
            if (ModelObject.PlayerTouches(Position, ScaleX + 1f, ScaleY + 1f))
                GameSetting.CurrentPlayer.ReceivedDamage(_damage);
        }
    }
}
