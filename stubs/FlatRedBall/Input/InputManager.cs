// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using Microsoft.Xna.Framework.Input;

namespace FlatRedBall.Input
{
	/// <summary>Reads MonoGame's mouse once a frame.</summary>
	public static class InputManager
	{
		public static readonly MouseInput Mouse = new MouseInput();

		internal static void Update()
		{
			Mouse.Update(Microsoft.Xna.Framework.Input.Mouse.GetState());
		}

		public class MouseInput
		{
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

			/// <summary>The world X under the mouse at depth z, seen through the main camera.</summary>
			public float WorldXAt(float z)
			{
				Microsoft.Xna.Framework.Graphics.GraphicsDevice device = FlatRedBallServices.GraphicsDevice;
				return SpriteManager.Camera.WorldXAt(_state.X, device == null ? 800 : device.Viewport.Width, z);
			}
		}
	}
}
