// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using FlatRedBall.Math;

namespace FlatRedBall.Graphics
{
	public enum BlendOperation { Regular, Add, Additive }

	public enum ColorOperation { None, Texture, Add, Modulate, Modulate2X, Multiply, ColorTextureAlpha, SourceAlpha }

	public enum HorizontalAlignment { Center }

	public enum VerticalAlignment { Center }

	/// <summary>Something that draws itself; the stand-in draws nothing, so it only keeps the list.</summary>
	public interface IDrawableBatch
	{
	}

	/// <summary>A font made from a texture and a .fnt file; text is not drawn, so only its kind is kept.</summary>
	public class BitmapFont
	{
		public bool IsCaption;

		public BitmapFont(string textureFile, string fontFile, string contentManagerName)
		{
		}
	}

	/// <summary>A group of sprites and texts drawn above the world.</summary>
	public class Layer
	{
		public string Name;
		internal readonly List<Sprite> Sprites = new List<Sprite>();
		internal readonly List<Text> Texts = new List<Text>();

		public void Remove(Sprite sprite)
		{
			Sprites.Remove(sprite);
			if (sprite != null && sprite._layer == this)
				sprite._layer = null;
		}
	}

	/// <summary>A string placed in the world; it keeps its text and layout settings.</summary>
	public class Text : PositionedObject
	{
		public string DisplayText = "";
		public bool Visible = true;
		public float Scale = 1, Spacing = 1, NewLineDistance = 1.4f;
		public HorizontalAlignment HorizontalAlignment;
		public VerticalAlignment VerticalAlignment;
		public ColorOperation ColorOperation;
		internal BitmapFont _font;
		internal Layer _layer;

		public Text(BitmapFont font)
		{
			_font = font;
		}
	}

	public static class TextManager
	{
		internal static readonly List<Text> Texts = new List<Text>();
		public static bool FilterTexts;

		public static Text AddText(string displayText, BitmapFont font)
		{
			Text text = new Text(font);
			text.DisplayText = displayText;
			return AddText(text);
		}

		public static Text AddText(Text text)
		{
			if (!Texts.Contains(text))
				Texts.Add(text);
			return text;
		}

		public static void AddText(Text text, Layer layer)
		{
			AddToLayer(text, layer);
		}

		public static void AddToLayer(Text text, Layer layer)
		{
			AddText(text);
			if (text._layer != null)
				text._layer.Texts.Remove(text);
			text._layer = layer;
			if (layer != null)
				layer.Texts.Add(text);
		}

		/// <summary>Takes the text out of the manager, its layer, its parent and every list.</summary>
		public static void RemoveText(Text text)
		{
			if (text == null)
				return;
			Texts.Remove(text);
			if (text._layer != null)
				text._layer.Texts.Remove(text);
			text._layer = null;
			text.RemoveSelfFromListsBelongingTo();
		}

		public static void RemoveText(IList<Text> texts)
		{
			foreach (Text text in new List<Text>(texts))
				RemoveText(text);
		}
	}
}
