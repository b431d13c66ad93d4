using Microsoft.Xna.Framework;
using Trashman.Level;

namespace Trashman.Items
{
    /// <summary>
    /// A breakable box that throws out a fan of small materials when it breaks.
    /// </summary>
    public class RewardBox : BreakableObject
    {
        private const int _materialCount = 6;

        public RewardBox(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        protected override void Break()
        {
            base.Break();
            DropReward();
        }

        protected virtual void DropReward()
        {
            Vector3 position = Position;
            for (int i = 0; i < _materialCount; ++i)
            {
                // Horizontal speeds from -25 to 25, the middle ones thrown highest.
                Vector3 velocity = new Vector3(-25f + 10f * i, 100f - 8f * System.Math.Abs(2 * i - _materialCount + 1), 0f);
                Material.GetPooledItem().Drop(Material.RandomType(), MaterialSize.Small, ref position, ref velocity, 10f, false);
            }
        }
    }

    /// <summary>
    /// A breakable box holding one large material.
    /// </summary>
    public class RewardBoxExtra : RewardBox
    {
        public RewardBoxExtra(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        protected override void DropReward()
        {
            Vector3 position = Position;
            new LargeMaterial(Material.RandomType()).Drop(ref position);
        }
    }
}
