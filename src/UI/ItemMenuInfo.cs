/*
 * Plain data for one item menu entry: name, description, picture, input texture, and a model with
 * its HasModel flag.
 */
namespace Trashman.UI
{
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework;

	using Microsoft.Xna.Framework.Graphics;


	public class ItemMenuInfo
	{

		public string Name;
		public Model Model;
		public bool HasModel;
		public Texture2D Picture;
		public string Description;
		public Texture2D Xbox360InputTexture;
	}
}
