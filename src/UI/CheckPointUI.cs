/*
 * Creates its notice sprite in OnRegister, so Show and Showing work only after the process is
 * registered. Show restarts the cycle. Update runs it in two phases: a two-second countdown, then
 * a fade through AlphaRate that ends by hiding the sprite.
 */
using FlatRedBall;
using FlatRedBall.Audio;
using Microsoft.Xna.Framework;
using X10.FRB;

namespace Trashman.UI
{
    /// <summary>
    /// Singleton notice shown when a checkpoint is saved: it stays up for two seconds and then
    /// fades out.
    /// </summary>
    public class CheckPointUI : IProcessable
    {
        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static CheckPointUI _instance;

        private Sprite _notice;
        private float _showTime;

        /// <summary>
        /// Reads the sprite, so it throws NullReferenceException before OnRegister.
        /// </summary>
        public bool Showing { get { return _notice.Visible; } }

        public static CheckPointUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CheckPointUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Calling Show while the notice is already up restarts the full two seconds and cancels
        /// any fade in progress.
        /// </summary>
        public void Show()
        {
            _notice.Visible = true;
            _notice.Alpha = 1f;
            _notice.AlphaRate = 0f;
            _showTime = 2f;
            AudioManager.PlaySound("success");
        }

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _notice = SpriteManager.AddSprite(@"Content/GUI/HUD/checkpoint");
            SpriteManager.AddToLayer(_notice, GameSetting.UILayer);
            _notice.AttachTo(GameSetting.ActiveCamera, false);
            _notice.RelativePosition = new Vector3(20f, 12f, -60f);
            _notice.ScaleX = 8f;
            _notice.ScaleY = 1.5f;
            // The notice starts hidden, so Update does nothing until Show.
            _notice.Visible = false;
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
            SpriteManager.RemoveSprite(_notice);
        }

        public void Update()
        {
            if (_notice.Visible)
            {
                // First phase: count down the display time and start the fade when it runs out.
                // AlphaRate -1 takes the alpha from 1 to 0 in about one second.
                if (_showTime > 0f)
                {
                    _showTime -= TimeManager.SecondDifference;
                    if (_showTime <= 0f)
                    {
                        _notice.AlphaRate = -1f;
                    }
                }
                else if (_notice.Alpha <= 0f)
                {
                    _notice.Visible = false;
                    _notice.AlphaRate = 0f;
                }
            }
        }

        /// <summary>
        /// Nothing happens while paused, so the display countdown stops.
        /// </summary>
        public void PausedUpdate()
        {
        }

        #endregion
    }
}
