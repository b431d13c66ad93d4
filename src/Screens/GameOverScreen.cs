using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;

namespace Trashman.Screens
{
    /// <summary>
    /// Shown after the player dies: load the last checkpoint (the play screen starts again at
    /// GameSetting.LastCheckPoint), abort the mission to the main menu, or quit the game.
    /// </summary>
    public class GameOverScreen : Screen
    {
        private static readonly string[] Labels = { "LOAD CHECKPOINT", "ABORT MISSION", "QUIT GAME" };

        private readonly Text[] _items = new Text[Labels.Length];
        private GameOverState _selected;
        private float _inputDelay = 1f;

        public GameOverScreen() : base(string.Empty, "GameOverScreen")
        {
            GameSetting.ActiveCamera.SideScrollingMode = false;
            GameSetting.ActiveCamera.Position = new Vector3(0f, 0f, 35.9f);

            Sprite title = SpriteManager.AddSprite(@"Content/SCN/SCR/gameover");
            title.Position = new Vector3(0f, 6f, 0f);
            title.ScaleX = 12f;
            title.ScaleY = 3f;
            mSprites.Add(title);

            for (int i = 0; i < Labels.Length; i++)
            {
                _items[i] = TextManager.AddText("", GameSetting.CaptionFont);
                _items[i].HorizontalAlignment = HorizontalAlignment.Center;
                _items[i].Position = new Vector3(0f, -2f - 3f * i, 0f);
                mTexts.Add(_items[i]);
            }
            Select(GameOverState.LoadCheckPoint);
        }

        private void Select(GameOverState state)
        {
            _selected = state;
            for (int i = 0; i < _items.Length; i++)
            {
                _items[i].DisplayText = (i == (int)state ? "> " : "  ") + Labels[i];
            }
        }

        public override void Activity()
        {
            if (_inputDelay > 0f)
            {
                _inputDelay -= TimeManager.SecondDifference;
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Up) && _selected > GameOverState.LoadCheckPoint)
            {
                Select(_selected - 1);
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Down) && _selected < GameOverState.QuitGame)
            {
                Select(_selected + 1);
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
            {
                AudioManager.PlaySound("ok");
                switch (_selected)
                {
                    case GameOverState.LoadCheckPoint:
                        MoveToScreen("Trashman.Screens.PlayScreen");
                        break;
                    case GameOverState.AbortMission:
                        MoveToScreen("Trashman.Screens.MainMenuScreen");
                        break;
                    case GameOverState.QuitGame:
                        FlatRedBallServices.Game.Exit();
                        break;
                }
            }
            base.Activity();
        }
    }
}
