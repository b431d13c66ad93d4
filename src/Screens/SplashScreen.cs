using FlatRedBall;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Trashman.Screens
{
	/// <summary>
	/// The first screen: the logo fades in, holds and fades out, then the main menu follows. OK,
	/// a click or Cancel skips it.
	/// </summary>
	public class SplashScreen : Screen
	{
		Sprite _logo;
		float _delay;

		public SplashScreen() : base(string.Empty, "SplashScreen")
		{
			NextScreen = "Trashman.Screens.MainMenuScreen";

			_logo = SpriteManager.AddSprite(FlatRedBallServices.Load<Texture2D>("Content/SCN/SCR/splash", ContentManagerName));
			_logo.ScaleX = 26.72f;
			_logo.ScaleY = 15.03f;
			_logo.Alpha = 0;
			_logo.AlphaRate = 1;
			mSprites.Add(_logo);

			GameSetting.ActiveCamera.Position = new Vector3(0, 0, 35.9f);

			// A second to fade in and two to hold before the fade-out starts.
			_delay = 3;
		}

		public override void Activity()
		{
			if (InputControlBinder.KeyPushed(TrashmanControl.Ok) || InputControlBinder.KeyPushed(TrashmanControl.MouseOk) ||
				InputControlBinder.KeyPushed(TrashmanControl.Cancel))
			{
				IsActivityFinished = true;
			}
			else if (_delay > 0)
			{
				_delay -= TimeManager.SecondDifference;
				if (_delay <= 0)
					_logo.AlphaRate = -1;
			}
			else if (_logo.Alpha <= 0)
			{
				IsActivityFinished = true;
			}
			base.Activity();
		}
	}
}
