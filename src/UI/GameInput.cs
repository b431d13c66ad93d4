using System;

namespace Trashman.UI
{
	/// <summary>
	/// One key or button a control is bound to. It is saved as its device and name, e.g.
	/// "Keyboard.Space", "Mouse.LeftButton" or "GamePad.A".
	/// </summary>
	public abstract class GameInput
	{
		public abstract bool IsDown();

		public abstract string GetName();

		/// <summary>
		/// Reads the saved form back; an empty or unknown one gives null (no binding).
		/// </summary>
		public static GameInput Parse(string saved)
		{
			if (string.IsNullOrEmpty(saved))
				return null;

			string[] token = saved.Split('.');
			switch (token[0])
			{
				case "Keyboard":
					return new KeyboardButtonInput((Microsoft.Xna.Framework.Input.Keys)Enum.Parse(typeof(Microsoft.Xna.Framework.Input.Keys), token[1]));
				case "Mouse":
					return new MouseButtonInput((FlatRedBall.Input.Mouse.MouseButtons)Enum.Parse(typeof(FlatRedBall.Input.Mouse.MouseButtons), token[1]));
				case "GamePad":
					return new GamePadButtonInput((Microsoft.Xna.Framework.Input.Buttons)Enum.Parse(typeof(Microsoft.Xna.Framework.Input.Buttons), token[1]));
			}
			return null;
		}
	}
}
