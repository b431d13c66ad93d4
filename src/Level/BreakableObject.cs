using Microsoft.Xna.Framework;
using FlatRedBall.Audio;

namespace Trashman.Level
{
    /// <summary>
    /// A box that shots wear down; it breaks and leaves the level when its hit points run out.
    /// </summary>
    public class BreakableObject : ModelObject, IBreakable
    {
        protected int _hp;

        public int HP
        {
            get { return _hp; }
        }

        public BreakableObject(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        public virtual void Create(ref Vector3 position, int hp, bool addToScreen)
        {
            _hp = hp;
            Create(ref position, addToScreen);
        }

        public void ReceivedDamage(int damage)
        {
            // Hits that arrive after the break in the same frame do nothing.
            if (_destroyed)
                return;

            _hp -= damage;
            if (_hp <= 0)
            {
                _hp = 0;
                Break();
            }
        }

        /// <summary>
        /// Takes the box out of collision, bullets, processing and drawing.
        /// </summary>
        protected virtual void Break()
        {
            AudioManager.PlaySound("crash");
            DestroyPolygonObject();
        }
    }
}
