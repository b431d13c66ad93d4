/*
 * Item kinds, material kinds, material sizes with numeric weights and a per-material recycle cost.
 */
namespace Trashman.Items
{
    /// <summary>
    /// Included item type
    /// </summary>
    public enum ItemType
    {
        Energy,
        Mechanical,
        Shard,
        RepairKit,
        Ammo,
        EMPGrenade,
        HEGrenade,
        SpecialW,

    }

    /// <summary>
    /// Repeats the first three ItemType members with the same values, 0 to 2.
    /// </summary>
    public enum MaterialType
    {
        Energy,
        Mechanical,
        Shard,
    }
    
    public enum MaterialSize
    {
        /// <summary>
        /// Sizes carry their weights directly: 1, 5 and 10.
        /// </summary>
        Small = 1,
        Medium = 5,
        Large = 10,
    }

    public struct RecycleCost
    {
        public int EnergyCost;
        public int MechanicalCost;
        public int ShardCost;
    }
}
