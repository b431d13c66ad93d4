/*
 * Runs a singleton slide-in panel for setting background-music and sound-effect volume, by holding
 * keys or dragging with the mouse, plus Cancel and OK buttons. The constructor only loads
 * textures. OnRegister creates every sprite and button hidden, so Show must come after it because
 * Show touches the buttons made there. Update plays the 0.2-second slide animation, and otherwise
 * routes input by the selected row; ButtonMouseChecking takes the frame when mouse movement
 * changes the selection. Volume changes go to GameSetting and the audio outputs as they happen,
 * and the Cancel button restores the values Show captured.
 */
using System;
using X10.FRB;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Input;
using FlatRedBall.Graphics;
using FlatRedBall.Audio;
using Microsoft.Xna.Framework.Media;

namespace Trashman.UI
{
    /// <summary>
    /// Implements IProcessable so a process host drives it through OnRegister, Update or
    /// PausedUpdate, and OnRemove.
    /// </summary>
    public class AudioOptionUI : IProcessable
    {
        /// <summary>
        /// Given by the host in OnRegister and returned through ProcessID.
        /// </summary>
        private int _processID;
        private ProcessStatus _status;

        public int ProcessID
        {
            get { return _processID; }
        }

        public ProcessStatus Status
        {
            get { return _status; }
        }

        private Sprite _bg;
        private Sprite _title;
        private Sprite _bmgText;
        private Sprite _bmgBar;
        private Sprite _seText;
        private Sprite _seBar;
        /// <summary>
        /// Full-bar textures drawn over the empty bars and cropped from the right, so their width
        /// shows each volume from 0 to 100.
        /// </summary>
        private Sprite _bmgMask;
        private Sprite _seMask;
        /// <summary>
        /// Drag handles whose RelativeX on their bar tracks the volume, from -9.8 at 0 to +9.8 at
        /// 100.
        /// </summary>
        Button _seScroller;
        Button _bmgScroller;
        Button _cancel;
        Button _ok;
        /// <summary>
        /// Which of _cancel or _ok has focus while _selectedRoll is 2. It stays null until row 2 is
        /// first entered, and the code reads it only when the row is 2.
        /// </summary>
        Button _selectedButton;

        Texture2D _scrollerTexture;
        Texture2D _cancelTexture;
        Texture2D _okTexture;
        Texture2D _barTexture;
        Texture2D _maskTexture;

        /// <summary>
        /// _active becomes true when the slide-in finishes and false when the slide-out finishes.
        /// While _animating is set, Update ignores all input.
        /// </summary>
        private bool _active;
        private bool _animating;
        private bool _ingame;
        private bool _mouseHoldBMG;
        private bool _mouseHoldSE;
        /// <summary>
        /// Seconds left in the current slide, counted down by Update.
        /// </summary>
        private float _showTime;
        private float _bmgVol;
        private float _seVol;
        /// <summary>
        /// World X of the mouse and the volume at the moment a drag began; the drag computes the
        /// new volume from these two.
        /// </summary>
        private float _mouseOriX;
        private float _scrollOri;
        /// <summary>
        /// Volumes captured by Show, which the Cancel button writes back.
        /// </summary>
        private float _savedSEVol;
        private float _savedBGMVol;

        /// <summary>
        /// Focused row: 0 is music, 1 is sound effects, 2 is the Cancel/OK button row.
        /// </summary>
        private int _selectedRoll;
        public bool Active
        {
            get { return _active; }
        }

        /// <summary>
        /// Reassigned by Show, so each Show drops the handler a previous Show added.
        /// </summary>
        public event AudioOptionExitEventHandler OnExit;

        private AudioOptionUI()
        {
            _scrollerTexture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/audop_scroller");
            _bg = new Sprite();
            _bg.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/popup_circle_bg");
            _title = new Sprite();
            _title.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/audop_title");
            _bmgText = new Sprite();
            _bmgText.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/audop_bmg");
            _seText = new Sprite();
            _seText.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/audop_se");

            _maskTexture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/hud_hp_bar_full");
            _barTexture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/hud_hp_bar_empty");

            _cancelTexture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/popup_btn_cancel");
            _okTexture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/popup_btn_ok");
        }

        private static AudioOptionUI _instance;
        /// <summary>
        /// Creates the instance lazily on the first call; the new instance still needs OnRegister
        /// before Show.
        /// </summary>
        public static AudioOptionUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AudioOptionUI();
            }
            return _instance;
        }

        /// <summary>
        /// Only clears the static reference. The next GetInstance builds a fresh instance that
        /// reloads textures and must be registered again.
        /// </summary>
        public static void DeleteInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Ignored while _active is true, which includes a running slide-out. A call during a
        /// slide-in restarts it from the start position.
        /// </summary>
        public void Show(bool inGame, AudioOptionExitEventHandler onExit)
        {
            if (!_active)
            {
                _ingame = inGame;
                _animating = true;
                _showTime = 0.2f;
                // Starts the panel off to the right at X 86; the in-game Y of 5 differs from the
                // -2.25 used elsewhere.
                _bg.RelativePosition = _ingame ? new Vector3(86, 5, -60) : new Vector3(86, -2.25f, -60);
                // At -400 units per second over 0.2 s the panel moves 80 units, from 86 to about
                // 6, and Update then snaps it to exactly 6.
                _bg.RelativeXVelocity = -400.0f;
                _bg.Visible = true;
                _title.Visible = true;
                _seScroller.Visible = true;
                _bmgScroller.Visible = true;
                _cancel.Visible = true;
                _ok.Visible = true;

                _bmgText.Visible = true;
                _seText.Visible = true;
                _bmgBar.Visible = true;
                _seBar.Visible = true;
                _bmgMask.Visible = true;
                _seMask.Visible = true;
                // Bars and handles are laid out from the stored settings. For example, a volume of
                // 75 gives a mask with texture right edge 0.75, ScaleX 7.35 and RelativeX -2.45,
                // keeping its left edge at -9.8, and a handle at 0.196 × 25 = 4.9.
                _bmgVol = GameSetting.MaxBMGVolume;
                _seVol = GameSetting.MaxSEVolume;
                _bmgMask.RightTextureCoordinate = _bmgVol / 100.0f;
                _bmgMask.ScaleX = 9.8f / 100.0f * _bmgVol;
                _bmgMask.RelativeX = 9.8f / 100.0f * (_bmgVol - 100.0f);
                _bmgScroller.RelativeX = 9.8f / 50.0f * (_bmgVol - 50.0f);
                _seMask.RightTextureCoordinate = _seVol / 100.0f;
                _seMask.ScaleX = 9.8f / 100.0f * _seVol;
                _seMask.RelativeX = 9.8f / 100.0f * (_seVol - 100.0f);
                _seScroller.RelativeX = 9.8f / 50.0f * (_seVol - 50.0f);

                // With additive color, the focused handle gets 0 added and the others get 0.3;
                // Show always starts with the music row focused.
                _seScroller.Red = 0.3f;
                _seScroller.Green = 0.3f;
                _seScroller.Blue = 0.3f;
                _bmgScroller.Red = 0.0f;
                _bmgScroller.Green = 0.0f;
                _bmgScroller.Blue = 0.0f;
                _cancel.Alpha = 0.5f;
                _ok.Alpha = 0.5f;

                // Hide runs first on exit, then the caller's handler.
                OnExit = new AudioOptionExitEventHandler(Hide);
                OnExit += onExit;
                _selectedRoll = 0;
                _mouseHoldBMG = false;
                _mouseHoldSE = false;
                // Snapshot taken after loading from GameSetting, so Cancel returns to the values
                // present when the panel opened.
                _savedBGMVol = _bmgVol;
                _savedSEVol = _seVol;
            }
        }

        /// <summary>
        /// Only starts the slide-out. The sprites are hidden and _active cleared by Update once 0.2
        /// s have passed, with the panel moving +80 units back to about 86.
        /// </summary>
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
        /// Builds and attaches all sprites hidden and parks the panel at its shown position.
        /// Everything else in this class assumes these objects exist.
        /// </summary>
        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Active;
            Vector2 size = Vector2.Zero;
            Vector3 position = Vector3.Zero;

            SpriteManager.AddSprite(_bg); 
            // Attached to the camera so the panel keeps its place on screen; the other parts
            // attach to _bg and slide with it.
            _bg.AttachTo(GameSetting.ActiveCamera, false);
            _bg.ScaleX = 6.0f;
            _bg.ScaleY = 6.0f;
            _bg.RelativePosition.X = 6.0f;
            _bg.RelativePosition.Y = -2.25f;
            _bg.RelativePosition.Z = -60.0f;
            SpriteManager.AddToLayer(_bg, GameSetting.UILayer);
            _bg.Visible = false;
            _bg.Name = "aud_option_bg";

            SpriteManager.AddSprite(_title);
            _title.AttachTo(_bg, false);
            _title.ScaleX = 9.5f;
            _title.ScaleY = 3.0f;
            _title.RelativePosition.X = 4.7f;
            _title.RelativePosition.Y = -0.5f;
            _title.RelativePosition.Z = 0.0f;
            SpriteManager.AddToLayer(_title, GameSetting.UILayer);
            _title.Visible = false;
            _title.Name = "aud_option_title";

            SpriteManager.AddSprite(_bmgText);
            _bmgText.AttachTo(_bg, false);
            _bmgText.ScaleX = 6.0f;
            _bmgText.ScaleY = 1.0f;
            _bmgText.RelativePosition.X = 9.0f;
            _bmgText.RelativePosition.Y = -4.5f;
            _bmgText.RelativePosition.Z = 0.0f;
            SpriteManager.AddToLayer(_bmgText, GameSetting.UILayer);
            _bmgText.Visible = false;
            _bmgText.Name = "aud_bmg_text";

            SpriteManager.AddSprite(_seText);
            _seText.AttachTo(_bg, false);
            _seText.ScaleX = 6.0f;
            _seText.ScaleY = 1.0f;
            _seText.RelativePosition.X = 9.0f;
            _seText.RelativePosition.Y = -8.7f;
            _seText.RelativePosition.Z = 0.0f;
            SpriteManager.AddToLayer(_seText, GameSetting.UILayer);
            _seText.Visible = false;
            _seText.Name = "aud_se_text";

            // This SpriteManager overload adds the sprite straight to the UI layer, so no separate
            // AddToLayer call is made.
            _bmgBar = SpriteManager.AddSprite(_barTexture, GameSetting.UILayer);
            _bmgBar.AttachTo(_bg, false);
            _bmgBar.ScaleX = 11.4065f;
            _bmgBar.ScaleY = 2.065f;
            _bmgBar.RelativePosition.X = 9.0f;
            _bmgBar.RelativePosition.Y = -6.3f;
            _bmgBar.RelativePosition.Z = 0.0f;
            _bmgBar.Visible = false;
            _bmgBar.Name = "aud_bmg_bar";

            _seBar = SpriteManager.AddSprite(_barTexture, GameSetting.UILayer);
            _seBar.AttachTo(_bg, false);
            _seBar.ScaleX = 11.4065f;
            _seBar.ScaleY = 2.065f;
            _seBar.RelativePosition.X = 9.0f;
            _seBar.RelativePosition.Y = -10.5f;
            _seBar.RelativePosition.Z = 0.0f;
            _seBar.Visible = false;
            _seBar.Name = "aud_se_bar";

            _bmgMask = SpriteManager.AddSprite(_maskTexture, GameSetting.UILayer);
            // The mask is a child of its bar and sits 0.05 in front of it; the handle is placed
            // 0.1 in front, above the mask.
            _bmgMask.AttachTo(_bmgBar, false);
            _bmgMask.ScaleX = 9.8f;
            _bmgMask.ScaleY = 2.0f;
            _bmgMask.RelativePosition.X = 0.0f;
            _bmgMask.RelativePosition.Y = 0.0f;
            _bmgMask.RelativePosition.Z = 0.05f;
            _bmgMask.Visible = false;
            _bmgMask.Name = "aud_bmg_mask";

            _seMask = SpriteManager.AddSprite(_maskTexture, GameSetting.UILayer);
            _seMask.AttachTo(_seBar, false);
            _seMask.ScaleX = 9.8f;
            _seMask.ScaleY = 2.0f;
            _seMask.RelativePosition.X = 0.0f;
            _seMask.RelativePosition.Y = 0.0f;
            _seMask.RelativePosition.Z = 0.05f;
            _seMask.Visible = false;
            _seMask.Name = "aud_se_mask";

            _bmgScroller = new Button(_scrollerTexture, new Vector2(3.0f, 1.5f));
            _bmgScroller.AttachTo(_bmgBar, false);
            _bmgScroller.ScaleX = 4.0f;
            _bmgScroller.ScaleY = 2.0f;
            _bmgScroller.RelativePosition.X = 0.0f;
            _bmgScroller.RelativePosition.Y = 0.0f;
            _bmgScroller.RelativePosition.Z = 0.1f;
            // Additive color, so the Red/Green/Blue values set later add brightness to the handle
            // texture instead of multiplying it.
            _bmgScroller.ColorOperation = ColorOperation.Add;
            _bmgScroller.Red = 0.3f;
            _bmgScroller.Green = 0.3f;
            _bmgScroller.Blue = 0.3f;
            SpriteManager.AddToLayer(_bmgScroller, GameSetting.UILayer);
            _bmgScroller.Visible = false;
            _bmgScroller.Name = "aud_option_bmg_scroller";

            _seScroller = new Button(_scrollerTexture, new Vector2(3.0f, 1.5f));
            _seScroller.AttachTo(_seBar, false);
            _seScroller.ScaleX = 4.0f;
            _seScroller.ScaleY = 2.0f;
            _seScroller.RelativePosition.X = 0.0f;
            _seScroller.RelativePosition.Y = 0.0f;
            _seScroller.RelativePosition.Z = 0.1f;
            _seScroller.ColorOperation = ColorOperation.Add;
            _seScroller.Red = 0.3f;
            _seScroller.Green = 0.3f;
            _seScroller.Blue = 0.3f;
            SpriteManager.AddToLayer(_seScroller, GameSetting.UILayer);
            _seScroller.Visible = false;
            _seScroller.Name = "aud_option_se_scroller";

            size.X = 5.3f;
            size.Y = 1.5f;
            // size is reused for _ok after this constructor call.
            _cancel = new Button(_cancelTexture, ref size);
            _cancel.AttachTo(_bg, false);
            _cancel.ScaleX = 6.5f;
            _cancel.ScaleY = 2.5f;
            _cancel.RelativePosition.X = 11.8f;
            _cancel.RelativePosition.Y = -14.3f;
            _cancel.RelativePosition.Z = 0.0f;
            SpriteManager.AddToLayer(_cancel, GameSetting.UILayer);
            _cancel.Visible = false;
            _cancel.Name = "aud_option_cancel";

            size.X = 3.2f;
            size.Y = 1.5f;
            _ok = new Button(_okTexture, ref size);
            _ok.AttachTo(_bg, false);
            _ok.ScaleX = 4.0f;
            _ok.ScaleY = 2.5f;
            _ok.RelativePosition.X = 19.7f;
            _ok.RelativePosition.Y = -12.9f;
            _ok.RelativePosition.Z = 0.0f;
            SpriteManager.AddToLayer(_ok, GameSetting.UILayer);
            _ok.Visible = false;
            _ok.Name = "aud_option_ok";

            _active = false;
            _animating = false;
        }

        /// <summary>
        /// Only records the status; the host may keep calling PausedUpdate, which still runs the
        /// full Update.
        /// </summary>
        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Active;
        }

        /// <summary>
        /// Removes every sprite and button added in OnRegister. Show must not be called afterwards
        /// until OnRegister runs again.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Removed;
            SpriteManager.RemoveSprite(_bg);
            SpriteManager.RemoveSprite(_title);
            SpriteManager.RemoveSprite(_seScroller);
            SpriteManager.RemoveSprite(_bmgScroller);
            SpriteManager.RemoveSprite(_cancel);
            SpriteManager.RemoveSprite(_ok);
            SpriteManager.RemoveSprite(_bmgText);
            SpriteManager.RemoveSprite(_bmgBar);
            SpriteManager.RemoveSprite(_seText);
            SpriteManager.RemoveSprite(_seBar);
            SpriteManager.RemoveSprite(_bmgMask);
            SpriteManager.RemoveSprite(_seMask);

        }

        public void Update()
        {
            // During a slide no input is read. When the timer expires, _active tells which way the
            // slide went: false means it was coming in.
            if (_animating)
            {
                _showTime -= TimeManager.SecondDifference;
                if (_showTime <= 0.0f)
                {
                    _bg.RelativeXVelocity = 0.0f;
                    _animating = false;
                    if (!_active)
                    {
                        // Snaps to 6 because frame steps rarely sum to exactly 0.2 s.
                        _bg.RelativeX = 6.0f;
                        _active = true;
                    }
                    else
                    {
                        _bg.Visible = false;
                        _title.Visible = false;
                        _seScroller.Visible = false;
                        _bmgScroller.Visible = false;
                        _cancel.Visible = false;
                        _ok.Visible = false;

                        _bmgText.Visible = false;
                        _seText.Visible = false;
                        _bmgBar.Visible = false;
                        _seBar.Visible = false;
                        _bmgMask.Visible = false;
                        _seMask.Visible = false;
                        _active = false;
                    }
                }
            }
            else if (_active)
            {
                // The Cancel key is ignored while a drag is held. It exits without restoring the
                // snapshot or calling SavePreference, so live changes stay in GameSetting.
                if (InputControlBinder.KeyPushed(TrashmanControl.Cancel) && !_mouseHoldBMG && !_mouseHoldSE)
                {
                    OnExit();
                    AudioManager.PlaySound("ok");
                }
                else if (!ButtonMouseChecking())
                {
                    switch (_selectedRoll)
                    {
                        case 0:
                            if (_mouseHoldBMG)
                            {
                                if (InputControlBinder.KeyHold(TrashmanControl.MouseOk))
                                {
                                    // Mouse movement is converted at 50 / 9.8 volume per world
                                    // unit: starting at 40 and moving 1.96 units right gives 50.
                                    // The result is clamped to 0–100.
                                    _bmgVol = _scrollOri + (InputManager.Mouse.WorldXAt(_bmgScroller.Z) - _mouseOriX) / (9.8f / 50.0f);
                                    if (_bmgVol < 0.0f)
                                        _bmgVol = 0.0f;
                                    if (_bmgVol > 100.0f)
                                        _bmgVol = 100.0f;
                                    _bmgMask.RightTextureCoordinate = _bmgVol / 100.0f;
                                    _bmgMask.ScaleX = 9.8f / 100.0f * _bmgVol;
                                    _bmgMask.RelativeX = 9.8f / 100.0f * (_bmgVol - 100.0f);
                                    _bmgScroller.RelativeX = 9.8f / 50.0f * (_bmgVol - 50.0f);
                                    GameSetting.MaxBMGVolume = _bmgVol;
                                    // MediaPlayer.Volume takes 0–1, and dividing by 400 maps a
                                    // setting of 100 to 0.25 and 60 to 0.15.
                                    MediaPlayer.Volume = GameSetting.MaxBMGVolume / 400;
                                }
                                else
                                {
                                    // Releasing the button ends the drag and commits the last
                                    // value.
                                    _mouseHoldBMG = false;
                                    GameSetting.MaxBMGVolume = _bmgVol;
                                    MediaPlayer.Volume = GameSetting.MaxBMGVolume / 400;
                                }
                            }
                            else
                            {
                                // A drag starts only when the press lands on this row's handle;
                                // the starting mouse X and volume are stored for the offset math
                                // above.
                                if (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) &&
                                    _bmgScroller.CheckMouseHover())
                                {
                                    _mouseOriX = InputManager.Mouse.WorldXAt(_bmgScroller.Z);
                                    _scrollOri = _bmgVol;
                                    _mouseHoldBMG = true;
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Down))
                                {
                                    _seScroller.Red = 0.0f;
                                    _seScroller.Green = 0.0f;
                                    _seScroller.Blue = 0.0f;
                                    _bmgScroller.Red = 0.3f;
                                    _bmgScroller.Green = 0.3f;
                                    _bmgScroller.Blue = 0.3f;
                                    _selectedRoll = 1;
                                    AudioManager.PlaySound("cursor");
                                }
                                else if (InputControlBinder.KeyHold(TrashmanControl.Left))
                                {
                                    // Holding a direction moves the volume 40 per second, so a
                                    // full sweep from 100 to 0 takes 2.5 s.
                                    _bmgVol -= TimeManager.SecondDifference * 40.0f;
                                    if (_bmgVol < 0.0f)
                                        _bmgVol = 0.0f;
                                    _bmgMask.RightTextureCoordinate = _bmgVol / 100.0f;
                                    _bmgMask.ScaleX = 9.8f / 100.0f * _bmgVol;
                                    _bmgMask.RelativeX = 9.8f / 100.0f * (_bmgVol - 100.0f);
                                    _bmgScroller.RelativeX = 9.8f / 50.0f * (_bmgVol - 50.0f);
                                    GameSetting.MaxBMGVolume = _bmgVol;
                                    MediaPlayer.Volume = GameSetting.MaxBMGVolume / 400;
                                }
                                else if (InputControlBinder.KeyHold(TrashmanControl.Right))
                                {
                                    _bmgVol += TimeManager.SecondDifference * 40.0f;
                                    if (_bmgVol > 100.0f)
                                        _bmgVol = 100.0f;
                                    _bmgMask.RightTextureCoordinate = _bmgVol / 100.0f;
                                    _bmgMask.ScaleX = 9.8f / 100.0f * _bmgVol;
                                    _bmgMask.RelativeX = 9.8f / 100.0f * (_bmgVol - 100.0f);
                                    _bmgScroller.RelativeX = 9.8f / 50.0f * (_bmgVol - 50.0f);
                                    GameSetting.MaxBMGVolume = _bmgVol;
                                    MediaPlayer.Volume = GameSetting.MaxBMGVolume / 400;
                                }
                            }
                            break;
                        case 1:
                            if (_mouseHoldSE)
                            {
                                if (InputControlBinder.KeyHold(TrashmanControl.MouseOk))
                                {
                                    _seVol = _scrollOri + (InputManager.Mouse.WorldXAt(_seScroller.Z) - _mouseOriX) / (9.8f / 50.0f);
                                    if (_seVol < 0.0f)
                                        _seVol = 0.0f;
                                    if (_seVol > 100.0f)
                                        _seVol = 100.0f;
                                    _seMask.RightTextureCoordinate = _seVol / 100.0f;
                                    _seMask.ScaleX = 9.8f / 100.0f * _seVol;
                                    _seMask.RelativeX = 9.8f / 100.0f * (_seVol - 100.0f);
                                    _seScroller.RelativeX = 9.8f / 50.0f*(_seVol - 50.0f);
                                    GameSetting.MaxSEVolume = _seVol;
                                    // The SE setting is written to the audio engine as the raw
                                    // 0–100 value, and only once AudioManager is initialized.
                                    if (AudioManager.IsInitialized)
                                        AudioManager.GlobalVariables["Volume_FX"] = GameSetting.MaxSEVolume;
                                }
                                else
                                {
                                    _mouseHoldSE = false;
                                    GameSetting.MaxSEVolume = _seVol;
                                    if (AudioManager.IsInitialized)
                                        AudioManager.GlobalVariables["Volume_FX"] = GameSetting.MaxSEVolume;
                                    // Plays a sample on release so the new effect volume can be
                                    // heard.
                                    AudioManager.PlaySound("start");
                                }
                            }
                            else
                            {
                                if (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) &&
                                    _seScroller.CheckMouseHover())
                                {
                                    _mouseOriX = InputManager.Mouse.WorldXAt(_seScroller.Z);
                                    _scrollOri = _seVol;
                                    _mouseHoldSE = true;
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Up))
                                {
                                    _seScroller.Red = 0.3f;
                                    _seScroller.Green = 0.3f;
                                    _seScroller.Blue = 0.3f;
                                    _bmgScroller.Red = 0.0f;
                                    _bmgScroller.Green = 0.0f;
                                    _bmgScroller.Blue = 0.0f;
                                    _selectedRoll = 0;
                                    AudioManager.PlaySound("cursor");
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Down))
                                {
                                    _seScroller.Red = 0.3f;
                                    _seScroller.Green = 0.3f;
                                    _seScroller.Blue = 0.3f;
                                    _cancel.Alpha = 1.0f;
                                    _selectedRoll = 2;
                                    _selectedButton = _cancel;
                                    AudioManager.PlaySound("cursor");
                                }
                                else if (InputControlBinder.KeyHold(TrashmanControl.Left))
                                {
                                    _seVol -= TimeManager.SecondDifference * 40.0f;
                                    if (_seVol < 0.0f)
                                        _seVol = 0.0f;
                                    _seMask.RightTextureCoordinate = _seVol / 100.0f;
                                    _seMask.ScaleX = 9.8f / 100.0f * _seVol;
                                    _seMask.RelativeX = 9.8f / 100.0f * (_seVol - 100.0f);
                                    _seScroller.RelativeX = 9.8f / 50.0f * (_seVol - 50.0f);
                                    GameSetting.MaxSEVolume = _seVol;
                                    if (AudioManager.IsInitialized)
                                        AudioManager.GlobalVariables["Volume_FX"] = GameSetting.MaxSEVolume;
                                }
                                else if (InputControlBinder.KeyHold(TrashmanControl.Right))
                                {
                                    _seVol += TimeManager.SecondDifference * 40.0f;
                                    if (_seVol > 100.0f)
                                        _seVol = 100.0f;
                                    _seMask.RightTextureCoordinate = _seVol / 100.0f;
                                    _seMask.ScaleX = 9.8f / 100.0f * _seVol;
                                    _seMask.RelativeX = 9.8f / 100.0f * (_seVol - 100.0f);
                                    _seScroller.RelativeX = 9.8f / 50.0f * (_seVol - 50.0f);
                                    GameSetting.MaxSEVolume = _seVol;
                                    if (AudioManager.IsInitialized)
                                        AudioManager.GlobalVariables["Volume_FX"] = GameSetting.MaxSEVolume;
                                }
                            }
                            break;
                        case 2:
                            // Up returns to the SE row and dims both buttons. Ok, or a mouse click
                            // over the focused button, confirms it.
                            if (InputControlBinder.KeyPushed(TrashmanControl.Up))
                            {
                                _seScroller.Red = 0.0f;
                                _seScroller.Green = 0.0f;
                                _seScroller.Blue = 0.0f;
                                _cancel.Alpha = 0.5f;
                                _ok.Alpha = 0.5f;
                                _selectedRoll = 1;
                                AudioManager.PlaySound("cursor");
                            }
                            else if (_selectedButton.Equals(_cancel))
                            {
                                if (InputControlBinder.KeyPushed(TrashmanControl.Ok) ||
                                    (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && _cancel.CheckMouseHover()))
                                {
                                    // Writes back the values captured by Show to GameSetting and
                                    // both outputs, then saves and exits.
                                    GameSetting.MaxBMGVolume = _savedBGMVol;
                                    MediaPlayer.Volume = GameSetting.MaxBMGVolume / 400;
                                    GameSetting.MaxSEVolume = _savedSEVol;
                                    if (AudioManager.IsInitialized)
                                        AudioManager.GlobalVariables["Volume_FX"] = GameSetting.MaxSEVolume;
                                    GameSetting.SavePreference();
                                    OnExit();
                                    AudioManager.PlaySound("ok");
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Right))
                                {
                                    _cancel.Alpha = 0.5f;
                                    _ok.Alpha = 1.0f;
                                    _selectedButton = _ok;
                                    AudioManager.PlaySound("cursor");
                                }
                            }
                            else
                            {
                                if (InputControlBinder.KeyPushed(TrashmanControl.Ok) ||
                                    (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && _ok.CheckMouseHover()))
                                {
                                    // The volumes were already written during editing, so OK only
                                    // saves and exits.
                                    GameSetting.SavePreference();
                                    OnExit();
                                    AudioManager.PlaySound("ok");
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Left))
                                {
                                    _ok.Alpha = 0.5f;
                                    _cancel.Alpha = 1.0f;
                                    _selectedButton = _cancel;
                                    AudioManager.PlaySound("cursor");
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the panel stay usable while its process is paused.
        /// </summary>
        public void PausedUpdate()
        {
            Update();
        }

        private bool _lastFrameKeyRightLeftHold = false;

        /// <summary>
        /// Moves focus to whatever the mouse now covers, but only on frames where the mouse moved.
        /// Returns true when focus changed, so Update skips its row handling that frame; hovering
        /// the already-focused element returns false, which lets drags continue.
        /// </summary>
        private bool ButtonMouseChecking()
        {
            if (InputManager.Mouse.XChange != 0 || InputManager.Mouse.YChange != 0)
            {
                if (_selectedRoll != 0 && _bmgScroller.CheckMouseHover())
                {
                    _seScroller.Red = 0.3f;
                    _seScroller.Green = 0.3f;
                    _seScroller.Blue = 0.3f;
                    _bmgScroller.Red = 0.0f;
                    _bmgScroller.Green = 0.0f;
                    _bmgScroller.Blue = 0.0f;
                    _cancel.Alpha = 0.5f;
                    _ok.Alpha = 0.5f;
                    _selectedRoll = 0;
                    AudioManager.PlaySound("cursor");
                    return true;
                }
                else if (_selectedRoll != 1 && _seScroller.CheckMouseHover())
                {
                    _seScroller.Red = 0.0f;
                    _seScroller.Green = 0.0f;
                    _seScroller.Blue = 0.0f;
                    _bmgScroller.Red = 0.3f;
                    _bmgScroller.Green = 0.3f;
                    _bmgScroller.Blue = 0.3f;
                    _cancel.Alpha = 0.5f;
                    _ok.Alpha = 0.5f;
                    _selectedRoll = 1;
                    AudioManager.PlaySound("cursor");
                    return true;
                }
                // The short-circuit on _selectedRoll avoids reading _selectedButton before row 2
                // has ever set it.
                if (_selectedRoll != 2 || !_selectedButton.Equals(_cancel))
                {
                    if (_cancel.CheckMouseHover())
                    {
                        _seScroller.Red = 0.3f;
                        _seScroller.Green = 0.3f;
                        _seScroller.Blue = 0.3f;
                        _bmgScroller.Red = 0.3f;
                        _bmgScroller.Green = 0.3f;
                        _bmgScroller.Blue = 0.3f;
                        _cancel.Alpha = 1.0f;
                        _ok.Alpha = 0.5f;
                        _selectedRoll = 2;
                        _selectedButton = _cancel;
                        AudioManager.PlaySound("cursor");
                        return true;

                    }

                }
                if (_selectedRoll != 2 || !_selectedButton.Equals(_ok))
                {
                    if (_ok.CheckMouseHover())
                    {
                        _seScroller.Red = 0.3f;
                        _seScroller.Green = 0.3f;
                        _seScroller.Blue = 0.3f;
                        _bmgScroller.Red = 0.3f;
                        _bmgScroller.Green = 0.3f;
                        _bmgScroller.Blue = 0.3f;
                        _cancel.Alpha = 0.5f;
                        _ok.Alpha = 1.0f;
                        _selectedRoll = 2;
                        _selectedButton = _ok;
                        AudioManager.PlaySound("cursor");
                        return true;
                    }
                }
            }
            else
            {
                // A still mouse never changes focus, so keyboard navigation is not overridden.
                return false;
            }
            return false;
        }

    }
}
