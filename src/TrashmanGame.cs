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
