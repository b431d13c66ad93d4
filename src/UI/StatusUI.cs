/*
 * Builds the HUD as camera-attached sprites under one root and keeps them in step with the player.
 * OnRegister makes the sprites, sizes the bars, draws the counts and adds the boss bar and combo
 * counter as processes. OnRemove undoes all of that and clears the root, which UpdateNumber checks
 * before touching anything. Update resizes the bars from the player every frame and runs the
 * damage flash, while the counts and weapon icon change only when UpdateNumber or the WeaponType
 * setter is called. PausedUpdate does nothing, so the HUD stands still while the game is paused.
 */
namespace Trashman.UI
{
    using System;
    using FlatRedBall;
    using Microsoft.Xna.Framework.Graphics;

    using X10.FRB;

    using Trashman.Character;
    using Trashman.Items;
    using Trashman.Weapons;

    /// <summary>
    /// The player's HUD in the top left corner: HP and SP bars, the weapon in hand, the grenade
    /// chosen with its count, and the repair kits. It brings the boss bar and the combo counter
    /// with it into the process loop.
    /// </summary>
    public class StatusUI : IProcessable
    {
        /// <summary>
        /// Depth of the HUD behind the camera, used both for its Z and for the view size that the
        /// corner is measured at.
        /// </summary>
        private const float _distance = 56.5f;
        /// <summary>
        /// Scale of a full bar; the bars shrink to a fraction of this.
        /// </summary>
        private const float _barScaleX = 10f;
        private const float _damageFlashTime = 0.3f;

        private static StatusUI _instance;

        private int _processID;
        private ProcessStatus _status;

        private Sprite _root;
        private Sprite _hpBar;
        private Sprite _hpFull;
        private Sprite _spFull;
        private Sprite _weaponIcon;
        private Sprite _grenadeIcon;
        private Sprite _repairKitIcon;
        private Sprite[] _grenadeNum;
        private Sprite[] _repairKitNum;

        private WeaponType _weaponType;
        private float _damageTime;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        /// <summary>
        /// The weapon whose icon is shown.
        /// </summary>
        public WeaponType WeaponType
        {
            get { return _weaponType; }
            set
            {
                _weaponType = value;
                // Before OnRegister there is no icon; the value is kept and used when the icon is
                // made.
                if (_weaponIcon != null)
                    _weaponIcon.Texture = WeaponIcon(value);
            }
        }

        private StatusUI()
        {
            // Starts with the profile's equipped weapon, so a profile must be current when the HUD
            // is first requested.
            _weaponType = GameSetting.CurrentProfile.EquipedWeapon;
        }

        public static StatusUI GetInstance()
        {
            if (_instance == null)
                _instance = new StatusUI();
            return _instance;
        }

        /// <summary>
        /// Drops this HUD and the parts it brings; the next stage makes them again.
        /// </summary>
        public static void DeleteInstance()
        {
            _instance = null;
            // Also drops the boss bar and combo counter singletons, so they are created fresh
            // along with the next HUD.
            BossStatusUI.DeleteInstance();
            ComboCounter.DeleteInstance();
        }

        private static Texture2D WeaponIcon(WeaponType type)
        {
            // The icon file name comes from the weapon type's name in lower case and is loaded
            // through the PlayScreen content manager.
            return FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/icn_" + type.ToString().ToLower(), "PlayScreen");
        }

        private Sprite AddSprite(Texture2D texture, float scaleX, float scaleY, float x, float y)
        {
            Sprite sprite = SpriteManager.AddSprite(texture, GameSetting.UILayer);
            sprite.AttachTo(_root, false);
            sprite.ScaleX = scaleX;
            sprite.ScaleY = scaleY;
            sprite.RelativePosition.X = x;
            sprite.RelativePosition.Y = y;
            // Sits 0.1 in front of the root so the parts draw over the HUD frame.
            sprite.RelativePosition.Z = 0.1f;
            return sprite;
        }

        private Sprite[] AddDigits(float x, float y)
        {
            Sprite[] digits = new Sprite[2];
            for (int i = 0; i < 2; ++i)
                digits[i] = AddSprite(GameSetting.Number[0], 0.42f, 0.585f, x - 0.8f * i, y);
            return digits;
        }

        /// <summary>
        /// Shows a count of up to 99, ones digit first, without a leading zero.
        /// </summary>
        private static void ShowNumber(Sprite[] digits, int value)
        {
            // Examples: 7 shows a lone 7 with the tens digit hidden, 42 shows 4 and 2, and 150
            // shows 99.
            value = Math.Min(value, 99);
            digits[0].Texture = GameSetting.Number[value % 10];
            digits[1].Texture = GameSetting.Number[value / 10];
            digits[1].Visible = value >= 10;
        }

        /// <summary>
        /// Refreshes the grenade and repair-kit counts and the grenade icon.
        /// </summary>
        public void UpdateNumber()
        {
            // No sprites exist before OnRegister or after OnRemove clears the root.
            if (_root == null)
                return;
            GrenadeType grenade = GameSetting.CurrentPlayer.GrenadeType;
            // Any grenade type other than HE shows the EMP icon.
            _grenadeIcon.Texture = FlatRedBallServices.Load<Texture2D>(
                (grenade == GrenadeType.HE) ? @"Content/GUI/HUD/icn_he_small" : @"Content/GUI/HUD/icn_emp_small", "PlayScreen");
            // The cast relies on each GrenadeType having the same numeric value as its ItemType in
            // the inventory.
            ShowNumber(_grenadeNum, Inventory.GetInstance().GetItemAmount((ItemType)grenade));
            ShowNumber(_repairKitNum, Inventory.GetInstance().GetItemAmount(ItemType.RepairKit));
        }

        /// <summary>
        /// The HP bar flashes red for a moment.
        /// </summary>
        public void Damage()
        {
            _damageTime = _damageFlashTime;
        }

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _root = SpriteManager.AddSprite(FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/hud_status", "PlayScreen"), GameSetting.UILayer);
            _root.AttachTo(GameSetting.ActiveCamera, false);
            _root.ScaleX = 14f;
            _root.ScaleY = 3f;
            // The view-volume calls give half the visible width and height at that depth. The
            // root's centre therefore sits 15 in from the left edge and 3.5 down from the top, and
            // with its scale of 14 by 3 its corner lands 1 and 0.5 in from the screen corner.
            _root.RelativePosition.X = -GameSetting.ActiveCamera.GetXViewVolByDistance(_distance) + 15f;
            _root.RelativePosition.Y = GameSetting.ActiveCamera.GetYViewVolByDistance(_distance) - 3.5f;
            _root.RelativePosition.Z = -_distance;

            _hpBar = AddSprite(FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/hud_hp_bar_empty", "PlayScreen"), _barScaleX, 0.6f, 2f, 0.8f);
            _hpFull = AddSprite(FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/hud_hp_bar_full", "PlayScreen"), _barScaleX, 0.6f, 2f, 0.8f);
            // The full bar lies over the empty one, at depth 0.2 against 0.1.
            _hpFull.RelativePosition.Z = 0.2f;
            _spFull = AddSprite(FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/hud_sp_bar_full", "PlayScreen"), _barScaleX, 0.3f, 2f, -0.4f);
            _weaponIcon = AddSprite(WeaponIcon(_weaponType), 2.4f, 1.2f, -10.5f, 0f);
            // Number[0] is only a starting texture; UpdateNumber below sets the real grenade icon.
            _grenadeIcon = AddSprite(GameSetting.Number[0], 0.8f, 0.8f, 1f, -1.8f);
            _grenadeNum = AddDigits(3.2f, -1.8f);
            _repairKitIcon = AddSprite(FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/icn_repair_kit_small", "PlayScreen"), 0.8f, 0.8f, 6f, -1.8f);
            _repairKitNum = AddDigits(8.2f, -1.8f);
            UpdateNumber();
            // Sizes the bars at once instead of waiting for the first frame.
            Update();

            // The boss bar and combo counter run as their own processes for as long as this HUD is
            // registered.
            ProcessManager.AddProcess(BossStatusUI.GetInstance());
            ProcessManager.AddProcess(ComboCounter.GetInstance());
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
            // The root comes last, after the parts attached to it.
            foreach (Sprite s in new Sprite[] { _hpBar, _hpFull, _spFull, _weaponIcon, _grenadeIcon, _repairKitIcon,
                _grenadeNum[0], _grenadeNum[1], _repairKitNum[0], _repairKitNum[1], _root })
            {
                SpriteManager.RemoveSprite(s);
            }
            // Clearing the root turns UpdateNumber into a no-op from here on.
            _root = null;
            ProcessManager.RemoveProcess(BossStatusUI.GetInstance());
            ProcessManager.RemoveProcess(ComboCounter.GetInstance());
        }

        /// <summary>
        /// The bars follow the player's HP and SP, each shrinking from the right.
        /// </summary>
        public void Update()
        {
            Player player = GameSetting.CurrentPlayer;
            // HP below zero shows as an empty bar, and an HPMax of zero or less also shows an
            // empty bar without dividing.
            float hp = (player.HPMax > 0) ? Math.Max(0, player.HP) / (float)player.HPMax : 0f;
            _hpFull.ScaleX = _barScaleX * hp;
            // Moving the centre left by the lost scale pins the left edge at 2 - 10 = -8. For
            // example, HP 50 of 200 gives 0.25, scale 2.5 and centre -5.5, so the edges are at -8
            // and -3.
            _hpFull.RelativePosition.X = 2f - _barScaleX * (1f - hp);
            // Cropping the texture to the same fraction keeps the bar's art from being squashed.
            _hpFull.RightTextureCoordinate = hp;
            // SP is taken as a value out of 100.
            float sp = player.SP / 100f;
            _spFull.ScaleX = _barScaleX * sp;
            _spFull.RelativePosition.X = 2f - _barScaleX * (1f - sp);
            _spFull.RightTextureCoordinate = sp;

            if (_damageTime > 0)
            {
                _damageTime -= TimeManager.SecondDifference;
                // Red is added while time remains. On the frame the 0.3 seconds run out it is set
                // to 0, which adds nothing and ends the flash.
                _hpFull.ColorOperation = FlatRedBall.Graphics.ColorOperation.Add;
                _hpFull.Red = (_damageTime > 0) ? 0.8f : 0f;
            }
        }

        public void PausedUpdate()
        {
        }
    }
}
