/*
 * Loads the dialog script once, when the singleton is first created, and plays one named dialog at
 * a time as a series of lines and pages. OnRegister must run before Show, because it creates the
 * box, portrait and text objects that Show and ShowPage write to. Show resets to the first page
 * and pauses the process manager. Update, also reached through PausedUpdate, waits out the input
 * delay and then advances on Ok or MouseOk. NextPage walks through the pages and then the lines,
 * and Hide clears the box, resumes only a pause this box started, and then runs the handler.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using X10.FRB;
using Trashman.Xml;

namespace Trashman.UI
{
    /// <summary>
    /// Singleton box that plays one named dialog of the script: each line shows its speaker's
    /// portrait and name and its messages one page at a time, and Ok turns the page. The game is
    /// paused while the box is open (unless something else paused it already), and the optional
    /// handler runs after the last page, once the game runs again.
    /// </summary>
    public class DialogBoxUI : IProcessable
    {
        /// <summary>
        /// Handle given by the process manager in OnRegister; Status follows its pause, resume and
        /// remove calls.
        /// </summary>
        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static DialogBoxUI _instance;

        /// <summary>
        /// The script that every Show looks dialogs up in; LoadScript replaces it as a whole.
        /// </summary>
        private ScriptSave _script;

        private Sprite _box;
        private Sprite _portrait;
        private Text _speaker;
        private Text _message;

        /// <summary>
        /// _lines is the dialog being played, _line an index into it and _page an index into that
        /// line's MessageList; both indexes go back to 0 on each Show.
        /// </summary>
        private List<DialogSave> _lines;
        private int _line;
        private int _page;
        private PostDialogEventHandler _onFinish;

        private bool _showing;
        /// <summary>
        /// True only when this box's own Pause call took effect, so Hide resumes only a pause it
        /// started and leaves an earlier pause alone.
        /// </summary>
        private bool _pausedGame;
        // Input is ignored for a moment after the box opens, so the key that led to it does not
        // turn the first page.
        private float _inputDelay;

        /// <summary>
        /// Reads Dialog.xml through the shared serializer helper when the singleton is first built.
        /// </summary>
        private DialogBoxUI()
        {
            LoadScript((ScriptSave)FileManager.XmlDeserialize(Helper.GetXmlSerializer(typeof(ScriptSave)), @"Content/XML/Dialog.xml"));
        }

        /// <summary>
        /// Created lazily; DeleteInstance only drops the reference, so the next GetInstance builds
        /// a new box, reads the script again and needs its own OnRegister before it can show
        /// anything.
        /// </summary>
        public static DialogBoxUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DialogBoxUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Replaces the script, e.g. with a stage's own dialog file.
        /// </summary>
        public void LoadScript(ScriptSave script)
        {
            _script = script;
        }

        public void Show(string dialogName)
        {
            Show(dialogName, null);
        }

        /// <summary>
        /// dialogName must match the Name of a list in the script, and that list must hold at least
        /// one line with at least one message, because ShowPage reads the first line and its first
        /// page at once. Calling this while a dialog is open restarts with the new dialog and
        /// handler.
        /// </summary>
        public void Show(string dialogName, PostDialogEventHandler onFinish)
        {
            _lines = _script.DialogSaveLists.Find(list => list.Name == dialogName).DialogSaves;
            _line = 0;
            _page = 0;
            _onFinish = onFinish;
            _showing = true;
            // 0.3 seconds of frame time, counted down in Update.
            _inputDelay = 0.3f;

            _box.Visible = true;
            _speaker.Visible = true;
            _message.Visible = true;
            ShowPage();
            AudioManager.PlaySound("remind");

            if (!ProcessManager.Paused)
            {
                ProcessManager.Pause((sender, e) => _pausedGame = true);
            }
        }

        private void ShowPage()
        {
            // Speaker must spell a SpeakerCharacter member exactly, since this Enum.Parse overload
            // is case-sensitive. None hides the portrait; any other speaker loads dia_ plus the
            // lowercase speaker name from the Global content manager.
            DialogSave line = _lines[_line];
            SpeakerCharacter speaker = (SpeakerCharacter)Enum.Parse(typeof(SpeakerCharacter), line.Speaker);
            _portrait.Visible = speaker != SpeakerCharacter.None;
            if (_portrait.Visible)
            {
                _portrait.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/dia_" + line.Speaker.ToLower(), "Global");
            }
            // The name shown comes from the line's Name, not its Speaker, so the name and the
            // portrait can differ.
            _speaker.DisplayText = line.Name;
            _message.DisplayText = line.MessageList[_page];
        }

        private void NextPage()
        {
            AudioManager.PlaySound("cursor");
            // Example: on a line with two messages, page 1 becomes 2, which equals the count, so
            // the page resets to 0 and the next line starts. After the last line, _line equals
            // _lines.Count and the box hides.
            if (++_page >= _lines[_line].MessageList.Count)
            {
                _page = 0;
                ++_line;
            }
            if (_line < _lines.Count)
            {
                ShowPage();
            }
            else
            {
                Hide();
            }
        }

        private void Hide()
        {
            _showing = false;
            _box.Visible = false;
            _portrait.Visible = false;
            _speaker.Visible = false;
            _message.Visible = false;

            // The game runs again before the handler, so a handler that opens the next dialog
            // pauses it afresh.
            if (_pausedGame)
            {
                _pausedGame = false;
                ProcessManager.Resume();
            }
            // The handler is copied out and cleared before it runs, so a handler that calls Show
            // with a new handler keeps the new one.
            PostDialogEventHandler onFinish = _onFinish;
            _onFinish = null;
            if (onFinish != null)
            {
                onFinish();
            }
        }

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            // The box is attached to the active camera so it stays on screen as the view moves.
            // The portrait and texts are attached to the box, follow it, and sit 0.1 from it in Z.
            _box = SpriteManager.AddSprite(@"Content/GUI/HUD/dia_box");
            SpriteManager.AddToLayer(_box, GameSetting.UILayer);
            _box.AttachTo(GameSetting.ActiveCamera, false);
            _box.RelativePosition = new Vector3(0f, -13f, -60f);
            _box.ScaleX = 30f;
            _box.ScaleY = 6f;
            _box.Visible = false;

            _portrait = SpriteManager.AddSprite(@"Content/GUI/HUD/dia_none");
            SpriteManager.AddToLayer(_portrait, GameSetting.UILayer);
            _portrait.AttachTo(_box, false);
            _portrait.RelativePosition = new Vector3(-24f, 0f, 0.1f);
            _portrait.ScaleX = 5f;
            _portrait.ScaleY = 5f;
            _portrait.Visible = false;

            _speaker = TextManager.AddText("", GameSetting.CaptionFont);
            TextManager.AddToLayer(_speaker, GameSetting.UILayer);
            _speaker.AttachTo(_box, false);
            _speaker.RelativePosition = new Vector3(-17f, 4f, 0.1f);
            _speaker.Scale = 0.8f;
            _speaker.Spacing = 0.8f;
            _speaker.Visible = false;

            _message = TextManager.AddText("", GameSetting.SpeechFont);
            TextManager.AddToLayer(_message, GameSetting.UILayer);
            _message.AttachTo(_box, false);
            _message.RelativePosition = new Vector3(-17f, 1.5f, 0.1f);
            _message.Scale = 0.8f;
            _message.Spacing = 0.8f;
            _message.NewLineDistance = 1.6f;
            _message.Visible = false;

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

        /// <summary>
        /// Removes what OnRegister added; the instance itself remains until DeleteInstance.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Removed;

            SpriteManager.RemoveSprite(_box);
            SpriteManager.RemoveSprite(_portrait);
            TextManager.RemoveText(_speaker);
            TextManager.RemoveText(_message);
        }

        public void Update()
        {
            if (_showing)
            {
                if (_inputDelay > 0f)
                {
                    // Each frame subtracts the seconds it took. At 60 frames a second the 0.3
                    // second delay lasts about 18 frames, and the frame that counts the delay down
                    // reads no key.
                    _inputDelay -= TimeManager.SecondDifference;
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Ok) || InputControlBinder.KeyPushed(TrashmanControl.MouseOk))
                {
                    NextPage();
                }
            }
        }

        /// <summary>
        /// The box pauses the game, so it is read while paused too.
        /// </summary>
        public void PausedUpdate()
        {
            Update();
        }

        #endregion
    }
}
