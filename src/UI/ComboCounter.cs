/*
 * Tracks a hit count and a countdown that each hit restarts. Update ends the combo when the
 * countdown runs out, and Break can end it at any time. Both paths go through Show, which redraws
 * the sprites. The sprites exist only between OnRegister and OnRemove. Show skips drawing while
 * _root is null, so counting still works when the counter is not registered.
 */
namespace Trashman.UI
{
    using FlatRedBall;

    using X10.FRB;

    /// <summary>
    /// Counts the hits the player lands without a pause of more than two seconds and without being
    /// hurt, and shows the count in the top right corner from the second hit on.
    /// </summary>
    public class ComboCounter : IProcessable
    {
        /// <summary>
        /// Depth of the display in front of the camera. It is also used to find the view edges at
        /// that depth.
        /// </summary>
        private const float _distance = 56.5f;
        private const float _comboTime = 2f;
        /// <summary>
        /// Only the last three digits are shown; for example, 1234 shows 234.
        /// </summary>
        private const int _digitCount = 3;

        private static ComboCounter _instance;

        private int _processID;
        private ProcessStatus _status;

        private Sprite _root;
        private Sprite[] _digits;
        private int _combo;
        private float _time;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private ComboCounter()
        {
        }

        public static ComboCounter GetInstance()
        {
            if (_instance == null)
                _instance = new ComboCounter();
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Hit()
        {
            ++_combo;
            // Every hit restarts the two-second window.
            _time = _comboTime;
            Show();
        }

        /// <summary>
        /// The player was hurt: the combo ends.
        /// </summary>
        public void Break()
        {
            _combo = 0;
            // A zero time stops Update from counting, so Break is not called again.
            _time = 0;
            Show();
        }

        private void Show()
        {
            if (_root == null)
                return;
            int value = _combo;
            for (int i = 0; i < _digitCount; ++i)
            {
                // Digit i shows the 10^i place. The units digit is always visible; higher digits
                // show only while the value still left is above zero, which hides leading zeros.
                // For example, 105 shows 5, 0 and 1, while 12 hides the hundreds.
                _digits[i].Texture = GameSetting.Number[value % 10];
                _digits[i].Visible = _combo >= 2 && (i == 0 || value > 0);
                value /= 10;
            }
            // A single hit is counted but not shown.
            _root.Visible = _combo >= 2;
        }

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _root = SpriteManager.AddSprite(FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Content/GUI/HUD/hud_combo", "PlayScreen"), GameSetting.UILayer);
            _root.AttachTo(GameSetting.ActiveCamera, false);
            _root.ScaleX = 3f;
            _root.ScaleY = 1f;
            // The view volume's half-extents at _distance, minus these offsets, place the counter
            // near the top right corner whatever the screen size.
            _root.RelativePosition.X = GameSetting.ActiveCamera.GetXViewVolByDistance(_distance) - 4f;
            _root.RelativePosition.Y = GameSetting.ActiveCamera.GetYViewVolByDistance(_distance) - 6f;
            _root.RelativePosition.Z = -_distance;
            _digits = new Sprite[_digitCount];
            for (int i = 0; i < _digitCount; ++i)
            {
                _digits[i] = SpriteManager.AddSprite(GameSetting.Number[0], GameSetting.UILayer);
                _digits[i].AttachTo(_root, false);
                _digits[i].ScaleX = 0.63f;
                _digits[i].ScaleY = 0.88f;
                // Digits run right to left: units at -4, tens at -5.2, hundreds at -6.4 from the
                // root.
                _digits[i].RelativePosition.X = -4f - 1.2f * i;
                _digits[i].RelativePosition.Z = 0.1f;
            }
            _combo = 0;
            Show();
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
            SpriteManager.RemoveSprite(_root);
            for (int i = 0; i < _digitCount; ++i)
                SpriteManager.RemoveSprite(_digits[i]);
            // Clearing _root makes later Hit and Break calls skip the removed sprites.
            _root = null;
        }

        public void Update()
        {
            if (_time > 0)
            {
                _time -= TimeManager.SecondDifference;
                // The window ran out without a new hit, so the combo ends as if the player were
                // hurt.
                if (_time <= 0)
                    Break();
            }
        }

        public void PausedUpdate()
        {
        }
    }
}
