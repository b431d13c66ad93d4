/*
 * Drives a heads-up panel that shows energy, mechanical and shard amounts as up to five digit
 * sprites each, beside an icon, inside a sprite rig attached to the active camera. A single shared
 * instance is created lazily by GetInstance; OnRegister must run before Show, Hide or the update
 * methods, because it adds the sprites, positions them, reads the starting amounts from Inventory
 * and creates the digit arrays. Show and Hide start the rig's "in" and "out" poses, and
 * PausedUpdate switches the rig to "show" once either pose has finished a cycle. While showing,
 * each PausedUpdate call moves the displayed amounts one step toward the inventory amounts and
 * plays a sound. Update adds a countdown that hides the panel when its show time runs out.
 */
namespace Trashman.UI
{
    using System;
    using FlatRedBall;
    using FlatRedBall.ManagedSpriteGroups;
    using FlatRedBall.Math.Geometry;
    using FlatRedBall.IO;
    using FlatRedBall.Input;

    using Microsoft.Xna.Framework.Graphics;

    using X10.FRB;
    using X10.Trashman.AssetLoader.Content.GUI.HUD;

    using Trashman.Items;


    /// <summary>
    /// Class represents the base unit of UI singleton.
    /// </summary>
    public class ResourceUI : IProcessable
    {
        #region Default Setting
        private int _processID;
        private ProcessStatus _status;

        /// <summary>
        /// Process ID of the UI
        /// </summary>
        public int ProcessID
        {
            get
            {
                return _processID;
            }
        }

        /// <summary>
        /// Default State of UI
        /// </summary>
        public ProcessStatus Status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Default UI Sprite List getter
        /// </summary>
        public SpriteList UISprite
        {
            get
            {
                SpriteList result = new SpriteList();
                // Builds a new list on every call, holding the rig's body sprites and the three
                // icons but not the digit sprites.
                result.AddRange(_resourceRig.BodySprites);
                result.Add(_energyIcon);
                result.Add(_mechIcon);
                result.Add(_shardIcon);
                return result;
            }
        }
        #endregion

        #region Prop & Field
        private SpriteRig _resourceRig;
        private Sprite _energyIcon;
        private Sprite _mechIcon;
        private Sprite _shardIcon;
        /// <summary>
        /// Index 0 holds the units digit and index 4 the ten-thousands digit; the same layout
        /// applies to _mechNum and _shardNum.
        /// </summary>
        private Sprite[] _energyNum;
        private Sprite[] _mechNum;
        private Sprite[] _shardNum;

        /// <summary>
        /// Amounts currently drawn, which can lag behind the inventory while PausedUpdate counts
        /// them toward it.
        /// </summary>
        private int _energyValue;
        private int _mechValue;
        private int _shardValue;
        private bool _showing;
        /// <summary>
        /// Seconds left before Update hides the panel; reset by Show and OnResume.
        /// </summary>
        private float _showTime;
        #endregion
        /// <summary>
        /// The constructor of the ResourceUI
        /// </summary>
        private ResourceUI()
        {
            // Rig and icon textures are loaded under the "PlayScreen" content name, but nothing is
            // added to the SpriteManager until OnRegister.
            _resourceRig = new Spritehud_resource().ParseSpriteRig("PlayScreen");
            _energyIcon = new Sprite();
            _energyIcon.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/icn_energy", "PlayScreen");
            _mechIcon = new Sprite();
            _mechIcon.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/icn_mech", "PlayScreen");
            _shardIcon = new Sprite();
            _shardIcon.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/icn_shard", "PlayScreen");

        }

        #region Override
        private static ResourceUI _instance;
        /// <summary>
        /// Method to get the unique instance of ResourceUI
        /// </summary>
        /// <returns>ResourceUI instance</returns>
        public static ResourceUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ResourceUI();
            }

            return _instance;
        }

        /// <summary>
        /// Must call when you want to delete the instance of this class
        /// </summary>
        public static void DeleteInstance()
        {
            // Only drops the static reference; sprites are removed in OnRemove, so that must
            // already have run for them to leave the SpriteManager.
            _instance = null;
        }

        /// <summary>
        /// Method to show the resource UI
        /// </summary>
        public void Show()
        {
            // Five seconds is the default display time, the same value OnResume restores.
            Show(5f);
        }

        /// <summary>
        /// If the panel is already showing, only the countdown is reset and the "in" pose is not
        /// restarted. Otherwise the rig is made visible with its root hidden and set to "in"; icons
        /// and digits stay hidden until PausedUpdate sees that chain cycle.
        /// </summary>
        public void Show(float showTime)
        {
            if (!_showing)
            {
                _showing = true;
                _resourceRig.Visible = true;
                _resourceRig.Root.Visible = false;
                _resourceRig.SetPose("in", 0);
            }
            _showTime = showTime;
        }

        /// <summary>
        /// Method to hide the resource UI
        /// </summary>
        public void Hide()
        {
            if (_showing)
            {
                // Icons and digits are hidden at once, while the rig plays "out"; PausedUpdate
                // hides the rig itself after that chain has cycled.
                _resourceRig.SetPose("out", 0);
                _energyIcon.Visible = _mechIcon.Visible = _shardIcon.Visible = false;
                for (int i = 0; i < 5; ++i)
                {
                    _energyNum[i].Visible = false;
                }
                for (int i = 0; i < 5; ++i)
                {
                    _mechNum[i].Visible = false;
                }
                for (int i = 0; i < 5; ++i)
                {
                    _shardNum[i].Visible = false;
                }
                _showTime = 0;
                _showing = false;
            }
        }

        /// <summary>
        /// Method to adjust UI position
        /// </summary>
        public void AdjustPosition()
        {
            // Same placement as in OnRegister, so it can be called again after the camera's view
            // changes; 56.5 matches the rig's Z depth of -56.5, so the offsets are measured on the
            // plane the rig sits on.
            _resourceRig.Root.RelativePosition.X = (GameSetting.ActiveCamera.GetXViewVolByDistance(56.5f) - 15.2f);
            _resourceRig.Root.RelativePosition.Y = (GameSetting.ActiveCamera.GetYViewVolByDistance(56.5f) - 2.86f);
        }

        /// <summary>
        /// The event of the UI been registered to the Main Process
        /// </summary>
        /// <param name="processID">The specific ID of the UI in process.</param>
        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            // The rig starts hidden and in its "show" pose, so the first Show call has a known
            // state to switch from.
            SpriteManager.AddSpriteRig(_resourceRig);
            SpriteManager.AddToLayer(_resourceRig.BodySprites, GameSetting.UILayer);

            _resourceRig.Root.AttachTo(GameSetting.ActiveCamera, false);
            _resourceRig.Root.RelativePosition.X = (GameSetting.ActiveCamera.GetXViewVolByDistance(56.5f) - 15.2f);
            _resourceRig.Root.RelativePosition.Y = (GameSetting.ActiveCamera.GetYViewVolByDistance(56.5f) - 2.86f);
            _resourceRig.Root.RelativePosition.Z = -56.5f;
            _resourceRig.Visible = false;
            _resourceRig.SetPose("show", 0);

            SpriteManager.AddSprite(_energyIcon);
            _energyIcon.AttachTo(_resourceRig.Root, false);
            _energyIcon.ScaleX = 1.8f;
            _energyIcon.ScaleY = 1.8f;
            _energyIcon.RelativePosition.X = -1.6f;
            _energyIcon.RelativePosition.Y = -0.6f;
            _energyIcon.RelativePosition.Z = 0f;
            _energyIcon.Visible = false;
            SpriteManager.AddToLayer(_energyIcon, GameSetting.UILayer);

            SpriteManager.AddSprite(_mechIcon);
            _mechIcon.AttachTo(_resourceRig.Root, false);
            _mechIcon.ScaleX = 1.6f;
            _mechIcon.ScaleY = 1.6f;
            _mechIcon.RelativePosition.X = -10.4f;
            _mechIcon.RelativePosition.Y = -0.4f;
            _mechIcon.RelativePosition.Z = 0f;
            _mechIcon.Visible = false;
            SpriteManager.AddToLayer(_mechIcon, GameSetting.UILayer);

            SpriteManager.AddSprite(_shardIcon);
            _shardIcon.AttachTo(_resourceRig.Root, false);
            _shardIcon.ScaleX = 1.6f;
            _shardIcon.ScaleY = 1.6f;
            _shardIcon.RelativePosition.X = 7.33f;
            _shardIcon.RelativePosition.Y = -0.5f;
            _shardIcon.RelativePosition.Z = 0f;
            _shardIcon.Visible = false;
            SpriteManager.AddToLayer(_shardIcon, GameSetting.UILayer);

            // Seeds the displayed amounts with the current inventory, so no count-up animation
            // plays for what was already held.
            _energyValue = Inventory.GetInstance().GetItemAmount(ItemType.Energy);
            _mechValue = Inventory.GetInstance().GetItemAmount(ItemType.Mechanical);
            _shardValue = Inventory.GetInstance().GetItemAmount(ItemType.Shard);

            _energyNum = new Sprite[5];
            for (int i = 0; i < 5; ++i)
            {
                // Extracts decimal digit i: for 4072, i=0 gives 4072%10/1 = 2, i=1 gives 72/10 =
                // 7, i=2 gives 72/100 = 0 and i=3 gives 4072/1000 = 4. Amounts of 100000 or more
                // show only their lowest five digits.
                int k = (_energyValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                _energyNum[i] = SpriteManager.AddSprite(GameSetting.Number[k], GameSetting.UILayer);
                _energyNum[i].ScaleX = 0.42f;
                _energyNum[i].ScaleY = 0.585f;
                _energyNum[i].AttachTo(_resourceRig.Root, false);
                // Digits step 0.8 to the left as i grows, so the units digit sits rightmost at 3.9
                // and the fifth digit at 0.7; the mech and shard rows use the same spacing from -5
                // and 12.8.
                _energyNum[i].RelativePosition.X = 3.9f - 0.8f * i;
                _energyNum[i].RelativePosition.Y = -0.2f;
                _energyNum[i].RelativePosition.Z = 0.1f;
                _energyNum[i].Visible = false;
            }

            _mechNum = new Sprite[5];
            for (int i = 0; i < 5; ++i)
            {
                int k = (_mechValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                _mechNum[i] = SpriteManager.AddSprite(GameSetting.Number[k], GameSetting.UILayer);
                _mechNum[i].ScaleX = 0.42f;
                _mechNum[i].ScaleY = 0.585f;
                _mechNum[i].AttachTo(_resourceRig.Root, false);
                _mechNum[i].RelativePosition.X = -5f - 0.8f * i;
                _mechNum[i].RelativePosition.Y = -0.2f;
                _mechNum[i].RelativePosition.Z = 0.1f;
                _mechNum[i].Visible = false;
            }

            _shardNum = new Sprite[5];
            for (int i = 0; i < 5; ++i)
            {
                int k = (_shardValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                _shardNum[i] = SpriteManager.AddSprite(GameSetting.Number[k], GameSetting.UILayer);
                _shardNum[i].ScaleX = 0.42f;
                _shardNum[i].ScaleY = 0.585f;
                _shardNum[i].AttachTo(_resourceRig.Root, false);
                _shardNum[i].RelativePosition.X = 12.8f - 0.8f * i;
                _shardNum[i].RelativePosition.Y = -0.2f;
                _shardNum[i].RelativePosition.Z = 0.1f;
                _shardNum[i].Visible = false;
            }

            _showing = false;
        }
        /// <summary>
        /// The event of the UI been paused and idle to run.
        /// </summary>
        public void OnPause()
        {
            // While paused, the panel is forced up when the recycle menu or instructions are open
            // and forced down otherwise. PausedUpdate never touches _showTime, so it stays up
            // until the pause ends.
            _status = ProcessStatus.Pausing;

            if (GameSetting.ShowRecycleMenu || GameSetting.ShowInstruction)
            {
                if (!_showing)
                {
                    Show();
                }
            }
            else
            {
                if (_showing)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// The event of the UI been work and run again.
        /// Restarts the show time while showing.
        /// </summary>
        public void OnResume()
        {
            _status = ProcessStatus.Running;

            if (_showing)
            {
                // Gives the panel a fresh five seconds after a pause instead of hiding it at once
                // on the first Update.
                _showTime = 5;
            }
        }

        /// <summary>
        /// The event of the UI been removed from the Main Process.
        /// Destroys the rig and removes all sprites.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Removing;

            // The digit arrays are created in OnRegister, so this must not run before
            // registration.
            _resourceRig.Destroy();
            SpriteManager.RemoveSprite(_energyIcon);
            SpriteManager.RemoveSprite(_mechIcon);
            SpriteManager.RemoveSprite(_shardIcon);
            for (int i = 0; i < 5; ++i)
            {
                SpriteManager.RemoveSprite(_energyNum[i]);
            }
            for (int i = 0; i < 5; ++i)
            {
                SpriteManager.RemoveSprite(_mechNum[i]);
            }
            for (int i = 0; i < 5; ++i)
            {
                SpriteManager.RemoveSprite(_shardNum[i]);
            }
        }
        #endregion

        #region Inherited Methods
        /// <summary>
        /// Process Update function
        /// </summary>
        public void Update()
        {
            // The countdown runs after the animation step. Once hidden, _showTime keeps falling
            // below zero, and Hide then does nothing because of its _showing check.
            PausedUpdate();

            _showTime -= TimeManager.SecondDifference;
            if (_showTime <= 0)
            {
                Hide();
            }
        }

        /// <summary>
        /// Method to update the resource UI.
        /// </summary>
        public void PausedUpdate()
        {
            if (_showing)
            {
                // Waits until the "in" pose, or any other non-"show" chain, has finished a cycle
                // before switching to "show" and revealing the icons and digits drawn from the
                // displayed amounts.
                if (_resourceRig.CurrentChain.Name != "show" && _resourceRig.JustCycled)
                {
                    _resourceRig.SetPose("show", 0);
                    _energyIcon.Visible = _mechIcon.Visible = _shardIcon.Visible = true;
                    for (int i = 0; i < 5; ++i)
                    {
                        int k = (_energyValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                        _energyNum[i].Texture = GameSetting.Number[k];
                        // Leading zeros are hidden: a digit shows if it is nonzero or a higher
                        // digit exists. For 4072, the hundreds 0 shows because 4072 >= 1000, while
                        // the fifth digit stays hidden. An amount of 0 shows only the units digit.
                        _energyNum[i].Visible = (k != 0 || _energyValue >= Math.Pow(10, i + 1) || (_energyValue == 0 && i == 0));
                    }
                    for (int i = 0; i < 5; ++i)
                    {
                        int k = (_mechValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                        _mechNum[i].Texture = GameSetting.Number[k];
                        _mechNum[i].Visible = (k != 0 || _mechValue >= Math.Pow(10, i + 1) || (_mechValue == 0 && i == 0));
                    }
                    for (int i = 0; i < 5; ++i)
                    {
                        int k = (_shardValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                        _shardNum[i].Texture = GameSetting.Number[k];
                        _shardNum[i].Visible = (k != 0 || _shardValue >= Math.Pow(10, i + 1) || (_shardValue == 0 && i == 0));
                    }
                }

                // Set when any counter moves this frame, so the sound plays at most once per call
                // even if all three change.
                bool play = false;
                if (_energyValue != Inventory.GetInstance().GetItemAmount(ItemType.Energy))
                {
                    int basic = Math.Abs(_energyValue - Inventory.GetInstance().GetItemAmount(ItemType.Energy));
                    int icrement = 1;
                    // The step is chosen from the gap: 1 up to 9, 9 from 10 to 99, and 99 above
                    // that. Each step is smaller than the gap it is used for, so the count never
                    // overshoots. A gap of 150 closes as 99, then five steps of 9 down to 6, then
                    // six steps of 1.
                    if (basic > 9)
                        icrement = 9;
                    if (basic > 99)
                        icrement = 99;
                    _energyValue += (Inventory.GetInstance().GetItemAmount(ItemType.Energy) > _energyValue) ? icrement : -icrement;
                    for (int i = 0; i < 5; ++i)
                    {
                        int k = (_energyValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                        _energyNum[i].Texture = GameSetting.Number[k];
                        _energyNum[i].Visible = (k != 0 || _energyValue >= Math.Pow(10, i + 1) || (_energyValue == 0 && i == 0));
                    }
                    play = true;
                }
                if (_mechValue != Inventory.GetInstance().GetItemAmount(ItemType.Mechanical))
                {
                    int basic = Math.Abs(_mechValue - Inventory.GetInstance().GetItemAmount(ItemType.Mechanical));
                    int icrement = 1;
                    if (basic > 9)
                        icrement = 9;
                    if (basic > 99)
                        icrement = 99;
                    _mechValue += (Inventory.GetInstance().GetItemAmount(ItemType.Mechanical) > _mechValue) ? icrement : -icrement;
                    for (int i = 0; i < 5; ++i)
                    {
                        int k = (_mechValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                        _mechNum[i].Texture = GameSetting.Number[k];
                        _mechNum[i].Visible = (k != 0 || _mechValue >= Math.Pow(10, i + 1) || (_mechValue == 0 && i == 0));
                    }
                    play = true;
                }
                if (_shardValue != Inventory.GetInstance().GetItemAmount(ItemType.Shard))
                {
                    int basic = Math.Abs(_shardValue - Inventory.GetInstance().GetItemAmount(ItemType.Shard));
                    int icrement = 1;
                    if (basic > 9)
                        icrement = 9;
                    if (basic > 99)
                        icrement = 99;
                    _shardValue += (Inventory.GetInstance().GetItemAmount(ItemType.Shard) > _shardValue) ? icrement : -icrement;
                    for (int i = 0; i < 5; ++i)
                    {
                        int k = (_shardValue % (int)Math.Pow(10, i + 1)) / (int)Math.Pow(10, i);
                        _shardNum[i].Texture = GameSetting.Number[k];
                        _shardNum[i].Visible = (k != 0 || _shardValue >= Math.Pow(10, i + 1) || (_shardValue == 0 && i == 0));
                    }
                    play = true;
                }

                if (play)
                {
                    SoundLibrary.PlaySound(SoundFile.Number);
                }
            }
            else
            {
                // After "out" finishes its cycle, the rig is reset to "show" and hidden, which is
                // the state OnRegister leaves it in and Show expects.
                if (_resourceRig.CurrentChain.Name != "show" && _resourceRig.JustCycled)
                {
                    _resourceRig.SetPose("show", 0);
                    _resourceRig.Visible = false;
                }
            }

            // Advances the rig's animation in both branches; without it, the JustCycled checks
            // above never become true.
            _resourceRig.Manage();
        }
        #endregion
    }
}
