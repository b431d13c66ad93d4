using Trashman.Profile;

namespace Trashman.Items
{
    /// <summary>
    /// The items the player carries in the running stage, by ItemType. They are read from the
    /// current profile when the inventory is made, and written back to it at each checkpoint, so
    /// a stage started again begins with what the last checkpoint held.
    /// </summary>
    public class Inventory
    {
        /// <summary>
        /// The most of one item that can be carried; the resource panel shows five digits.
        /// </summary>
        private const int _maxAmount = 99999;

        private static Inventory _instance;
        private int[] _amount;

        public static Inventory GetInstance()
        {
            if (_instance == null)
                _instance = new Inventory(GameSetting.CurrentProfile);
            return _instance;
        }

        /// <summary>
        /// Drops the inventory; the next GetInstance reads the profile again.
        /// </summary>
        public static void DeleteInstance()
        {
            _instance = null;
        }

        private Inventory(UserProfile profile)
        {
            _amount = new int[(int)ItemType.SpecialW + 1];
            _amount[(int)ItemType.Energy] = profile.Energy;
            _amount[(int)ItemType.Mechanical] = profile.Mechanical;
            _amount[(int)ItemType.Shard] = profile.Shard;
            _amount[(int)ItemType.RepairKit] = profile.RepairKit;
            _amount[(int)ItemType.EMPGrenade] = profile.EMP;
            _amount[(int)ItemType.HEGrenade] = profile.HE;
        }

        /// <summary>
        /// Adds the amount, or takes it away when negative; the count stays within 0 and the
        /// maximum.
        /// </summary>
        public void AddItem(ItemType type, int amount)
        {
            int value = _amount[(int)type] + amount;
            if (value < 0)
                value = 0;
            else if (value > _maxAmount)
                value = _maxAmount;
            _amount[(int)type] = value;
        }

        public int GetItemAmount(ItemType type)
        {
            return _amount[(int)type];
        }

        /// <summary>
        /// Writes the items into the current profile, which the caller then saves.
        /// </summary>
        public void SaveCheckPoint()
        {
            UserProfile profile = GameSetting.CurrentProfile;
            profile.Energy = _amount[(int)ItemType.Energy];
            profile.Mechanical = _amount[(int)ItemType.Mechanical];
            profile.Shard = _amount[(int)ItemType.Shard];
            profile.RepairKit = _amount[(int)ItemType.RepairKit];
            profile.EMP = _amount[(int)ItemType.EMPGrenade];
            profile.HE = _amount[(int)ItemType.HEGrenade];
        }
    }
}
