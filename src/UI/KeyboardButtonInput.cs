using FlatRedBall.Input;
using Microsoft.Xna.Framework.Input;

namespace Trashman.UI
{
	public class KeyboardButtonInput : GameInput
	{
		public Keys Key;

		public KeyboardButtonInput(Keys key)
		{
			Key = key;
		}

		public override bool IsDown()
		{
			return InputManager.Keyboard.KeyDown(Key);
		}

		public override string GetName()
		{
			return Key.ToString();
		}

		/// <summary>
		/// Gives the key's label; true when it is longer than one letter and needs the wide key
		/// picture.
		/// </summary>
		public bool IsSpecialKey(out string key)
		{
			key = KeyboardHelper.GetLabel(Key);
			return key.Length > 1;
		}

		public override string ToString()
		{
			return "Keyboard." + Key;
		}
	}
}
