/*
 * Runs a pop-up panel with three buttons (share, page, back) that slides in from the right over
 * 0.2 seconds and slides back out again. GetInstance hands out one shared object. OnRegister
 * builds the buttons and puts every sprite on the UI layer, so it has to run before Show. Show and
 * Hide only start a slide; Update finishes it, flips _active, and once the panel is open reads
 * keyboard, pad and mouse input to move the highlight or act. The back button and the cancel key
 * fire OnExit, which Show wires to Hide followed by the caller's handler.
 */
using Microsoft.Xna.Framework;

using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Input;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Graphics;
using System.Diagnostics;
using X10.Trashman.AssetLoader.Content.GUI.CTL;

using X10.FRB;

namespace Trashman.UI
{
    /// <summary>
    /// Implements IProcessable so the panel is driven through OnRegister, OnPause, OnResume,
    /// OnRemove and Update; _status only records which of those calls came last.
    /// </summary>
    public class FacebookUI : IProcessable
    {
        private int _processID;
        private ProcessStatus _status;

        Sprite _head;
        /// <summary>
        /// The title and the three buttons are attached to _bg, so moving _bg during a slide
        /// carries all of them along.
        /// </summary>
        Sprite _bg;
        Button _share;
        Button _page;
        Button _back;

        /// <summary>
        /// True from the end of the show slide until the end of the hide slide; Update reads it to
        /// tell which slide just finished.
        /// </summary>
        bool _active;
        /// <summary>
        /// While true, Update only advances the slide and reads no input.
        /// </summary>
        bool _animating;
        /// <summary>
        /// Seconds left in the current slide; at 400 units per second over 0.2 seconds the panel
        /// travels 80 units.
        /// </summary>
        float _showTime;
        
        /// <summary>
        /// Highlighted button: 0 share, 1 page, 2 back. The highlighted one has Alpha 1 and the
        /// others 0.5.
        /// </summary>
        private int _selected;

        public int ProcessID
        {
            get
            {
                return _processID;
            }
        }

        public ProcessStatus Status
        {
            get
            {
                return _status;
            }
        }

        public bool Active
        {
            get 
            { 
                return _active; 
            }
        }

        /// <summary>
        /// Show replaces this handler list each time, so only the latest caller is notified.
        /// </summary>
        public event AudioOptionExitEventHandler OnExit;

        /// <summary>
        /// Private so instances come only from GetInstance; the textures load here, but the sprites
        /// join a layer only in OnRegister.
        /// </summary>
        private FacebookUI()
        {
            #region init variables

            _bg = new Sprite();
            _bg.Texture = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Content/GUI/CTL/popup_circle_bg");

            _head = new Sprite();
            _head.Texture = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Content/GUI/CTL/fb_head");

            #endregion
        }

        private static FacebookUI _instance;
        public static FacebookUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new FacebookUI();
            }

            return _instance;
        }

        /// <summary>
        /// Only drops the cached reference; the sprites stay in the SpriteManager until OnRemove
        /// takes them out.
        /// </summary>
        public static void DeleteInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Starts the slide in. It is ignored while the panel is open, and also during the hide
        /// slide, because _active is still true then.
        /// </summary>
        public void Show(AudioOptionExitEventHandler onExit)
        {
            // prevent show animation twice
            if (!_active)
            {
                #region set properties

                _animating = true;
                _showTime = 0.2f;

                // Starts 80 units right of the resting spot: 6 + 80 = 86, and 86 - 400 × 0.2 = 6,
                // after which Update snaps it to its final X.
                _bg.RelativePosition = new Vector3(6 + (GameSetting.WideScreenMode ? 80 : 80), -1 - (GameSetting.WideScreenMode ? 7 : 7), -60);
                _bg.RelativeXVelocity = -400;
                _bg.Visible = true;

                // head
                _head.Visible = true;

                // share
                _share.Visible = true;

                // page
                _page.Visible = true;

                // back
                _back.Visible = true;
                // Each time OnExit fires, Hide runs first and then the caller's handler.
                OnExit = new AudioOptionExitEventHandler(Hide);
                OnExit += onExit;

                // Share starts highlighted to match _selected = 0 below.
                _share.Alpha = 1;
                _page.Alpha = 0.5f;
                _back.Alpha = 0.5f;

                _selected = 0;
                #endregion
            }
        }

        /// <summary>
        /// Starts the slide out and is ignored unless the panel is open. _active stays true until
        /// Update ends the slide, which tells Update to hide the sprites.
        /// </summary>
        public void Hide()
        {
            // prevent hide animation twice
            if (_active)
            {
                // enable animation
                _animating = true;

                // reset hide time
                _showTime = 0.2f;

                // Moves right at 400 units per second, so the panel travels 80 units during the
                // 0.2 second slide.
                _bg.RelativeXVelocity = 0 + 400;
            }
        }

        /// <summary>
        /// Builds the layout. The background is attached to the camera so the panel stays fixed on
        /// screen, and the head and buttons are attached to the background at positions relative to
        /// it. Everything starts hidden.
        /// </summary>
        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            Vector2 buttonSize = Vector2.Zero;

            #region add to manager

            SpriteManager.AddToLayer(_bg, GameSetting.UILayer);
            _bg.AttachTo(GameSetting.ActiveCamera, false);
            _bg.ScaleX = 6;
            _bg.ScaleY = 6;
            // The resting X is 6 on wide screens and 12 otherwise; Update uses the same formula at
            // the end of the show slide.
            _bg.RelativePosition.X = 6 + (GameSetting.WideScreenMode ? 0 : 6);
            _bg.RelativePosition.Y = -1 - (GameSetting.WideScreenMode ? 7 : 7);
            _bg.RelativePosition.Z = -60;
            _bg.Visible = false;
            _bg.Name = "fb_bg";

            SpriteManager.AddToLayer(_head, GameSetting.UILayer);
            _head.AttachTo(_bg, false);
            _head.ScaleX = 10;
            _head.ScaleY = 2;
            _head.RelativePosition.X = 7.8f;
            _head.RelativePosition.Y = 3.7f;
            _head.RelativePosition.Z = 0;
            _head.Visible = false;
            _head.Name = "fb_title";

            #region share button

            // buttonSize is passed by ref to each Button. Share and page use 8 by 1.6, and the
            // back button uses 5 by 1.5.
            buttonSize.X = 8;
            buttonSize.Y = 1.6f;

            _share = new Button("Content/GUI/CTL/fb_share", ref buttonSize);
            _share.AttachTo(_bg, false);
            _share.ScaleX = 11;
            _share.ScaleY = 3;
            _share.RelativePosition.X = 7.5f;
            _share.RelativePosition.Y = 0.2f;
            _share.RelativePosition.Z = 0;
            SpriteManager.AddToLayer(_share, GameSetting.UILayer);
            _share.Visible = false;
            _share.Name = "fb_share";

            #endregion

            #region page button

            _page = new Button("Content/GUI/CTL/fb_page", ref buttonSize);
            _page.AttachTo(_bg, false);
            _page.ScaleX = 11;
            _page.ScaleY = 3;
            _page.RelativePosition.X = 7.5f;
            _page.RelativePosition.Y = -3.7f;
            _page.RelativePosition.Z = 0;
            SpriteManager.AddToLayer(_page, GameSetting.UILayer);
            _page.Visible = false;
            _page.Name = "fb_page";

            #endregion

            #region back button

            buttonSize.X = 5;
            buttonSize.Y = 1.5f;

            _back = new Button("Content/GUI/CTL/PLF_btn_back", ref buttonSize);
            _back.AttachTo(_bg, false);
            _back.ScaleX = 6.8f;
            _back.ScaleY = 2.4f;
            _back.RelativePosition.X = 10.4f;
            _back.RelativePosition.Y = -7.6f;
            _back.RelativePosition.Z = 0;
            SpriteManager.AddToLayer(_back, GameSetting.UILayer);
            _back.Visible = false;
            _back.Name = "fb_back";

            #endregion

            #endregion
            
            // A fresh registration always begins closed and idle.
            _active = false;
            _animating = false;
        }

        public void OnPause()
        {
            _status = ProcessStatus.Pause;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Running;
        }

        /// <summary>
        /// Removes all five sprites. The cached instance is kept, so DeleteInstance is needed
        /// before GetInstance will build a new one.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Delete;

            #region remove sprite

            SpriteManager.RemoveSprite(_bg);
            SpriteManager.RemoveSprite(_head);
            SpriteManager.RemoveSprite(_share);
            SpriteManager.RemoveSprite(_page);
            SpriteManager.RemoveSprite(_back);
            
            #endregion
        }

        /// <summary>
        /// Each frame either advances a running slide or, when the panel is open and idle, handles
        /// input; input is never read during a slide.
        /// </summary>
        public void Update()
        {
            // show/hide animation
            if (_animating)
            {
                // SecondDifference is the frame time in seconds, so this counts down real time.
                _showTime -= TimeManager.SecondDifference;

                // end of animation
                if (_showTime <= 0)
                {
                    // Velocity is zeroed first so the panel stops wherever the slide ended.
                    _bg.RelativeXVelocity = 0;
                    _animating = false;

                    // end hide animation
                    if (_active)
                    {
                        _bg.Visible = false;

                        // head
                        _head.Visible = false;

                        // share
                        _share.Visible = false;

                        // page
                        _page.Visible = false;

                        // back
                        _back.Visible = false;

                        _active = false;
                    }
                    // end show animation
                    else
                    {
                        // Snaps to the resting X, removing any drift when the last frame carried
                        // the slide past 0.2 seconds.
                        _bg.RelativeX = 6 + (GameSetting.WideScreenMode ? 0 : 6);

                        _active = true;
                    }
                }
            }
            // active
            else if (_active)
            {
                // exit share image
                if (InputControlBinder.KeyPushed(TrashmanControl.Cancel))
                {
                    // OnExit calls Hide, then the handler passed to Show.
                    OnExit();
                    AudioManager.PlaySound("ok");
                }
                else
                {
                    // If the mouse has just moved onto a different button, that frame only changes
                    // the highlight and no key is read.
                    if (!ButtonMouseChecking())
                    {
                        switch (_selected)
                        {
                            // share button
                            case 0:
                                // The mouse confirm only counts while the pointer is over this
                                // button; the keyboard confirm acts on the highlighted button
                                // wherever the mouse is.
                                if (InputControlBinder.KeyPushed(TrashmanControl.Ok) || (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && _share.CheckMouseHover()))
                                {
                                    AudioManager.PlaySound("ok");

                                    // check facebook achievement
                                    Profile.Achievement.Data[23].CurrentCount = 1;
                                    // Records the share in the achievement data and saves it
                                    // before the share page opens.
                                    Profile.Achievement.SaveData();

                                    // UseShellExecute hands the address to the operating system,
                                    // which opens it with the default handler; return skips the
                                    // rest of this frame.
                                    Process.Start(new ProcessStartInfo("http://facebook.com/share.php?u=http://game.example/fbshare") { UseShellExecute = true });
                                    return;
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Down))
                                {
                                    // Down from share moves to page. There is no Up from share and
                                    // no Down from back, so the highlight stops at both ends.
                                    _share.Alpha = 0.5f;
                                    _page.Alpha = 1;
                                    _selected = 1;
                                }
                                break;

                            # region FB page button
                            case 1:
                                if (InputControlBinder.KeyPushed(TrashmanControl.Ok) || (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && _page.CheckMouseHover()))
                                {
                                    AudioManager.PlaySound("ok");
                                    Process.Start(new ProcessStartInfo("http://facebook.com/examplestudio") { UseShellExecute = true });
                                    return;
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Up))
                                {
                                    _page.Alpha = 0.5f;
                                    _share.Alpha = 1;
                                    _selected = 0;
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Down))
                                {
                                    _page.Alpha = 0.5f;
                                    _back.Alpha = 1;
                                    _selected = 2;
                                }
                                break;
                            #endregion

                            # region back button
                            case 2:
                                if (InputControlBinder.KeyPushed(TrashmanControl.Ok) || (InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && _back.CheckMouseHover()))
                                {
                                    // Same path as the cancel key: Hide, then the caller's
                                    // handler.
                                    OnExit();
                                    AudioManager.PlaySound("ok");
                                }
                                else if (InputControlBinder.KeyPushed(TrashmanControl.Up))
                                {
                                    _page.Alpha = 1;
                                    _back.Alpha = 0.5f;
                                    _selected = 1;
                                }
                                break;
                            # endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full Update, so the panel keeps animating and accepting input while its process
        /// is paused.
        /// </summary>
        public void PausedUpdate()
        {
            Update();
        }
        
        /// <summary>
        /// Moves the highlight to the button under the mouse, but only on frames where the mouse
        /// moved and only if that button is not already highlighted. It returns true when it
        /// changed the highlight, which makes Update skip key handling for that frame. Hovering
        /// over the already highlighted button returns false, so a click still goes through.
        /// </summary>
        private bool ButtonMouseChecking()
        {
            // check mouse position
            if (InputManager.Mouse.XChange != 0 || InputManager.Mouse.YChange != 0)
            {
                // Checked in the order share, page, back; the first hovered button that differs
                // from the current one wins.
                if (_selected != 0 && _share.CheckMouseHover())
                {
                    _share.Alpha = 1;
                    _page.Alpha = 0.5f;
                    _back.Alpha = 0.5f;
                    _selected = 0;
                    return true;
                }
                else if (_selected != 1 && _page.CheckMouseHover())
                {
                    _share.Alpha = 0.5f;
                    _page.Alpha = 1;
                    _back.Alpha = 0.5f;
                    _selected = 1;
                    return true;
                }
                else if (_selected != 2 && _back.CheckMouseHover())
                {
                    _share.Alpha = 0.5f;
                    _page.Alpha = 0.5f;
                    _back.Alpha = 1;
                    _selected = 2;
                    return true;
                }
            }

            return false;
        }
    }
}
