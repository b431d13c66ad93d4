/*
 * Runs the title menu as three fixed lists of entries that share one set of buttons. The
 * constructor builds a button for every entry of every list at the same screen slots, and ShowMenu
 * shows only the current list's buttons. Activity turns keys and mouse into a selection index and
 * hands the chosen entry to Choose, which opens a submenu, a popup or another screen. The popups
 * are registered as processes for the screen's lifetime. While one is open, _popupOpen blocks menu
 * input until its exit callback clears the flag.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Trashman.Profile;
using Trashman.UI;
using X10.FRB;

namespace Trashman.Screens
{
	/// <summary>
	/// The title menu. The top menu leads to the game, the profiles, the option and extras
	/// submenus, Facebook and quitting; the popups it opens take the input until they close.
	/// </summary>
	public class MainMenuScreen : Screen
	{
		/// <summary>
		/// The array order is the top-to-bottom order on screen and the index space of _selected.
		/// </summary>
		static readonly MainMenuState[] TopMenu = { MainMenuState.NewGame, MainMenuState.Resume, MainMenuState.Profile,
			MainMenuState.Option, MainMenuState.Extras, MainMenuState.Facebook, MainMenuState.Quit };
		static readonly MainMenuState[] OptionMenu = { MainMenuState.Gameplay, MainMenuState.Audio, MainMenuState.Graphic,
			MainMenuState.Control, MainMenuState.Back };
		static readonly MainMenuState[] ExtrasMenu = { MainMenuState.Achievements, MainMenuState.DLC, MainMenuState.Credits,
			MainMenuState.BackExtra };

		static Texture2D _background;
		static Dictionary<MainMenuState, Texture2D> _itemTexture;

		/// <summary>
		/// One button per entry. No entry appears in two lists, since Add would throw on a repeat.
		/// </summary>
		Dictionary<MainMenuState, Button> _buttons = new Dictionary<MainMenuState, Button>();
		MainMenuState[] _menu;
		int _selected;
		bool _popupOpen;

		/// <summary>
		/// The selected entry.
		/// </summary>
		MainMenuState Selected
		{
			get { return _menu[_selected]; }
		}

		public static void PreLoadAsset()
		{
			Dictionary<MainMenuState, Texture2D> itemTexture = new Dictionary<MainMenuState, Texture2D>();
			// One texture per enum value, its path built from the lowercase name. For example,
			// NewGame loads "mm_newgame", so every value needs a matching asset.
			foreach (MainMenuState state in Enum.GetValues(typeof(MainMenuState)))
				itemTexture.Add(state, FlatRedBallServices.Load<Texture2D>("Content/GUI/MNU/mm_" + state.ToString().ToLower(), "MainMenuScreen"));
			// The field is set only after every load succeeds, so a failing load leaves the old
			// dictionary in place.
			_itemTexture = itemTexture;
			_background = FlatRedBallServices.Load<Texture2D>("Content/SCN/SCR/mainmenu", "MainMenuScreen");
		}

		public MainMenuScreen() : base(string.Empty, "MainMenuScreen")
		{
			// The static assets are reloaded here, so the screen also works when PreLoadAsset was
			// not called beforehand.
			PreLoadAsset();
			InputControlBinder.Enabled = true;

			Sprite background = SpriteManager.AddSprite(_background);
			background.ScaleX = 26.72f;
			background.ScaleY = 15.03f;
			mSprites.Add(background);
			GameSetting.ActiveCamera.Position = new Vector3(0, 0, 35.9f);

			Vector2 size = new Vector2(7f, 1.5f);
			foreach (MainMenuState[] menu in new MainMenuState[][] { TopMenu, OptionMenu, ExtrasMenu })
			{
				for (int i = 0; i < menu.Length; i++)
				{
					Button button = new Button(_itemTexture[menu[i]], ref size);
					button.ScaleX = 8f;
					button.ScaleY = 1.8f;
					button.AttachTo(GameSetting.ActiveCamera, false);
					// Rows are 4 units apart from y = 12, so the seventh top entry, Quit, sits at
					// y = -12. Every list reuses these slots, which is why hidden buttons must not
					// be shown.
					button.RelativePosition = new Vector3(-20f, 12f - 4f * i, -60f);
					button.Name = "mm_" + menu[i];
					SpriteManager.AddToLayer(button, GameSetting.UILayer);
					mSprites.Add(button);
					_buttons.Add(menu[i], button);
				}
			}
			ShowMenu(TopMenu, 0);

			// The popups stay registered until Destroy, whether or not they are open.
			foreach (IProcessable popup in Popups())
				ProcessManager.AddProcess(popup);

			SoundLibrary.LoadMusic("title", ContentManagerName);
			SetBGMusic("title");
		}

		/// <summary>
		/// The popups the menu opens, registered while it shows.
		/// </summary>
		static IProcessable[] Popups()
		{
			return new IProcessable[] { ProfileUI.GetInstance(), GameplayOptionUI.GetInstance(), AudioOptionUI.GetInstance(),
				GraphicOptionUI.GetInstance(), ControlOptionUI.GetInstance(), FacebookUI.GetInstance(), AchievementUI.GetInstance(),
				DLCUI.GetInstance() };
		}

		/// <summary>
		/// Shows the entries of one menu, the given one selected.
		/// </summary>
		void ShowMenu(MainMenuState[] menu, int selected)
		{
			// Every button is hidden first, so the previous list's entries do not show through the
			// same slots.
			foreach (Button button in _buttons.Values)
				button.Visible = false;
			_menu = menu;
			foreach (MainMenuState state in menu)
				_buttons[state].Visible = true;
			Select(selected);
		}

		void Select(int selected)
		{
			// The modulo wraps both ways: with 7 entries, -1 becomes 6 and 7 becomes 0. It assumes
			// the argument is not below -_menu.Length.
			_selected = (selected + _menu.Length) % _menu.Length;
			foreach (MainMenuState state in _menu)
				_buttons[state].Alpha = 0.5f;
			_buttons[_menu[_selected]].Alpha = 1f;
		}

		public override void Activity()
		{
			// A mouse move that changes the selection uses up the frame, so keys are ignored on
			// that frame.
			if (!_popupOpen && !ButtonMouseChecking())
			{
				if (InputControlBinder.KeyPushed(TrashmanControl.Up))
				{
					Select(_selected - 1);
					AudioManager.PlaySound("cursor");
				}
				else if (InputControlBinder.KeyPushed(TrashmanControl.Down))
				{
					Select(_selected + 1);
					AudioManager.PlaySound("cursor");
				}
				else if (InputControlBinder.KeyPushed(TrashmanControl.Ok) ||
					(InputControlBinder.KeyPushed(TrashmanControl.MouseOk) && _buttons[Selected].CheckMouseHover()))
				{
					AudioManager.PlaySound("ok");
					Choose(Selected);
				}
				else if (InputControlBinder.KeyPushed(TrashmanControl.Cancel) && _menu != TopMenu)
				{
					AudioManager.PlaySound("ok");
					Choose(_menu == OptionMenu ? MainMenuState.Back : MainMenuState.BackExtra);
				}
			}
			base.Activity();
		}

		/// <summary>
		/// On frames where the mouse moved, selects the entry under it. True when the selection
		/// changed.
		/// </summary>
		bool ButtonMouseChecking()
		{
			// Only a moving mouse changes the selection, so a resting cursor does not undo
			// keyboard moves.
			if (InputManager.Mouse.XChange != 0 || InputManager.Mouse.YChange != 0)
			{
				for (int i = 0; i < _menu.Length; i++)
				{
					// Hovering the entry already selected is skipped and returns false.
					if (i != _selected && _buttons[_menu[i]].CheckMouseHover())
					{
						Select(i);
						AudioManager.PlaySound("cursor");
						return true;
					}
				}
			}
			return false;
		}

		void Choose(MainMenuState state)
		{
			switch (state)
			{
				case MainMenuState.NewGame:
					// A new game resets the profile and the checkpoint and saves both before play
					// starts.
					GameSetting.CurrentProfile.NewGame();
					GameSetting.LastCheckPoint = Vector3.Zero;
					ProfileManager.SaveProfile(GameSetting.CurrentProfile);
					MoveToScreen("Trashman.Screens.PlayScreen");
					break;
				case MainMenuState.Resume:
					MoveToScreen("Trashman.Screens.PlayScreen");
					break;
				case MainMenuState.Profile:
					_popupOpen = true;
					ProfileUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.Option:
					ShowMenu(OptionMenu, 0);
					break;
				case MainMenuState.Gameplay:
					_popupOpen = true;
					GameplayOptionUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.Audio:
					_popupOpen = true;
					AudioOptionUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.Graphic:
					_popupOpen = true;
					GraphicOptionUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.Control:
					_popupOpen = true;
					ControlOptionUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.Back:
					// Returning from a submenu selects the entry that opened it.
					ShowMenu(TopMenu, Array.IndexOf(TopMenu, MainMenuState.Option));
					break;
				case MainMenuState.Facebook:
					_popupOpen = true;
					FacebookUI.GetInstance().Show(OnPopupExit);
					break;
				case MainMenuState.Extras:
					ShowMenu(ExtrasMenu, 0);
					break;
				case MainMenuState.Achievements:
					_popupOpen = true;
					AchievementUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.DLC:
					_popupOpen = true;
					DLCUI.GetInstance().Show(false, OnPopupExit);
					break;
				case MainMenuState.Credits:
					MoveToScreen("Trashman.Screens.CreditScreen");
					break;
				case MainMenuState.BackExtra:
					ShowMenu(TopMenu, Array.IndexOf(TopMenu, MainMenuState.Extras));
					break;
				case MainMenuState.Quit:
					FlatRedBallServices.Game.Exit();
					break;
			}
		}

		void OnPopupExit()
		{
			// Passed to each popup's Show and called when it closes, giving input back to the
			// menu.
			_popupOpen = false;
		}

		public override void Destroy()
		{
			// Removing the processes and deleting the singletons makes the next screen that uses
			// them create fresh instances.
			foreach (IProcessable popup in Popups())
				ProcessManager.RemoveProcess(popup);
			ProfileUI.DeleteInstance();
			GameplayOptionUI.DeleteInstance();
			AudioOptionUI.DeleteInstance();
			GraphicOptionUI.DeleteInstance();
			ControlOptionUI.DeleteInstance();
			FacebookUI.DeleteInstance();
			AchievementUI.DeleteInstance();
			DLCUI.DeleteInstance();
			base.Destroy();
		}
	}
}
