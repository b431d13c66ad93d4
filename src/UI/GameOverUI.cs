/*
 * Shows a fixed three-entry menu after death and hands the choice to the Director or exits the
 * game. Show makes the sprites visible, selects the first entry, turns input back on and pauses
 * the process manager if it is not already paused. Update, also called from PausedUpdate, moves
 * the cursor and acts on Ok. OnRegister must run before Show, because it creates the title and the
 * entry texts.
 */
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;
using X10.FRB;
using Trashman.Cinematic;
using Trashman.Screens;

namespace Trashman.UI
{
    /// <summary>
    /// Singleton game-over menu, shown over the paused stage after the player dies: load the last
    /// checkpoint (the stage starts again at GameSetting.LastCheckPoint), abort the mission to the
    /// main menu, or quit the game.
    /// </summary>
    public class GameOverUI : IProcessable
    {
        /// <summary>
        /// Indexed by the int value of GameOverState, so that enum must list LoadCheckPoint,
        /// AbortMission and QuitGame in this order from 0.
        /// </summary>
        private static readonly string[] Labels = { "LOAD CHECKPOINT", "ABORT MISSION", "QUIT GAME" };

        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static GameOverUI _instance;

        private Sprite _title;
        /// <summary>
        /// One text per label, created in OnRegister.
        /// </summary>
        private readonly Text[] _items = new Text[Labels.Length];

        private GameOverState _selected;
        private bool _showing;
        private float _inputDelay;

        public bool Showing { get { return _showing; } }

        public static GameOverUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GameOverUI();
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
            // Input waits a full second after the menu appears, so a push made while the player
            // was dying does not choose an entry.
            _inputDelay = 1f;
            _title.Visible = true;
            foreach (Text item in _items)
                item.Visible = true;
            Select(GameOverState.LoadCheckPoint);
            // Input is switched back on here, so the menu can be used even if input was off
            // before.
            InputControlBinder.Enabled = true;
            if (!ProcessManager.Paused)
            {
                ProcessManager.Pause((sender, e) => { });
            }
        }

        private void Select(GameOverState state)
        {
            _selected = state;
            for (int i = 0; i < _items.Length; i++)
            {
                // Rewrites every label so that only the selected one carries the marker; the enum
                // value is used directly as the index.
                _items[i].DisplayText = (i == (int)state ? "> " : "  ") + Labels[i];
            }
        }

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _title = SpriteManager.AddSprite(@"Content/GUI/CTL/gameover");
            SpriteManager.AddToLayer(_title, GameSetting.UILayer);
            _title.AttachTo(GameSetting.ActiveCamera, false);
            _title.RelativePosition = new Vector3(0f, 6f, -60f);
            _title.ScaleX = 12f;
            _title.ScaleY = 3f;
            _title.Visible = false;

            for (int i = 0; i < _items.Length; i++)
            {
                _items[i] = TextManager.AddText("", GameSetting.CaptionFont);
                TextManager.AddToLayer(_items[i], GameSetting.UILayer);
                _items[i].AttachTo(_title, false);
                // Entries sit below the title, 3 units apart: y is -6, -9 and -12 relative to it.
                _items[i].RelativePosition = new Vector3(-6f, -6f - 3f * i, 0.1f);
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

            SpriteManager.RemoveSprite(_title);
            foreach (Text item in _items)
                TextManager.RemoveText(item);
        }

        public void Update()
        {
            if (!_showing)
                return;
            if (_inputDelay > 0f)
            {
                _inputDelay -= TimeManager.SecondDifference;
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Up) && _selected > GameOverState.LoadCheckPoint)
            {
                Select(_selected - 1);
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Down) && _selected < GameOverState.QuitGame)
            {
                Select(_selected + 1);
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
            {
                AudioManager.PlaySound("ok");
                switch (_selected)
                {
                    case GameOverState.LoadCheckPoint:
                        // Clearing _showing before handing over stops any later Ok push from
                        // starting a second ending.
                        _showing = false;
                        Director.GetInstance().Ending(EndingType.ChangeStage);
                        break;
                    case GameOverState.AbortMission:
                        _showing = false;
                        Director.GetInstance().Ending(EndingType.AbortMission);
                        break;
                    case GameOverState.QuitGame:
                        FlatRedBallServices.Game.Exit();
                        break;
                }
            }
        }

        public void PausedUpdate()
        {
            Update();
        }

        #endregion
    }
}
