/*
 * Adapts a mouse button to the GameInput form, reading its held state from the input manager on
 * each call and naming it after the button.
 */
using FlatRedBall.Input;

namespace Trashman.UI
{
	public class MouseButtonInput : GameInput
	{
		public Mouse.MouseButtons Button;

		public MouseButtonInput(Mouse.MouseButtons button)
		{
			Button = button;
		}

		public override bool IsDown()
		{
			return InputManager.Mouse.ButtonDown(Button);
		}

		/// <summary>
		/// "LeftButton", "RightButton" or "MiddleButton".
		/// </summary>
		public override string GetName()
		{
			return Button.ToString();
		}

		public override string ToString()
		{
			return "Mouse." + Button;
		}
	}
}
