/*
 * Drives the pause menu as a process that only opens it in Update and does all its other work in
 * PausedUpdate, after Show has paused the process loop. One panel holds ten captions laid out as
 * two overlapping groups of five. Select decides which group is visible from the cursor's
 * position, and Choose acts on the entry under the cursor. Entries that open another popup set a
 * flag that mutes this menu until that popup calls back OnOptionExit. OnRegister must have run
 * before Show, since Show and Select touch the sprites and captions it makes.
 */
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;
using X10.FRB;
using Trashman.Cinematic;

namespace Trashman.UI
{
    /// <summary>
    /// Singleton pause menu, opened with the system menu control while the player is in control.
    /// The top entries resume, open the option entries or the achievements, abort the mission or
    /// quit; the option entries open the option popups in their in-game form and Back returns to
    /// the top. The game stays paused until Resume.
    /// </summary>
    public class InGameOptionUI : IProcessable
    {
        /// <summary>
        /// Indexed by the integer value of InGameOptionState, so the order must match the enum. The
        /// first five are the top group and the last five, from Gameplay on, are the option group
        /// that InOptions tests for.
        /// </summary>
        private static readonly string[] Labels =
        {
            "RESUME", "OPTION", "ACHIEVEMENTS", "ABORT MISSION", "QUIT GAME",
            "GAMEPLAY", "AUDIO", "GRAPHIC", "CONTROL", "BACK"
        };

        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static InGameOptionUI _instance;

        private Sprite _panel;
        /// <summary>
        /// One caption per label, created in OnRegister.
        /// </summary>
        private readonly Text[] _items = new Text[Labels.Length];

        private InGameOptionState _selected;
        private bool _showing;
        /// <summary>
        /// True while a popup opened from here is showing; PausedUpdate ignores all input until
        /// OnOptionExit clears it.
        /// </summary>
        private bool _optionOpen;
        /// <summary>
        /// Seconds left before PausedUpdate reads input again.
        /// </summary>
        private float _inputDelay;

        public bool Showing { get { return _showing; } }

        public static InGameOptionUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new InGameOptionUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show()
        {
            _showing = true;
            _optionOpen = false;
            // Input is ignored for 0.2 seconds so that a push at the moment of opening does not
            // also act on the menu.
            _inputDelay = 0.2f;
            _panel.Visible = true;
            // The menu always opens on the top group with Resume under the cursor, whatever was
            // selected last time.
            Select(InGameOptionState.Resume);
            AudioManager.PlaySound("ok");
            // The callback is empty. From here on only PausedUpdate drives the menu, until Choose
            // calls ProcessManager.Resume.
            ProcessManager.Pause((sender, e) => { });
        }

        private void Hide()
        {
            _showing = false;
            _panel.Visible = false;
            // Hides both groups, whichever one was showing.
            foreach (Text item in _items)
                item.Visible = false;
        }

        private static bool InOptions(InGameOptionState state)
        {
            // Relies on every option entry coming after every top entry in the enum.
            return state >= InGameOptionState.Gameplay;
        }

        /// <summary>
        /// Moves the cursor; only the entries of the cursor's group are shown.
        /// </summary>
        private void Select(InGameOptionState state)
        {
            _selected = state;
            for (int i = 0; i < _items.Length; i++)
            {
                // An entry is shown when it is in the same group as the cursor; for example,
                // selecting Audio shows Gameplay to Back and hides Resume to QuitGame.
                _items[i].Visible = InOptions((InGameOptionState)i) == InOptions(state);
                // The cursor marker is two characters wide, and unselected entries get two spaces
                // so the labels stay aligned.
                _items[i].DisplayText = (i == (int)state ? "> " : "  ") + Labels[i];
            }
        }

        /// <summary>
        /// Passed to every popup opened from Choose as its exit callback.
        /// </summary>
        private void OnOptionExit()
        {
            _optionOpen = false;
            // Re-arms the short wait so the key that closed the popup is not read again by this
            // menu.
            _inputDelay = 0.2f;
        }

        private void Choose()
        {
            AudioManager.PlaySound("ok");
            switch (_selected)
            {
                case InGameOptionState.Resume:
                    // Hides the menu before resuming, so the captions are gone when the game runs
                    // again.
                    Hide();
                    ProcessManager.Resume();
                    break;
                case InGameOptionState.Option:
                    // Entering the option group moves the cursor to its first entry, and Select
                    // swaps the visible group. Back does the reverse and lands on Option.
                    Select(InGameOptionState.Gameplay);
                    break;
                case InGameOptionState.Back:
                    Select(InGameOptionState.Option);
                    break;
                case InGameOptionState.AbortMission:
                    // The game is not resumed here; what follows is left to the Director's ending.
                    Hide();
                    Director.GetInstance().Ending(EndingType.AbortMission);
                    break;
                case InGameOptionState.QuitGame:
                    FlatRedBallServices.Game.Exit();
                    break;
                case InGameOptionState.Achievements:
                    // Set before Show so this menu stays muted while the popup is up. Each popup
                    // gets true for its in-game form and OnOptionExit to unmute this menu.
                    _optionOpen = true;
                    AchievementUI.GetInstance().Show(true, OnOptionExit);
                    break;
                case InGameOptionState.Gameplay:
                    _optionOpen = true;
                    GameplayOptionUI.GetInstance().Show(true, OnOptionExit);
                    break;
                case InGameOptionState.Audio:
                    _optionOpen = true;
                    AudioOptionUI.GetInstance().Show(true, OnOptionExit);
                    break;
                case InGameOptionState.Graphic:
                    _optionOpen = true;
                    GraphicOptionUI.GetInstance().Show(true, OnOptionExit);
                    break;
                case InGameOptionState.Control:
                    _optionOpen = true;
                    ControlOptionUI.GetInstance().Show(true, OnOptionExit);
                    break;
            }
        }

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            // The panel hangs on the camera, 60 units in front of it, so it stays on screen
            // wherever the camera goes.
            _panel = SpriteManager.AddSprite(@"Content/GUI/CTL/popup_circle_bg");
            SpriteManager.AddToLayer(_panel, GameSetting.UILayer);
            _panel.AttachTo(GameSetting.ActiveCamera, false);
            _panel.RelativePosition = new Vector3(-20f, 0f, -60f);
            _panel.ScaleX = 6f;
            _panel.ScaleY = 6f;
            _panel.Visible = false;

            for (int i = 0; i < _items.Length; i++)
            {
                _items[i] = TextManager.AddText("", GameSetting.CaptionFont);
                TextManager.AddToLayer(_items[i], GameSetting.UILayer);
                _items[i].AttachTo(_panel, false);
                // i % 5 puts both groups on the same five rows, 2 units apart from y 4 down to -4;
                // for example, Gameplay (index 5) shares the top row with Resume (index 0). The
                // 0.1 depth keeps the text in front of the panel.
                _items[i].RelativePosition = new Vector3(-4f, 4f - 2f * (i % 5), 0.1f);
                _items[i].Visible = false;
            }
            _showing = false;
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

            // Removes the sprites but leaves the singleton in place; DeleteInstance is the
            // separate step that drops it.
            SpriteManager.RemoveSprite(_panel);
            foreach (Text item in _items)
                TextManager.RemoveText(item);
        }

        /// <summary>
        /// Opens the menu. The menu is not offered while the player is dead or a cinematic runs.
        /// </summary>
        public void Update()
        {
            // Update runs only while the loop is not paused, so here it can only open the menu;
            // once the menu is open, PausedUpdate takes over.
            if (InputControlBinder.KeyPushed(TrashmanControl.SystemMenu) &&
                GameSetting.CurrentPlayer.HP > 0 && !Director.GetInstance().Playing)
            {
                Show();
            }
        }

        public void PausedUpdate()
        {
            if (!_showing || _optionOpen)
                return;
            if (_inputDelay > 0f)
            {
                _inputDelay -= TimeManager.SecondDifference;
                return;
            }

            // The cursor stays within its group, 0 to 4 at the top and 5 to 9 in the options, so
            // Up on the first entry and Down on the last do nothing.
            InGameOptionState first = InOptions(_selected) ? InGameOptionState.Gameplay : InGameOptionState.Resume;
            InGameOptionState last = InOptions(_selected) ? InGameOptionState.Back : InGameOptionState.QuitGame;
            if (InputControlBinder.KeyPushed(TrashmanControl.Up) && _selected > first)
            {
                // Enum arithmetic moves the cursor one entry; the bounds above keep it inside the
                // group.
                Select(_selected - 1);
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Down) && _selected < last)
            {
                Select(_selected + 1);
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
            {
                Choose();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Cancel) || InputControlBinder.KeyPushed(TrashmanControl.SystemMenu))
            {
                // Cancel steps back out of the option entries, or resumes from the top.
                if (InOptions(_selected))
                {
                    _selected = InGameOptionState.Back;
                }
                else
                {
                    _selected = InGameOptionState.Resume;
                }
                // Routed through Choose so a cancel plays the same sound and takes the same path
                // as choosing Back or Resume. SystemMenu counts as a cancel too, so the key that
                // opened the menu also closes it.
                Choose();
            }
        }

        #endregion
    }
}
