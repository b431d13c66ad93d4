/*
 * Scores a cleared stage and holds the board up until Ok. Show computes the score from the
 * GameSetting stage counters, fills in the three captions, makes them visible and pauses the loop.
 * Update, which PausedUpdate also calls, waits one second and then hands the ending to the
 * Director on Ok. OnRegister must have made the board and captions before Show runs. The computed
 * score stays readable through Score after the board closes.
 */
using System;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;
using X10.FRB;
using Trashman.Cinematic;

namespace Trashman.UI
{
    /// <summary>
    /// Singleton stage clear board. It pauses the game and scores the stage from the stage
    /// counters in GameSetting: a 5000 clear base, plus up to 2000 for damage dealt, 2000 for
    /// materials collected and 1000 for taking no damage from bosses, the bonus halved when a boss
    /// was fought in easy mode. Ok hands over to the Director, which records the stage and goes on
    /// to the next one.
    /// </summary>
    public class ScoreUI : IProcessable
    {
        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static ScoreUI _instance;

        private Sprite _board;
        private Text _title;
        private Text _details;
        private Text _total;

        private bool _showing;
        private float _inputDelay;
        private int _score;

        public bool Showing { get { return _showing; } }

        /// <summary>
        /// The score of the stage last shown.
        /// </summary>
        public int Score { get { return _score; } }

        public static ScoreUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ScoreUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        private static string Rank(int score)
        {
            // Scores run from 5000 to 10000, so S needs at least 4000 of the 5000 bonus. With the
            // easy halving the bonus tops out at 2500, so the best rank there is B.
            if (score >= 9000) return "S";
            if (score >= 8000) return "A";
            if (score >= 7000) return "B";
            return "C";
        }

        public void Show()
        {
            // Each part is capped. Damage gives one point per ten, so 20000 damage reaches the
            // 2000 cap; materials give five points each, capping at 400 collected; each point of
            // boss damage costs ten, so 100 or more leaves nothing.
            int damage = Math.Min((int)GameSetting.SCTotalDamage / 10, 2000);
            int material = Math.Min(GameSetting.SCCollectedMaterial * 5, 2000);
            int noHit = Math.Max(0, 1000 - (int)GameSetting.SCDamageFromBoss * 10);
            int bonus = damage + material + noHit;
            // Worked example: 12345 damage gives 1234, 150 materials give 750 and 30 boss damage
            // leaves 700, for a bonus of 2684 and a score of 7684 (B). In easy mode the bonus is
            // 1342 and the score 6342 (C).
            if (GameSetting.SCEasyBoss)
                bonus /= 2;
            _score = 5000 + bonus;

            _title.DisplayText = "STAGE " + GameSetting.CurrentProfile.CurrentStage + " CLEAR";
            // The detail lines show the parts before any easy halving, so in easy mode they add up
            // to more than the bonus in the total.
            _details.DisplayText = "DAMAGE DEALT   " + damage + "\nMATERIALS      " + material + "\nBOSS NO DAMAGE " + noHit;
            _total.DisplayText = "SCORE " + _score + "   RANK " + Rank(_score);

            _showing = true;
            // Input is ignored for one second after the board appears.
            _inputDelay = 1f;
            _board.Visible = true;
            _title.Visible = true;
            _details.Visible = true;
            _total.Visible = true;
            // Input is switched on so Ok can be read even if it was off when the board came up.
            InputControlBinder.Enabled = true;
            AudioManager.PlaySound("success");

            // Pauses only if the loop is not already paused.
            if (!ProcessManager.Paused)
            {
                ProcessManager.Pause((sender, e) => { });
            }
        }

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _board = SpriteManager.AddSprite(@"Content/GUI/HUD/score_board");
            SpriteManager.AddToLayer(_board, GameSetting.UILayer);
            _board.AttachTo(GameSetting.ActiveCamera, false);
            _board.RelativePosition = new Vector3(0f, 0f, -60f);
            _board.ScaleX = 20f;
            _board.ScaleY = 12f;
            _board.Visible = false;

            _title = TextManager.AddText("", GameSetting.CaptionFont);
            _details = TextManager.AddText("", GameSetting.SpeechFont);
            _total = TextManager.AddText("", GameSetting.CaptionFont);
            float y = 8f;
            foreach (Text text in new[] { _title, _details, _total })
            {
                TextManager.AddToLayer(text, GameSetting.UILayer);
                text.AttachTo(_board, false);
                // The three captions stack down the board at y 8, 1 and -6, centred and just in
                // front of it.
                text.RelativePosition = new Vector3(0f, y, 0.1f);
                text.HorizontalAlignment = HorizontalAlignment.Center;
                text.NewLineDistance = 2f;
                text.Visible = false;
                y -= 7f;
            }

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

        public void OnRemove()
        {
            _status = ProcessStatus.Removed;

            SpriteManager.RemoveSprite(_board);
            TextManager.RemoveText(_title);
            TextManager.RemoveText(_details);
            TextManager.RemoveText(_total);
        }

        public void Update()
        {
            if (_showing)
            {
                if (_inputDelay > 0f)
                {
                    _inputDelay -= TimeManager.SecondDifference;
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Ok) || InputControlBinder.KeyPushed(TrashmanControl.MouseOk))
                {
                    AudioManager.PlaySound("ok");
                    // Cleared before the hand-over, so a later Ok does not call Ending again.
                    _showing = false;
                    Director.GetInstance().Ending(EndingType.StageClear);
                }
            }
        }

        public void PausedUpdate()
        {
            // The board must respond while the loop is paused, which is how Show leaves it, so the
            // paused pass runs the same logic.
            Update();
        }

        #endregion
    }
}
