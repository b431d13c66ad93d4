/*
 * Runs the recycle shop from the current profile and the inventory. RefreshMenuItemList works out
 * the items for sale from the levels stored in the profile. CostOf and NameOf work out price and
 * label from an item's position in ItemMenuType. Purchase spends Energy, Mechanical and Shard from
 * the inventory, writes the new level back to the profile and rebuilds the list. Update only opens
 * the menu; after Open pauses the process manager, PausedUpdate handles the cursor, page, buy and
 * close input until Close resumes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using X10.FRB;
using Trashman.Cinematic;
using Trashman.Items;
using Trashman.Profile;
using Trashman.Weapons;

namespace Trashman.UI
{
    /// <summary>
    /// Singleton recycle menu, opened with the recycle control while the player is in control.
    /// Its item page sells repair kits, grenade ammo and the next level of each weapon, armor
    /// plating and grenade type for the materials the player has recycled; its data page lists
    /// the data cubes found. Level 3 weapons are DLC items and stay locked unless the DLC is
    /// unlocked. The game is paused while the menu is open.
    /// </summary>
    public class GameMenuUI : IProcessable
    {
        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static GameMenuUI _instance;

        /// <summary>
        /// The level 1 item of each weapon; its level 2 and 3 items follow it.
        /// </summary>
        private static readonly ItemMenuType[] WeaponItem =
        {
            ItemMenuType.ZytronBlasterLv1, ItemMenuType.LaserSMGLv1, ItemMenuType.WaveEmitterLv1,
            ItemMenuType.PhotonLuancherLv1, ItemMenuType.ArchCannonLv1
        };

        /// <summary>
        /// Names in the same order as WeaponItem. ShowPage also indexes this array by the equipped
        /// WeaponType, so that enum's first five values must follow this order.
        /// </summary>
        private static readonly string[] WeaponName = { "ZYTRON BLASTER", "LASER SMG", "WAVE EMITTER", "PHOTON LAUNCHER", "ARCH CANNON" };

        /// <summary>
        /// Profile data entries for armor plating levels 1 to 3; the armor level is how many of
        /// these are held in an unbroken run from the first.
        /// </summary>
        private static readonly AcquiredDataType[] ArmorData = { AcquiredDataType.Max_Hp_1, AcquiredDataType.Max_Hp_2, AcquiredDataType.Max_Hp_3 };

        /// <summary>
        /// _menuItems is rebuilt on every refresh; _dataCubes only grows, holds one entry per cube
        /// type, and is never cleared.
        /// </summary>
        private readonly List<ItemMenuType> _menuItems = new List<ItemMenuType>();
        private readonly List<DataCubeInfo> _dataCubes = new List<DataCubeInfo>();

        /// <summary>
        /// Set from the profile in OnRegister and by SetWeapon; only the item page header shows it.
        /// </summary>
        private WeaponType _weapon;

        private Sprite _panel;
        private Sprite _picture;
        private Text _list;
        private Text _description;

        private bool _showing;
        private bool _dataPage;
        /// <summary>
        /// Index into whichever list the current page shows.
        /// </summary>
        private int _selected;
        private float _inputDelay;

        /// <summary>
        /// The items now for sale, in menu order.
        /// </summary>
        public List<ItemMenuType> MenuItems { get { return _menuItems; } }

        public static GameMenuUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GameMenuUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        #region items

        /// <summary>
        /// Relies on every weapon item lying between ZytronBlasterLv1 and ArchCannonLv3 in
        /// ItemMenuType, with three consecutive values per weapon in WeaponItem order.
        /// </summary>
        private static bool IsWeapon(ItemMenuType item)
        {
            return item >= ItemMenuType.ZytronBlasterLv1 && item <= ItemMenuType.ArchCannonLv3;
        }

        /// <summary>
        /// The level an item gives, 1 to 3.
        /// </summary>
        private static int LevelOf(ItemMenuType item)
        {
            // Weapons count from ZytronBlasterLv1 in groups of three: LaserSMGLv2 is 4 past it,
            // and 4 % 3 + 1 = 2. Grenade items are measured from the first item of their type,
            // with EMP tested first. Any other item is measured from ArmorLv1.
            if (IsWeapon(item))
                return (item - ItemMenuType.ZytronBlasterLv1) % 3 + 1;
            if (item >= ItemMenuType.EMPGrenadeLv1)
                return item - ItemMenuType.EMPGrenadeLv1 + 1;
            if (item >= ItemMenuType.HEGrenadeLv1)
                return item - ItemMenuType.HEGrenadeLv1 + 1;
            return item - ItemMenuType.ArmorLv1 + 1;
        }

        private static bool IsDLC(ItemMenuType item)
        {
            // Besides level 3 weapons, every item from AirJump up to, but not including, Rank
            // counts as DLC.
            return (IsWeapon(item) && LevelOf(item) == 3) || (item >= ItemMenuType.AirJump && item < ItemMenuType.Rank);
        }

        private static bool IsLocked(ItemMenuType item)
        {
            return IsDLC(item) && !GameSetting.DLCUnlock;
        }

        private static RecycleCost CostOf(ItemMenuType item)
        {
            RecycleCost cost = new RecycleCost();
            if (item == ItemMenuType.RepairKit)
            {
                cost.EnergyCost = 10;
                cost.MechanicalCost = 10;
            }
            else if (item == ItemMenuType.AmmoPack)
            {
                cost.EnergyCost = 5;
                cost.MechanicalCost = 5;
                cost.ShardCost = 5;
            }
            else
            {
                // Weapons cost 30 a level from level 2, armor and grenades 20 a level.
                int step = IsWeapon(item) ? 30 * (LevelOf(item) - 1) : 20 * LevelOf(item);
                cost.EnergyCost = step;
                cost.MechanicalCost = step;
                // Shards cost half, rounded down by integer division. ZytronBlasterLv2 costs
                // 30/30/15, a level 3 weapon costs 60/60/30, and ArmorLv1 or HEGrenadeLv1 costs
                // 20/20/10. A level 1 weapon would cost nothing, but RefreshMenuItemList never
                // offers one.
                cost.ShardCost = step / 2;
            }
            return cost;
        }

        private static string NameOf(ItemMenuType item)
        {
            // Steps back to the weapon's level 1 item to find its index in WeaponItem and so its
            // name. WaveEmitterLv3 steps back 2 to WaveEmitterLv1, which is index 2, giving WAVE
            // EMITTER LV3.
            if (IsWeapon(item))
                return WeaponName[Array.IndexOf(WeaponItem, item - (LevelOf(item) - 1))] + " LV" + LevelOf(item);
            switch (item)
            {
                case ItemMenuType.RepairKit: return "REPAIR KIT";
                case ItemMenuType.AmmoPack: return "GRENADE AMMO";
            }
            // Other items drop the last three characters of their upper-cased enum name, so
            // HEGrenadeLv2 becomes HEGRENADE LV2. These enum names must therefore end in a
            // three-character level suffix.
            string name = item.ToString().ToUpper();
            return name.Substring(0, name.Length - 3) + " LV" + LevelOf(item);
        }

        private static ItemMenuInfo InfoOf(ItemMenuType item)
        {
            ItemMenuInfo info = new ItemMenuInfo();
            info.Name = NameOf(item);
            // The picture is loaded on every call from item_ plus the lowercase enum name, into
            // the Global content manager, so every item offered needs such a texture.
            info.Picture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/item_" + item.ToString().ToLower(), "Global");
            switch (item)
            {
                case ItemMenuType.RepairKit:
                    info.Description = "Restores health when used.";
                    break;
                case ItemMenuType.AmmoPack:
                    info.Description = "One more of each grenade you carry.";
                    break;
                default:
                    // Any other item below HEGrenadeLv1 that is not a weapon is armor plating; the
                    // rest raise a weapon or a grenade to the level LevelOf gives.
                    info.Description = item < ItemMenuType.HEGrenadeLv1 && !IsWeapon(item) ? "Armor plating: 10 more maximum health." :
                        "Raises the " + (IsWeapon(item) ? "weapon" : "grenade") + " to level " + LevelOf(item) + ".";
                    break;
            }
            return info;
        }

        /// <summary>
        /// Takes the level 1 item of a group and returns the level the profile holds in it; 0 means
        /// not held.
        /// </summary>
        private static int Level(ItemMenuType firstItem)
        {
            UserProfile profile = GameSetting.CurrentProfile;
            if (IsWeapon(firstItem))
            {
                int weapon = Array.IndexOf(WeaponItem, firstItem);
                // Weapons are keyed by their index in WeaponItem; a missing key means the weapon
                // was never acquired.
                return profile.AcquiredWeapon.ContainsKey(weapon) ? profile.AcquiredWeapon[weapon] : 0;
            }
            if (firstItem == ItemMenuType.HEGrenadeLv1)
                return profile.HELevel;
            if (firstItem == ItemMenuType.EMPGrenadeLv1)
                return profile.EMPLevel;
            int armor = 0;
            // Counts only an unbroken run from Max_Hp_1, so holding Max_Hp_2 without Max_Hp_1
            // still gives 0.
            while (armor < ArmorData.Length && profile.AcquiredData.Contains((int)ArmorData[armor]))
                armor++;
            return armor;
        }

        /// <summary>
        /// Rebuilds the item page from the profile: the next level of every weapon held, of the
        /// armor plating, and of each grenade type held.
        /// </summary>
        public void RefreshMenuItemList()
        {
            _menuItems.Clear();
            _menuItems.Add(ItemMenuType.RepairKit);
            _menuItems.Add(ItemMenuType.AmmoPack);
            foreach (ItemMenuType first in WeaponItem)
            {
                int level = Level(first);
                // first + level is the next item to buy, so a weapon held at level 1 offers its
                // Lv2 item. Weapons not held (level 0) and weapons already at level 3 are left
                // out.
                if (level > 0 && level < 3)
                    _menuItems.Add(first + level);
            }
            // Unlike weapons and grenades, armor is offered even at level 0, as ArmorLv1.
            if (Level(ItemMenuType.ArmorLv1) < 3)
                _menuItems.Add(ItemMenuType.ArmorLv1 + Level(ItemMenuType.ArmorLv1));
            foreach (ItemMenuType first in new[] { ItemMenuType.HEGrenadeLv1, ItemMenuType.EMPGrenadeLv1 })
            {
                int level = Level(first);
                if (level > 0 && level < 3)
                    _menuItems.Add(first + level);
            }

            // AcquiredData also holds the armor entries. Only values defined in DataCubeType
            // become data cubes, and AcquireDataCube skips duplicates, so repeated refreshes add
            // nothing twice.
            foreach (int data in GameSetting.CurrentProfile.AcquiredData)
            {
                if (Enum.IsDefined(typeof(DataCubeType), data))
                    AcquireDataCube((DataCubeType)data);
            }

            // The item list always holds at least the repair kit and the ammo pack, so this clamp
            // never gives a negative index.
            if (_selected >= _menuItems.Count)
                _selected = _menuItems.Count - 1;
            if (_showing)
                ShowPage();
        }

        /// <summary>
        /// Buys an item if it is for sale, unlocked and affordable: the materials are spent and
        /// the item given. Returns whether it was bought.
        /// </summary>
        public bool Purchase(ItemMenuType item)
        {
            RecycleCost cost = CostOf(item);
            Inventory inventory = Inventory.GetInstance();
            // Checking membership in _menuItems means only the level currently on offer can be
            // bought, never a skipped level or one already owned.
            if (!_menuItems.Contains(item) || IsLocked(item) ||
                inventory.GetItemAmount(ItemType.Energy) < cost.EnergyCost ||
                inventory.GetItemAmount(ItemType.Mechanical) < cost.MechanicalCost ||
                inventory.GetItemAmount(ItemType.Shard) < cost.ShardCost)
            {
                return false;
            }
            // Materials are spent by adding negative amounts.
            inventory.AddItem(ItemType.Energy, -cost.EnergyCost);
            inventory.AddItem(ItemType.Mechanical, -cost.MechanicalCost);
            inventory.AddItem(ItemType.Shard, -cost.ShardCost);

            UserProfile profile = GameSetting.CurrentProfile;
            if (item == ItemMenuType.RepairKit)
            {
                inventory.AddItem(ItemType.RepairKit, 1);
            }
            else if (item == ItemMenuType.AmmoPack)
            {
                // An ammo pack adds one grenade only for each grenade type the profile holds at
                // level 1 or more.
                if (profile.HELevel > 0)
                    inventory.AddItem(ItemType.HEGrenade, 1);
                if (profile.EMPLevel > 0)
                    inventory.AddItem(ItemType.EMPGrenade, 1);
            }
            else if (IsWeapon(item))
            {
                // Records the level bought against the weapon's WeaponItem index, the same key
                // Level reads.
                profile.AcquiredWeapon[Array.IndexOf(WeaponItem, item - (LevelOf(item) - 1))] = LevelOf(item);
            }
            else if (item >= ItemMenuType.EMPGrenadeLv1)
            {
                profile.EMPLevel = LevelOf(item);
            }
            else if (item >= ItemMenuType.HEGrenadeLv1)
            {
                profile.HELevel = LevelOf(item);
            }
            else
            {
                // Buying ArmorLv2 adds Max_Hp_2, which extends the unbroken run that Level counts.
                profile.AcquiredData.Add((int)ArmorData[LevelOf(item) - 1]);
            }
            StatusUI.GetInstance().UpdateNumber();
            // The rebuild replaces the item just bought with its next level, or drops it once
            // level 3 is reached.
            RefreshMenuItemList();
            return true;
        }

        /// <summary>
        /// The weapon now in the player's hands, marked on the item page.
        /// </summary>
        public void SetWeapon(WeaponType weapon)
        {
            _weapon = weapon;
        }

        /// <summary>
        /// Adds a found data cube to the data page.
        /// </summary>
        public void AcquireDataCube(DataCubeType type)
        {
            // Linear search that keeps one entry per cube type.
            foreach (DataCubeInfo known in _dataCubes)
            {
                if (known.Type == type)
                    return;
            }
            DataCubeInfo info = new DataCubeInfo();
            info.Type = type;
            info.Name = type.ToString().ToUpper();
            info.Description = "Recovered data on " + type + ".";
            _dataCubes.Add(info);
        }

        #endregion

        #region menu

        private void Open()
        {
            GameSetting.ShowRecycleMenu = true;
            _showing = true;
            _dataPage = false;
            _selected = 0;
            // Gives PausedUpdate a short gap before it reads any key, so the recycle push that
            // opened the menu does not count as a close at once.
            _inputDelay = 0.2f;
            RefreshMenuItemList();
            _panel.Visible = true;
            _picture.Visible = true;
            _list.Visible = true;
            _description.Visible = true;
            ShowPage();
            AudioManager.PlaySound("ok");
            // Pauses with an empty callback, and Close resumes without condition.
            ProcessManager.Pause((sender, e) => { });
        }

        private void Close()
        {
            GameSetting.ShowRecycleMenu = false;
            _showing = false;
            _panel.Visible = false;
            _picture.Visible = false;
            _list.Visible = false;
            _description.Visible = false;
            AudioManager.PlaySound("ok");
            ProcessManager.Resume();
        }

        private void ShowPage()
        {
            // The item page header casts the equipped weapon to an index into WeaponName.
            StringBuilder list = new StringBuilder(_dataPage ? "DATA\n" : "RECYCLE   EQUIPPED: " + WeaponName[(int)_weapon] + "\n");
            int count = _dataPage ? _dataCubes.Count : _menuItems.Count;
            for (int i = 0; i < count; i++)
            {
                list.Append(i == _selected ? "> " : "  ");
                if (_dataPage)
                {
                    list.Append(_dataCubes[i].Name);
                }
                else
                {
                    RecycleCost cost = CostOf(_menuItems[i]);
                    list.Append(NameOf(_menuItems[i]));
                    // Locked items show LOCKED instead of a price; an unlocked one reads like
                    // ZYTRON BLASTER LV2   E30 M30 S15.
                    list.Append(IsLocked(_menuItems[i]) ? "   LOCKED" : "   E" + cost.EnergyCost + " M" + cost.MechanicalCost + " S" + cost.ShardCost);
                }
                list.Append('\n');
            }
            _list.DisplayText = list.ToString();

            // An empty data page has no valid selection, so the description and the picture are
            // cleared.
            if (_selected < 0 || _selected >= count)
            {
                _description.DisplayText = "";
                _picture.Visible = false;
            }
            else if (_dataPage)
            {
                _description.DisplayText = _dataCubes[_selected].Description;
                _picture.Visible = false;
            }
            else
            {
                ItemMenuInfo info = InfoOf(_menuItems[_selected]);
                _description.DisplayText = info.Description;
                _picture.Texture = info.Picture;
                _picture.Visible = true;
            }
        }

        #endregion

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _panel = SpriteManager.AddSprite(@"Content/GUI/CTL/popup_circle_bg");
            SpriteManager.AddToLayer(_panel, GameSetting.UILayer);
            _panel.AttachTo(GameSetting.ActiveCamera, false);
            _panel.RelativePosition = new Vector3(0f, 0f, -60f);
            _panel.ScaleX = 24f;
            _panel.ScaleY = 14f;
            _panel.Visible = false;

            _picture = SpriteManager.AddSprite(@"Content/GUI/CTL/item_repairkit");
            SpriteManager.AddToLayer(_picture, GameSetting.UILayer);
            _picture.AttachTo(_panel, false);
            _picture.RelativePosition = new Vector3(14f, 4f, 0.1f);
            _picture.ScaleX = 5f;
            _picture.ScaleY = 5f;
            _picture.Visible = false;

            _list = TextManager.AddText("", GameSetting.CaptionFont);
            TextManager.AddToLayer(_list, GameSetting.UILayer);
            _list.AttachTo(_panel, false);
            _list.RelativePosition = new Vector3(-22f, 12f, 0.1f);
            _list.Scale = 0.8f;
            _list.Spacing = 0.8f;
            _list.NewLineDistance = 1.8f;
            _list.Visible = false;

            _description = TextManager.AddText("", GameSetting.SpeechFont);
            TextManager.AddToLayer(_description, GameSetting.UILayer);
            _description.AttachTo(_panel, false);
            _description.RelativePosition = new Vector3(6f, -4f, 0.1f);
            _description.Scale = 0.7f;
            _description.Spacing = 0.7f;
            _description.Visible = false;

            _showing = false;
            // The profile must be set before registration, because the equipped weapon and the
            // first item list are read from it here.
            _weapon = GameSetting.CurrentProfile.EquipedWeapon;
            RefreshMenuItemList();
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Running;
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Removed;

            SpriteManager.RemoveSprite(_panel);
            SpriteManager.RemoveSprite(_picture);
            TextManager.RemoveText(_list);
            TextManager.RemoveText(_description);
        }

        /// <summary>
        /// Opens the menu; not while the player is dead or a cinematic runs.
        /// </summary>
        public void Update()
        {
            // Update only opens the menu; navigation, buying and closing are read in PausedUpdate.
            if (InputControlBinder.KeyPushed(TrashmanControl.RecycleMenu) &&
                GameSetting.CurrentPlayer.HP > 0 && !Director.GetInstance().Playing)
            {
                Open();
            }
        }

        public void PausedUpdate()
        {
            if (!_showing)
                return;
            if (_inputDelay > 0f)
            {
                _inputDelay -= TimeManager.SecondDifference;
                return;
            }

            // One action per frame, tested in this order. count depends on the page shown, so Down
            // stops at the last data cube or the last item.
            int count = _dataPage ? _dataCubes.Count : _menuItems.Count;
            if (InputControlBinder.KeyPushed(TrashmanControl.Up) && _selected > 0)
            {
                _selected--;
                AudioManager.PlaySound("cursor");
                ShowPage();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Down) && _selected < count - 1)
            {
                _selected++;
                AudioManager.PlaySound("cursor");
                ShowPage();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Left) || InputControlBinder.KeyPushed(TrashmanControl.Right))
            {
                // Left and Right both switch between the two pages, and the cursor goes back to
                // the top.
                _dataPage = !_dataPage;
                _selected = 0;
                AudioManager.PlaySound("cursor");
                ShowPage();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Ok) && !_dataPage && _selected >= 0)
            {
                // Ok buys only on the item page; a refused purchase plays the cursor sound instead
                // of the success sound.
                AudioManager.PlaySound(Purchase(_menuItems[_selected]) ? "success" : "cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Cancel) || InputControlBinder.KeyPushed(TrashmanControl.RecycleMenu))
            {
                // Cancel or the recycle control closes the menu.
                Close();
            }
        }

        #endregion
    }
}
