/*
 * Shows an on-screen prompt for a finishing move and reports whether the player pressed in time.
 * Show picks one of three looks: a gamepad button, a keyboard keycap with the key name, or a mouse
 * with one button lit. It also starts a countdown. Update counts the time down and calls the
 * failure callback when it runs out. It calls the success callback once FinishingMoveKeyPushed
 * reports a press for a Push move, or after the set number of presses for a Rush move. Hide,
 * ForceSuccess and OnPause switch the visuals off, and OnResume switches back on the look that
 * matches the input at that moment.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math;
using X10.Trashman.AssetLoader.Content.GUI.CTL;
using X10.FRB;
using Microsoft.Xna.Framework.Graphics;

namespace Trashman.UI
{
    public class FinishingButtonUI : IProcessable
    {
        /// <summary>
        /// Keyed by gamepad button name, or by key_large and key_small for keycaps. Show reads it
        /// with the indexer, so a missing key throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, Texture2D> ButtonTexture = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Show overwrites both instead of adding to them, so only the current prompt's callbacks
        /// fire.
        /// </summary>
        private event FinishingMoveResult _onSuccess;
        private event FinishingMoveResult _onFail;

        private int _processID;
        private ProcessStatus _status;

        private SpriteRig _button;
        private SpriteRig _mouse;

        private Text _key;
        private Sprite _mouseButton;

        private FinishMoveType _type;
        /// <summary>
        /// Presses still needed for a Rush move.
        /// </summary>
        private int _rushCount;
        /// <summary>
        /// Seconds left on the prompt; at zero or below, no countdown runs.
        /// </summary>
        private float _showTime;
        private bool _showing;
        /// <summary>
        /// True for the keyboard look and false for the mouse look; OnResume uses it to choose what
        /// to show again. The gamepad branch leaves it unchanged.
        /// </summary>
        private bool _keyboardOrMouse;

        public int ProcessID { get { return _processID; } }

        public ProcessStatus Status { get { return _status; } }

        public bool Showing { get { return _showing; } }

        private static FinishingButtonUI _instance;
        public static FinishingButtonUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new FinishingButtonUI();
            }

            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Loads both sprite rigs and the key text; none of them is added to a manager until
        /// OnRegister.
        /// </summary>
        public FinishingButtonUI()
        {
            // init button
            _button = new Spritefinishing_button().ParseSpriteRig("Global");

            // init mouse
            _mouse = new SpriteINS_mouse().ParseSpriteRig("Global");

            // init key
            _key = new Text(GameSetting.CaptionFont);
            _key.ColorOperation = ColorOperation.Modulate;
        }

        public void Show(ControlMenuItem input, TrashmanControl control, FinishMoveType type, FinishingMoveResult onSuccess, FinishingMoveResult onFail, float timeLimit)
        {
            // Rush moves need five presses by default.
            Show(input, control, type, onSuccess, onFail, timeLimit, 5);
        }

        /// <summary>
        /// A connected gamepad wins even if the menu item has keyboard input; otherwise the primary
        /// input chooses between keycap and mouse. Each look is attached to the camera 10 units
        /// below the centre, so it follows the view.
        /// </summary>
        public void Show(ControlMenuItem input, TrashmanControl control, FinishMoveType type, FinishingMoveResult onSuccess, FinishingMoveResult onFail, float timeLimit, int rushCount)
        {
            _type = type;
            _showing = true;
            _showTime = timeLimit;
            InputControlBinder.CurrentFinishingMoveControl = control;
            
            // init count for rush
            _rushCount = rushCount;

            if (InputControlBinder.Xbox360GamePadConnected)
            {
                _button.BodySprites.Visible = true;

                _button.Root.AttachTo(GameSetting.ActiveCamera, false);

                _button.Root.RelativePosition.X = 0;
                _button.Root.RelativePosition.Y = -10;
                _button.Root.RelativePosition.Z = -50;

                _button.SetPose(_type == FinishMoveType.Push ? "Push" : "Rush", 0);

                // The first body sprite's texture becomes this button's icon, looked up by its
                // gamepad name.
                _button.BodySprites[0].Texture = ButtonTexture[input.Xbox360Input.GetName()];
            }
            else if (input.PrimaryInput is KeyboardButtonInput)
            {
                string key;

                // IsSpecialKey also outputs the label to print. Special keys get the wide keycap
                // and the _l poses.
                bool isSpecialKey = (input.PrimaryInput as KeyboardButtonInput).IsSpecialKey(out key);

                _button.BodySprites.Visible = true;

                _button.Root.AttachTo(GameSetting.ActiveCamera, false);

                _button.Root.RelativePosition.X = 0;
                _button.Root.RelativePosition.Y = -10;
                _button.Root.RelativePosition.Z = -50;

                _button.BodySprites[0].Texture = ButtonTexture[isSpecialKey ? "key_large" : "key_small"];

                if (type == FinishMoveType.Push)
                {
                    _button.SetPose(isSpecialKey ? "Push_l" : "Push", 0);
                }
                else
                {
                    _button.SetPose(isSpecialKey ? "Rush_l" : "Rush", 0);
                }

                _key.DisplayText = key.ToLower();

                _key.Visible = true;

                _keyboardOrMouse = true;
            }
            else
            {
                _mouse.BodySprites.Visible = true;

                _mouse.Root.AttachTo(GameSetting.ActiveCamera, false);

                _mouse.Root.RelativePosition.X = 0;
                _mouse.Root.RelativePosition.Y = -10;
                _mouse.Root.RelativePosition.Z = -80;

                // Any non-keyboard input that is not a MouseButtonInput is treated as the middle
                // button.
                if (input.PrimaryInput is MouseButtonInput)
                {
                    _mouse.SetPose(input.PrimaryInput.GetName(), 0);

                    if (input.PrimaryInput.GetName() == "LeftButton")
                    {
                        _mouseButton = _mouse.BodySprites.FindByName("L_button_b");
                    }
                    else
                    {
                        _mouseButton = _mouse.BodySprites.FindByName("R_button_b");
                    }
                }
                else // middle button
                {
                    _mouse.SetPose("MiddleButton", 0);

                    _mouseButton = _mouse.BodySprites.FindByName("Middle_button_b");
                }

                // Modulate2X with 200 per channel lights the pressed button on the mouse picture;
                // Hide sets it back.
                _mouseButton.ColorOperation = ColorOperation.Modulate2X;
                _mouseButton.Red = 200;
                _mouseButton.Green = 200;
                _mouseButton.Blue = 200;

                _keyboardOrMouse = false;
            }

            // onSuccess is required. onFail may be null, in which case a timeout only hides the
            // prompt.
            _onSuccess = onSuccess.Invoke;
            _onFail = onFail == null ? null : new FinishingMoveResult(onFail.Invoke);
        }

        /// <summary>
        /// Clears CurrentFinishingMoveControl, hides and detaches every visual, and restores the
        /// lit mouse button's colour.
        /// </summary>
        public void Hide()
        {
            InputControlBinder.CurrentFinishingMoveControl = TrashmanControl.None;

            // button
            _button.Visible = false;
            _button.Root.Detach();

            // mouse
            _mouse.Visible = false;
            _mouse.Root.Detach();

            // mouse button
            if (_mouseButton != null)
            {
                _mouseButton.ColorOperation = ColorOperation.None;
                _mouseButton.Red = 0;
                _mouseButton.Green = 0;
                _mouseButton.Blue = 0;
            }

            _key.Visible = false;

            _showing = false;
        }

        /// <summary>
        /// Ends the prompt as a success without a press; the rush count is zeroed first.
        /// </summary>
        public void ForceSuccess()
        {
            _rushCount = 0;

            Hide();

            _onSuccess();
        }

        /// <summary>
        /// Adds both rigs and the key text to the UI layer, all hidden. The text is attached to the
        /// button rig's root, centred and slightly in front at Z 0.1, so it stays on the keycap as
        /// the rig moves.
        /// </summary>
        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            // button
            SpriteManager.AddSpriteRig(_button);
            SpriteManager.AddToLayer(_button.BodySprites, GameSetting.UILayer);
            _button.Visible = false;

            // mouse
            SpriteManager.AddSpriteRig(_mouse);
            SpriteManager.AddToLayer(_mouse.BodySprites, GameSetting.UILayer);
            _mouse.Visible = false;

            // key
            TextManager.AddText(_key, GameSetting.UILayer);
            _key.Visible = false;
            _key.AttachTo(_button.Root, false);
            _key.RelativeZ = 0.1f;
            _key.HorizontalAlignment = HorizontalAlignment.Center;
            _key.VerticalAlignment = VerticalAlignment.Center;

            _showing = false;
        }


        /// <summary>
        /// Hides every visual but keeps _showing and _showTime. PausedUpdate counts no time, so the
        /// countdown stops while paused.
        /// </summary>
        public void OnPause()
        {
            _status = ProcessStatus.Pause;

            _button.Visible = false;
            _mouse.Visible = false;
            _key.Visible = false;
        }

        /// <summary>
        /// Checks the gamepad again now, so connecting or removing a pad during the pause changes
        /// which look comes back.
        /// </summary>
        public void OnResume()
        {
            _status = ProcessStatus.Running;

            if(_showing)
            {
                if (InputControlBinder.Xbox360GamePadConnected)
                {
                    _button.BodySprites.Visible = true;
                }
                else if (_keyboardOrMouse)
                {
                    _button.BodySprites.Visible = true;
                    _key.Visible = true;
                }
                else
                {
                    _mouse.BodySprites.Visible = true;
                }
            }
        }

        /// <summary>
        /// Also clears the static instance, so the next GetInstance builds a fresh object.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Delete;

            // reset binder
            InputControlBinder.CurrentFinishingMoveControl = TrashmanControl.None;

            // uninit
            _instance = null;

            _button.Destroy();
            _mouse.Destroy();

            TextManager.RemoveText(_key);
        }

        /// <summary>
        /// In a given frame, the timeout check runs before the press check.
        /// </summary>
        public void Update()
        {
            if (_showing)
            {
                // check time is out
                if (_showTime > 0)
                {
                    _showTime -= TimeManager.SecondDifference;

                    // finishing move time up
                    if (_showTime <= 0)
                    {
                        Hide();

                        if (_onFail != null)
                        {
                            _onFail();
                        }
                    }
                }

                // check key or button pushed
                if (InputControlBinder.FinishingMoveKeyPushed())
                {
                    if (_type == FinishMoveType.Push)
                    {
                        Hide();

                        _onSuccess();
                    }
                    else
                    {
                        // Decrements before comparing: with rushCount 5, the fifth press succeeds.
                        // A starting count of 0 or less goes negative and never equals 0, leaving
                        // only the timeout or ForceSuccess to end the prompt.
                        if(--_rushCount == 0)
                        {
                            Hide();

                            _onSuccess();
                        }
                    }
                }

                // adjust size when showing 
                if(_key.Visible)
                {
                    // Keeps the key text sized to the keycap as its pose animates: a ScaleY of 2.5
                    // gives a text scale of 1.
                    _key.Scale = _button.BodySprites[0].ScaleY / 2.5f;
                    _key.Spacing = _key.Scale;
                }
            }

            // update firstly for ready checking
            _mouse.Manage();
            _button.Manage();
        }

        /// <summary>
        /// Poses keep animating while paused, but no time is counted and no press is read.
        /// </summary>
        public void PausedUpdate()
        {
            // update firstly for ready checking
            _mouse.Manage();
            _button.Manage();
        }
    }
}
