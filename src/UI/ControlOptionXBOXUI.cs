/*
 * A single shared overlay shows a controller-layout image over a dimming backdrop, with a back
 * button, all attached to the active camera on the top layer, and closes when the Cancel control
 * is pushed. GetInstance creates it and loads the image. OnRegister must run before Show, because
 * it creates the backdrop and button that Show and Hide toggle. Update fires the exit chain only
 * while the overlay is showing.
 */
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Input;
using FlatRedBall.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using X10.FRB;

namespace Trashman.UI
{
	public class ControlOptionXBOXUI : IProcessable
	{
		int _processID;
		ProcessStatus _status;

		Sprite _xbox360Controller;
		Sprite _dark;
		Button _bttnBack;

		bool _showing;

		public int ProcessID { get { return _processID; } }
		public ProcessStatus Status { get { return _status; } }

		public bool Showing { get { return _showing; } }

		/// <summary>
		/// Only the controller image is created here; the backdrop and button stay null until
		/// OnRegister runs.
		/// </summary>
		private ControlOptionXBOXUI ()
		{
			_xbox360Controller = new Sprite ();
			_xbox360Controller.Texture = FlatRedBallServices.Load<Texture2D> ("Content/GUI/CTL/Controller_layout");
		}

		private static ControlOptionXBOXUI _instance;
		public static ControlOptionXBOXUI GetInstance ()
		{
			if (_instance == null) {
				_instance = new ControlOptionXBOXUI ();
			}
			return _instance;
		}
		public static void DeleteInstance ()
		{
			_instance = null;
		}


		public void Show (ControlOptionExitEventHandler onExit)
		{
			_showing = true;

			// A new delegate is assigned rather than added to, so handlers from earlier Show calls
			// or OnExit subscriptions are dropped and the chain becomes Hide followed by onExit.
			_exitHandler = new ControlOptionExitEventHandler (Hide);
			_exitHandler += onExit;

			_xbox360Controller.Visible = true;
			_bttnBack.Visible = true;
			_dark.Visible = true;
		}

		private void Hide ()
		{
			_showing = false;
			_xbox360Controller.Visible = false;
			_bttnBack.Visible = false;
			_dark.Visible = false;
			AudioManager.PlaySound ("ok");
		}

		private ControlOptionExitEventHandler _exitHandler;
		/// <summary>
		/// Handlers added here before Show are lost when Show replaces the field.
		/// </summary>
		public event ControlOptionExitEventHandler OnExit {
			add { _exitHandler += value; }
			remove { _exitHandler -= value; }
		}

		#region IProcessable Members

		public void OnRegister (int processID)
		{
			_processID = processID;
			_status = ProcessStatus.Active;

			_xbox360Controller.Name = "XBOXControllerLayout";
			_xbox360Controller.RelativePosition.X = 0;
			_xbox360Controller.RelativePosition.Y = 0;
			// The image and the back button share Z -60, while the backdrop uses -65, giving it a
			// separate depth.
			_xbox360Controller.RelativePosition.Z = -60;
			_xbox360Controller.ScaleX = 27;
			_xbox360Controller.ScaleY = 10;
			_xbox360Controller.Visible = false;
			SpriteManager.AddSprite (_xbox360Controller);
			_xbox360Controller.AttachTo (GameSetting.ActiveCamera, false);
			SpriteManager.AddToLayer (_xbox360Controller, SpriteManager.TopLayer);

			_dark = SpriteManager.AddSprite (GameSetting.Black100, SpriteManager.TopLayer);
			_dark.Name = "ctlop_blackout";
			_dark.AttachTo (GameSetting.ActiveCamera, false);
			_dark.RelativePosition.X = 0;
			_dark.RelativePosition.Y = 0;
			_dark.RelativePosition.Z = -65;
			_dark.ScaleX = GameSetting.ScreenWidth;
			_dark.ScaleY = GameSetting.ScreenHeight;
			_dark.Alpha = 0.8f;
			_dark.Visible = false;

			Vector2 z = Vector2.Zero;
			// With a screen width of 1280, X is 1280 / 16 - 1 = 79.
			z.X = (float)GameSetting.ScreenWidth / 16 - 1;
			z.Y = (float)GameSetting.NOTransFormScreenHeight / 16 - 1f;
			_bttnBack = new Button ("Content/GUI/CTL/PLF_btn_back", ref z);
			_bttnBack.ScaleX = 8.5f;
			_bttnBack.ScaleY = 3.0f;
			_bttnBack.Alpha = 0.8f;
			_bttnBack.Visible = false;
			_bttnBack.AttachTo (GameSetting.ActiveCamera, false);
			_bttnBack.RelativePosition.X = -35;
			_bttnBack.RelativePosition.Y = -21;
			_bttnBack.RelativePosition.Z = -60;
			SpriteManager.AddToLayer (_bttnBack, SpriteManager.TopLayer);
		}

		public void OnPause ()
		{
			_status = ProcessStatus.Suspended;
		}

		public void OnResume ()
		{
			_status = ProcessStatus.Active;
		}

		public void OnRemove ()
		{
			_status = ProcessStatus.Terminated;
		}

		#endregion

		#region IUpdateable Members

		public void Update ()
		{
			if (!_showing) {
				return;
			}
			
			// _exitHandler is null until Show runs, and it is only reached here after Show has set
			// _showing.
			if (InputControlBinder.KeyPushed (TrashmanControl.Cancel)) {
				_exitHandler ();
			}
		}

		#endregion

		#region IPausedUpdateable Members

		/// <summary>
		/// Paused updates use the same logic, so the overlay still closes while the game is paused.
		/// </summary>
		public void PausedUpdate ()
		{
			Update ();
		}

		#endregion
	}
}
