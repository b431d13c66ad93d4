/*
 * Edits a working copy of the vibration setting inside the shared popup and writes it back only
 * when button 1 is pushed.
 */
using System;
using FlatRedBall.Audio;

namespace Trashman.UI
{
    /// <summary>
    /// Gameplay options: the gamepad vibration. OK saves it with the preferences; Cancel leaves it
    /// as it was.
    /// </summary>
    public class GameplayOptionUI : PopupUI
    {
        /// <summary>
        /// Working copy, loaded from GameSetting in OnShow and dropped unless it is saved.
        /// </summary>
        private bool _vibration;

        /// <summary>
        /// The cancel and ok button images are passed in that order, and ButtonPushed treats button
        /// 1 as the one that saves.
        /// </summary>
        private GameplayOptionUI()
            : base("Gameplay", 1, @"Content/GUI/CTL/popup_btn_cancel", @"Content/GUI/CTL/popup_btn_ok")
        {
        }

        private static GameplayOptionUI _instance;
        public static GameplayOptionUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GameplayOptionUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show(bool inGame, GameplayOptionExitEventHandler onExit)
        {
            // A null handler stays null; any other handler is wrapped as an Action for the base
            // popup.
            Open(inGame, onExit == null ? null : new Action(onExit));
        }

        protected override void OnShow()
        {
            _vibration = GameSetting.Vibration;
        }

        protected override int ItemCount
        {
            get { return 1; }
        }

        protected override string ItemText(int item)
        {
            return "Vibration  < " + (_vibration ? "On" : "Off") + " >";
        }

        protected override void ItemInput(int item)
        {
            if (InputControlBinder.KeyPushed(TrashmanControl.Left) || InputControlBinder.KeyPushed(TrashmanControl.Right))
            {
                // Left and Right both toggle, since there are only two values.
                _vibration = !_vibration;
                AudioManager.PlaySound("cursor");
                Refresh();
            }
        }

        protected override void ButtonPushed(int button)
        {
            // Button 1 stores the copy and saves the preferences; every button then exits the
            // popup.
            if (button == 1)
            {
                GameSetting.Vibration = _vibration;
                GameSetting.SavePreference();
            }
            Exit();
        }
    }
}
