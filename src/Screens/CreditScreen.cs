/*
 * Shows two full-screen images in turn, each fading in, holding, then fading out, and then marks
 * the screen finished so the main menu follows. One sprite and a countdown, checked every frame in
 * Activity, drive the whole sequence.
 */
using System.Globalization;
using System.Threading;
using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework.Graphics;

namespace Trashman.Screens
{
    public class CreditScreen : Screen
    {
        static Texture2D _credit;
        static Texture2D _fullVersion;
        float _delay = 0;
        FlatRedBall.Sprite _backGround;

        public static void PreLoadAsset()
        { 
            _credit = FlatRedBallServices.Load<Texture2D>(@"Content/SCN/SCR/credit", "CreditScreen");
            _fullVersion = FlatRedBallServices.Load<Texture2D>(@"Content/SCN/SCR/fullversion", "CreditScreen");
        }

        public CreditScreen() : base(string.Empty, "CreditScreen")
        {
            NextScreen = "Trashman.Screens.MainMenuScreen";

            PreLoadAsset();

            _backGround = FlatRedBall.SpriteManager.AddSprite(_credit);
            _backGround.ScaleX = 26.72f;
            _backGround.ScaleY = 15.03f;
            _backGround.Alpha = 0;
            _backGround.AlphaRate = 1;
            _backGround.Position = Microsoft.Xna.Framework.Vector3.Zero;
            mSprites.Add(_backGround);

          GameSetting.ActiveCamera.Position = new Microsoft.Xna.Framework.Vector3(0, 0, 35.9f);

            // Main menu assets load on a separate thread, with culture fixed to en-us, while the
            // credits play.
            var thread = new Thread(MainMenuScreen.PreLoadAsset) {CurrentCulture = CultureInfo.GetCultureInfo("en-us")};
            thread.Start();

         _delay = 15;
        }
        public override void Activity()
        {
            if (_delay > 0)
            {
                // The fifteen seconds start with the fade-in; when they run out, the fade-out
                // begins.
                _delay -= TimeManager.SecondDifference;
                if (_delay <= 0)
                {
                    _backGround.AlphaRate = -1;
                }
            }
            else
            {
                // The fade-out has ended once alpha reaches zero; the current texture tells which
                // image just finished.
                if (_backGround.Alpha <= 0)
                {
                    if (_backGround.Texture.Equals(_credit))
                    {
                        _backGround.AlphaRate = 1;
                        // The same sprite is reused, so the second image fades in from zero just
                        // like the first.
                        _backGround.Texture = _fullVersion;
                        _delay = 15;
                    }
                    else
                    {
                        IsActivityFinished = true;
                    }
                }
            }
            base.Activity();
        }
    }
}
