using System;
using System.Collections.Generic;
using X10.FRB;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;

namespace Trashman.UI
{
    /// <summary>
    /// The frame shared by the menu popups drawn with text (graphic, gameplay, control,
    /// achievement, DLC and profile). Like AudioOptionUI it is a singleton process: the
    /// constructor loads the textures, OnRegister builds the sprites and texts, Show slides the
    /// panel in from the right, Update takes the input, and OnRemove takes everything out.
    /// The panel shows a title, a window of item rows chosen with Up and Down, and under them a
    /// line of buttons chosen with Left and Right.
    /// </summary>
    public abstract class PopupUI : IProcessable
    {
        private int _processID;
        private ProcessStatus _status;

        protected Sprite _bg;
        protected Text _title;
        protected List<Text> _rows = new List<Text>();
        protected List<Button> _buttons = new List<Button>();
        private List<Text> _texts = new List<Text>();
        private List<Sprite> _sprites = new List<Sprite>();

        private string _titleText;
        private int _rowCount;
        private string[] _buttonTextures;

        private bool _active;
        private bool _animating;
        private float _showTime;
        protected bool _ingame;

        /// <summary>
        /// The selected item, or ItemCount when the button line has the focus.
        /// </summary>
        protected int _selected;
        protected int _selectedButton;
        /// <summary>
        /// The first item shown in the top row.
        /// </summary>
        protected int _top;

        private Action _onExit;

        public int ProcessID
        {
            get { return _processID; }
        }

        public ProcessStatus Status
        {
            get { return _status; }
        }

        public bool Active
        {
            get { return _active; }
        }

        protected PopupUI(string title, int rowCount, params string[] buttonTextures)
        {
            _titleText = title;
            _rowCount = rowCount;
            _buttonTextures = buttonTextures;
            _bg = new Sprite();
            _bg.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/popup_circle_bg");
        }

        protected abstract int ItemCount { get; }

        protected abstract string ItemText(int item);

        /// <summary>
        /// Left, Right and Ok on the selected item.
        /// </summary>
        protected virtual void ItemInput(int item)
        {
        }

        /// <summary>
        /// A button of the line was pressed. The default closes the popup.
        /// </summary>
        protected virtual void ButtonPushed(int button)
        {
            Exit();
        }

        /// <summary>
        /// Cancel was pressed. The default presses the first button, Cancel or Back.
        /// </summary>
        protected virtual void Cancelled()
        {
            ButtonPushed(0);
        }

        /// <summary>
        /// Runs first in each active frame; returning true keeps the frame's keys from the
        /// popup, as the control screen does while it waits for a new binding.
        /// </summary>
        protected virtual bool TakeInput()
        {
            return false;
        }

        /// <summary>
        /// Reads the settings when the popup opens.
        /// </summary>
        protected virtual void OnShow()
        {
        }

        protected void Open(bool inGame, Action onExit)
        {
            // A call is ignored while the popup is open or still sliding out, as in AudioOptionUI.
            if (!_active)
            {
                _ingame = inGame;
                _animating = true;
                _showTime = 0.2f;
                // Starts 80 units to the right; at 400 units per second for 0.2 s it reaches 6.
                _bg.RelativePosition = _ingame ? new Vector3(86, 5, -60) : new Vector3(86, -2.25f, -60);
                _bg.RelativeXVelocity = -400.0f;
                _onExit = onExit;
                _selected = 0;
                _top = 0;
                _selectedButton = _buttons.Count - 1;
                SetVisible(true);
                OnShow();
                Refresh();
            }
        }

        public void Hide()
        {
            if (_active)
            {
                _animating = true;
                _showTime = 0.2f;
                _bg.RelativeXVelocity = 400.0f;
            }
        }

        /// <summary>
        /// Slides the popup out and runs the caller's handler.
        /// </summary>
        protected void Exit()
        {
            Hide();
            if (_onExit != null)
                _onExit();
            AudioManager.PlaySound("ok");
        }

        /// <summary>
        /// Writes the items of the window into the rows. The selected row is drawn larger and the
        /// focused button opaque.
        /// </summary>
        protected virtual void Refresh()
        {
            if (_selected < ItemCount)
            {
                if (_selected < _top)
                    _top = _selected;
                else if (_selected >= _top + _rows.Count)
                    _top = _selected - _rows.Count + 1;
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                int item = _top + i;
                _rows[i].DisplayText = item < ItemCount ? ItemText(item) : string.Empty;
                _rows[i].Scale = item == _selected ? 1.2f : 1.0f;
                _rows[i].Spacing = _rows[i].Scale;
            }
            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].Alpha = (_selected == ItemCount && i == _selectedButton) ? 1.0f : 0.5f;
            }
        }

        protected Text AddText(float x, float y)
        {
            Text text = new Text(GameSetting.CaptionFont);
            TextManager.AddToLayer(text, GameSetting.UILayer);
            text.AttachTo(_bg, false);
            text.RelativePosition = new Vector3(x, y, 0.1f);
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.VerticalAlignment = VerticalAlignment.Center;
            text.Visible = false;
            _texts.Add(text);
            return text;
        }

        protected Sprite AddSprite(Texture2D texture, float x, float y, float scaleX, float scaleY)
        {
            Sprite sprite = SpriteManager.AddSprite(texture, GameSetting.UILayer);
            sprite.AttachTo(_bg, false);
            sprite.RelativePosition = new Vector3(x, y, 0.1f);
            sprite.ScaleX = scaleX;
            sprite.ScaleY = scaleY;
            sprite.Visible = false;
            _sprites.Add(sprite);
            return sprite;
        }

        /// <summary>
        /// Sprites and texts a popup adds beyond the title, rows and buttons.
        /// </summary>
        protected virtual void Build()
        {
        }

        /// <summary>
        /// Takes out what Build added besides its sprites and texts.
        /// </summary>
        protected virtual void Teardown()
        {
        }

        private void SetVisible(bool visible)
        {
            _bg.Visible = visible;
            foreach (Text text in _texts)
                text.Visible = visible;
            foreach (Sprite sprite in _sprites)
                sprite.Visible = visible;
            foreach (Button button in _buttons)
                button.Visible = visible;
        }

        #region IProcessable

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Active;
            // The lists are built anew at each registration; OnRemove only takes their objects out.
            _texts.Clear();
            _sprites.Clear();
            _rows.Clear();
            _buttons.Clear();

            SpriteManager.AddSprite(_bg);
            _bg.AttachTo(GameSetting.ActiveCamera, false);
            _bg.ScaleX = 6.0f;
            _bg.ScaleY = 6.0f;
            _bg.RelativePosition = new Vector3(6.0f, -2.25f, -60.0f);
            SpriteManager.AddToLayer(_bg, GameSetting.UILayer);
            _bg.Visible = false;

            _title = AddText(12.0f, 3.5f);
            _title.DisplayText = _titleText;
            _title.Scale = 1.5f;
            _title.Spacing = 1.5f;

            for (int i = 0; i < _rowCount; i++)
            {
                _rows.Add(AddText(12.0f, -1.0f - 2.0f * i));
            }

            // The buttons stand right-aligned under the rows, the last one (OK) at the right.
            Vector2 size = new Vector2(3.2f, 1.5f);
            for (int i = 0; i < _buttonTextures.Length; i++)
            {
                Button button = new Button(_buttonTextures[i], ref size);
                button.AttachTo(_bg, false);
                button.ScaleX = 4.0f;
                button.ScaleY = 2.5f;
                button.RelativePosition.X = 19.7f - 8.0f * (_buttonTextures.Length - 1 - i);
                button.RelativePosition.Y = -3.0f - 2.0f * _rowCount;
                button.RelativePosition.Z = 0.1f;
                SpriteManager.AddToLayer(button, GameSetting.UILayer);
                button.Visible = false;
                _buttons.Add(button);
            }

            Build();

            _active = false;
            _animating = false;
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Active;
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Removed;
            SpriteManager.RemoveSprite(_bg);
            foreach (Text text in _texts)
                TextManager.RemoveText(text);
            foreach (Sprite sprite in _sprites)
                SpriteManager.RemoveSprite(sprite);
            foreach (Button button in _buttons)
                SpriteManager.RemoveSprite(button);
            Teardown();
        }

        public void Update()
        {
            // All input is ignored while the panel is sliding.
            if (_animating)
            {
                _showTime -= TimeManager.SecondDifference;
                if (_showTime <= 0.0f)
                {
                    _bg.RelativeXVelocity = 0.0f;
                    _animating = false;
                    if (!_active)
                    {
                        _bg.RelativeX = 6.0f;
                        _active = true;
                    }
                    else
                    {
                        SetVisible(false);
                        _active = false;
                    }
                }
            }
            else if (_active && !TakeInput())
            {
                if (InputControlBinder.KeyPushed(TrashmanControl.Cancel))
                {
                    Cancelled();
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && ButtonUnderMouse() >= 0)
                {
                    ButtonPushed(ButtonUnderMouse());
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Up) && _selected > 0)
                {
                    _selected--;
                    AudioManager.PlaySound("cursor");
                    Refresh();
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Down) && _selected < ItemCount && _buttons.Count > 0)
                {
                    _selected++;
                    AudioManager.PlaySound("cursor");
                    Refresh();
                }
                else if (_selected < ItemCount)
                {
                    ItemInput(_selected);
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Left) && _selectedButton > 0)
                {
                    _selectedButton--;
                    AudioManager.PlaySound("cursor");
                    Refresh();
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Right) && _selectedButton < _buttons.Count - 1)
                {
                    _selectedButton++;
                    AudioManager.PlaySound("cursor");
                    Refresh();
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
                {
                    ButtonPushed(_selectedButton);
                }
            }
        }

        /// <summary>
        /// Paused frames are handled like active ones, so the popup works in the pause menu.
        /// </summary>
        public void PausedUpdate()
        {
            Update();
        }

        #endregion

        private int ButtonUnderMouse()
        {
            for (int i = 0; i < _buttons.Count; i++)
            {
                if (_buttons[i].CheckMouseHover())
                    return i;
            }
            return -1;
        }
    }
}
