using System;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Audio;
using Trashman.Spirit;

namespace Trashman.UI
{
    /// <summary>
    /// Graphic options: the resolution, one of GameSetting.SupportedResolution, and full screen.
    /// OK applies them to the graphics device and saves them with the preferences; Cancel leaves
    /// the settings as they were.
    /// </summary>
    public class GraphicOptionUI : PopupUI
    {
        private int _resolution;
        private bool _fullScreen;

        private GraphicOptionUI()
            : base("Graphic", 2, @"Content/GUI/CTL/popup_btn_cancel", @"Content/GUI/CTL/popup_btn_ok")
        {
        }

        private static GraphicOptionUI _instance;
        public static GraphicOptionUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GraphicOptionUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show(bool inGame, GraphicOptionExitEventHandler onExit)
        {
            Open(inGame, onExit == null ? null : new Action(onExit));
        }

        protected override void OnShow()
        {
            // A size read from config.ini that is not in the list starts the choice at the first.
            _resolution = GameSetting.SupportedResolution.FindIndex(
                r => r.Width == GameSetting.Width && r.Height == GameSetting.Height);
            if (_resolution < 0)
                _resolution = 0;
            _fullScreen = GameSetting.FullScreen;
        }

        protected override int ItemCount
        {
            get { return 2; }
        }

        protected override string ItemText(int item)
        {
            if (item == 0)
            {
                Resolution resolution = GameSetting.SupportedResolution[_resolution];
                return "Resolution  < " + resolution.Width + " x " + resolution.Height + " >";
            }
            return "Full screen  < " + (_fullScreen ? "On" : "Off") + " >";
        }

        protected override void ItemInput(int item)
        {
            int step = InputControlBinder.KeyPushed(TrashmanControl.Left) ? -1 :
                InputControlBinder.KeyPushed(TrashmanControl.Right) ? 1 : 0;
            if (step != 0)
            {
                if (item == 0)
                {
                    int count = GameSetting.SupportedResolution.Count;
                    _resolution = (_resolution + step + count) % count;
                }
                else
                {
                    _fullScreen = !_fullScreen;
                }
                AudioManager.PlaySound("cursor");
                Refresh();
            }
        }

        protected override void ButtonPushed(int button)
        {
            if (button == 1)
            {
                Resolution resolution = GameSetting.SupportedResolution[_resolution];
                GameSetting.Width = resolution.Width;
                GameSetting.Height = resolution.Height;
                GameSetting.FullScreen = _fullScreen;
                Apply();
                GameSetting.SavePreference();
            }
            Exit();
        }

        /// <summary>
        /// Hands the settings to the game's graphics device manager, which resizes the back buffer
        /// and the window at once, and fits the camera to the new shape.
        /// </summary>
        private static void Apply()
        {
            GraphicsDeviceManager graphics = (GraphicsDeviceManager)FlatRedBallServices.Game.Services.GetService(typeof(IGraphicsDeviceManager));
            graphics.PreferredBackBufferWidth = GameSetting.Width;
            graphics.PreferredBackBufferHeight = GameSetting.Height;
            graphics.IsFullScreen = GameSetting.FullScreen;
            graphics.ApplyChanges();
            GameSetting.ActiveCamera.AspectRatio = (float)GameSetting.Width / GameSetting.Height;
        }
    }
}
