// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FlatRedBall.Input
{
	/// <summary>Reads MonoGame's keyboard and mouse once a frame.</summary>
	public static class InputManager
	{
		public static readonly Keyboard Keyboard = new Keyboard();
		public static readonly Mouse Mouse = new Mouse();

		internal static void Update()
		{
			Keyboard._state = Microsoft.Xna.Framework.Input.Keyboard.GetState();
			Mouse.Update(Microsoft.Xna.Framework.Input.Mouse.GetState());
		}
	}

	public class Keyboard
	{
		internal KeyboardState _state;

		public bool KeyDown(Keys key)
		{
			return _state.IsKeyDown(key);
		}
	}

	public class Mouse
	{
		public enum MouseButtons { LeftButton, RightButton, MiddleButton }

		MouseState _state;
		bool _read;

		/// <summary>How far the mouse moved since the last frame, in pixels.</summary>
		public int XChange, YChange;

		internal void Update(MouseState state)
		{
			XChange = _read ? state.X - _state.X : 0;
			YChange = _read ? state.Y - _state.Y : 0;
			_state = state;
			_read = true;
		}

		public bool ButtonDown(MouseButtons button)
		{
			ButtonState state = button == MouseButtons.LeftButton ? _state.LeftButton : button == MouseButtons.RightButton ? _state.RightButton : _state.MiddleButton;
			return state == ButtonState.Pressed;
		}

		/// <summary>The world X under the mouse at depth z, seen through the main camera.</summary>
		public float WorldXAt(float z)
		{
			return WorldAt(z).X;
		}

		public float WorldYAt(float z)
		{
			return WorldAt(z).Y;
		}

		Vector2 WorldAt(float z)
		{
			GraphicsDevice device = FlatRedBallServices.GraphicsDevice;
			Vector2 size = device == null ? new Vector2(800, 600) : new Vector2(device.Viewport.Width, device.Viewport.Height);
			return SpriteManager.Camera.WorldAt(new Vector2(_state.X, _state.Y), size, z);
		}
	}
}
