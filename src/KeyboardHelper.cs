/*
 * Builds a table of short labels for keys and answers lookups against it. Initialize must run
 * before GetLabel; until then every key falls back to its enum name, such as "LeftShift".
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Trashman
{
	/// <summary>
	/// The labels shown for keyboard keys on prompts. A key missing from the table is shown by its
	/// name.
	/// </summary>
	public static class KeyboardHelper
	{
		static Dictionary<Keys, string> _labels = new Dictionary<Keys, string>();

		public static void Initialize()
		{
			// Clearing first lets Initialize be called again without Add throwing on the keys
			// already present.
			_labels.Clear();
			for (int i = 0; i < 10; i++)
			{
				// This relies on D0 to D9 and NumPad0 to NumPad9 being consecutive enum values.
				// For example, i = 3 gives D3 as "3" and NumPad3 as "Num3".
				_labels.Add(Keys.D0 + i, i.ToString());
				_labels.Add(Keys.NumPad0 + i, "Num" + i);
			}
			_labels.Add(Keys.LeftShift, "Shift");
			_labels.Add(Keys.RightShift, "Shift");
			_labels.Add(Keys.LeftControl, "Ctrl");
			_labels.Add(Keys.RightControl, "Ctrl");
			_labels.Add(Keys.LeftAlt, "Alt");
			_labels.Add(Keys.RightAlt, "Alt");
			_labels.Add(Keys.Escape, "Esc");
			_labels.Add(Keys.Back, "BkSp");
			_labels.Add(Keys.PageUp, "PgUp");
			_labels.Add(Keys.PageDown, "PgDn");
			_labels.Add(Keys.OemComma, ",");
			_labels.Add(Keys.OemPeriod, ".");
			_labels.Add(Keys.OemQuestion, "/");
			_labels.Add(Keys.OemSemicolon, ";");
			_labels.Add(Keys.OemQuotes, "'");
			_labels.Add(Keys.OemOpenBrackets, "[");
			_labels.Add(Keys.OemCloseBrackets, "]");
			_labels.Add(Keys.OemPipe, "\\");
			_labels.Add(Keys.OemMinus, "-");
			_labels.Add(Keys.OemPlus, "=");
			_labels.Add(Keys.OemTilde, "`");
		}

		public static string GetLabel(Keys key)
		{
			string label;
			return _labels.TryGetValue(key, out label) ? label : key.ToString();
		}
	}
}
