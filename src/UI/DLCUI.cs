/*
 * A one-line PopupUI that shows the unlock state and closes on Ok. Show opens it, the base class
 * asks ItemText for the line on each call and passes input to ItemInput, and Exit closes it and
 * runs the callback passed to Open.
 */
using System;

namespace Trashman.UI
{
    /// <summary>
    /// Tells whether the downloadable content is unlocked (GameSetting.DLCUnlock, which the store
    /// sets at start).
    /// </summary>
    public class DLCUI : PopupUI
    {
        private DLCUI()
            : base("DLC", 1, @"Content/GUI/CTL/PLF_btn_back")
        {
        }

        private static DLCUI _instance;
        public static DLCUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DLCUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show(bool inGame, AudioOptionExitEventHandler onExit)
        {
            // The handler is wrapped in an Action that calls it. A null handler stays null instead
            // of being wrapped.
            Open(inGame, onExit == null ? null : new Action(onExit));
        }

        protected override int ItemCount
        {
            get { return 1; }
        }

        protected override string ItemText(int item)
        {
            // The flag is read each time the text is asked for, so the line follows
            // GameSetting.DLCUnlock without reopening the popup.
            return GameSetting.DLCUnlock ? "Downloadable content: unlocked" : "Downloadable content: not installed";
        }

        protected override void ItemInput(int item)
        {
            // Ok is the only input handled, and it closes the popup.
            if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
                Exit();
        }
    }
}
