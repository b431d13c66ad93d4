using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Trashman
{
	/// <summary>
	/// The game's language and its drawn mouse cursor.
	/// </summary>
	public partial class TrashmanGame
	{
		static MouseCursorMode mouseMode = MouseCursorMode.Pointer;

		/// <summary>
		/// .NET on Linux takes the Personal folder to be ~/Documents and names none where that is
		/// missing; the home folder stands in then, as it did for .NET before version 8.
		/// </summary>
		static TrashmanGame()
		{
			if (Environment.GetFolderPath(Environment.SpecialFolder.Personal).Length == 0)
				Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
		}

		private void LoadTranslationLibrary(Translator.Lang lang)
		{
			Translator.SetCurrentLang(lang);
		}

		/// <summary>
		/// Draws the cursor over everything, its tip at the mouse position.
		/// </summary>
		private void DrawMouse()
		{
			if (mouseMode == MouseCursorMode.Hide)
				return;

			MouseState state = Mouse.GetState();
			mouse.Begin();
			mouse.Draw(mouseMode == MouseCursorMode.Pointer ? pointer : arrow, new Vector2(state.X, state.Y), Color.White);
			mouse.End();
		}
	}
}
