// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using Microsoft.Xna.Framework;
using FlatRedBall.Graphics;

namespace FlatRedBall.ManagedSpriteGroups
{
	/// <summary>A framed panel of sprites; it keeps its name and colour.</summary>
	public class SpriteFrame : PositionedObject
	{
		public ColorOperation ColorOperation;
		public float Red, Green, Blue;
	}

	/// <summary>A tiled plane of sprites.</summary>
	public class SpriteGrid
	{
		readonly SpriteList _sprites = new SpriteList();

		/// <summary>Keeps every tile of the grid in the engine.</summary>
		public void Manage()
		{
			foreach (Sprite sprite in _sprites)
				SpriteManager.AddSprite(sprite);
		}

		public void Shift(float x, float y, float z)
		{
			_sprites.Shift(x, y, z);
		}

		public void Destroy()
		{
			SpriteManager.RemoveSpriteList(_sprites);
		}
	}
}
