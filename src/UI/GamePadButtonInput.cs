using Microsoft.Xna.Framework.Input;

namespace Trashman.UI
{
	/// <summary>
	/// A button, trigger or stick direction of the first game pad.
	/// </summary>
	public class GamePadButtonInput : GameInput
	{
		public Buttons Button;

		public GamePadButtonInput(Buttons button)
		{
			Button = button;
		}

		public override bool IsDown()
		{
			return InputControlBinder.Pad.IsButtonDown(Button);
		}

		/// <summary>
		/// The button's name: "A", "B", "LeftShoulder", "RightTrigger"...
		/// </summary>
		public override string GetName()
		{
			return Button.ToString();
		}

		public override string ToString()
		{
			return "GamePad." + Button;
		}
	}
}
