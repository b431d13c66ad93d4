// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.ManagedSpriteGroups;

namespace FlatRedBall
{
	/// <summary>Keeps the cameras, sprites, particles, emitters, layers and drawable batches.</summary>
	public static class SpriteManager
	{
		internal static readonly List<Sprite> Sprites = new List<Sprite>();
		internal static readonly List<Sprite> Particles = new List<Sprite>();
		internal static readonly List<Emitter> Emitters = new List<Emitter>();
		internal static readonly List<Layer> Layers = new List<Layer>();
		internal static readonly List<IDrawableBatch> DrawableBatches = new List<IDrawableBatch>();
		static readonly List<Camera> _cameras = new List<Camera> { new Camera("Global") };
		static readonly Layer _topLayer = new Layer();

		/// <summary>Starts with one camera; the game may swap it for its own.</summary>
		public static List<Camera> Cameras { get { return _cameras; } }

		/// <summary>The first camera, the one the world is seen through.</summary>
		public static Camera Camera { get { return Cameras[0]; } }

		/// <summary>The layer drawn above all others.</summary>
		public static Layer TopLayer { get { return _topLayer; } }

		public static Sprite AddSprite(Sprite sprite)
		{
			if (sprite != null && !Sprites.Contains(sprite))
				Sprites.Add(sprite);
			return sprite;
		}

		public static Sprite AddSprite(string textureName)
		{
			return AddSprite(textureName, "Global");
		}

		public static Sprite AddSprite(string textureName, string contentManagerName)
		{
			return AddSprite(FlatRedBallServices.Load<Texture2D>(textureName, contentManagerName));
		}

		public static Sprite AddSprite(Texture2D texture)
		{
			Sprite sprite = new Sprite();
			sprite.Texture = texture;
			return AddSprite(sprite);
		}

		public static Sprite AddSprite(Texture2D texture, Layer layer)
		{
			Sprite sprite = AddSprite(texture);
			AddToLayer(sprite, layer);
			return sprite;
		}

		/// <summary>A sprite playing the first chain of the list.</summary>
		public static Sprite AddSprite(AnimationChainList animationChains)
		{
			Sprite sprite = new Sprite();
			sprite.AnimationChains = animationChains;
			sprite.CurrentChainIndex = 0;
			sprite.Animate = true;
			return AddSprite(sprite);
		}

		internal static void AddParticleSprite(Sprite particle)
		{
			Particles.Add(particle);
		}

		public static void AddToLayer(Sprite sprite, Layer layer)
		{
			if (sprite == null)
				return;
			if (!Particles.Contains(sprite))
				AddSprite(sprite);
			if (sprite._layer != null)
				sprite._layer.Remove(sprite);
			sprite._layer = layer;
			if (layer != null)
				layer.Sprites.Add(sprite);
		}

		public static void AddToLayer(IList<Sprite> sprites, Layer layer)
		{
			foreach (Sprite sprite in sprites)
				AddToLayer(sprite, layer);
		}

		public static void AddSpriteRig(SpriteRig spriteRig)
		{
			spriteRig._managed = true;
			foreach (Sprite sprite in spriteRig.AllSprites())
				AddSprite(sprite);
		}

		/// <summary>Takes the sprite out of the engine, its layer, off its parent and out of every list.</summary>
		public static void RemoveSprite(Sprite sprite)
		{
			if (sprite == null)
				return;
			RemoveSpriteOneWay(sprite);
			sprite.RemoveSelfFromListsBelongingTo();
		}

		/// <summary>Takes the sprite out of the engine and its layer only.</summary>
		public static void RemoveSpriteOneWay(Sprite sprite)
		{
			if (sprite == null)
				return;
			Sprites.Remove(sprite);
			Particles.Remove(sprite);
			if (sprite._layer != null)
				sprite._layer.Remove(sprite);
		}

		public static void RemoveSpriteList(IList<Sprite> sprites)
		{
			foreach (Sprite sprite in new List<Sprite>(sprites))
				RemoveSprite(sprite);
		}

		public static void RemoveAllParticleSprites()
		{
			foreach (Sprite particle in Particles.ToArray())
				RemoveSprite(particle);
		}

		public static void RemoveSpriteFrame(SpriteFrame spriteFrame)
		{
			spriteFrame.RemoveSelfFromListsBelongingTo();
		}

		public static void AddEmitter(Emitter emitter)
		{
			if (!Emitters.Contains(emitter))
				Emitters.Add(emitter);
		}

		public static void RemoveEmitter(Emitter emitter)
		{
			RemoveEmitterOneWay(emitter);
			emitter.RemoveSelfFromListsBelongingTo();
		}

		public static void RemoveEmitterOneWay(Emitter emitter)
		{
			Emitters.Remove(emitter);
		}

		public static void AddDrawableBatch(IDrawableBatch drawableBatch)
		{
			DrawableBatches.Add(drawableBatch);
		}

		public static void RemoveDrawableBatch(IDrawableBatch drawableBatch)
		{
			DrawableBatches.Remove(drawableBatch);
		}

		public static Layer AddLayer()
		{
			Layer layer = new Layer();
			Layers.Add(layer);
			return layer;
		}

		public static void RemoveLayer(Layer layer)
		{
			Layers.Remove(layer);
		}

		/// <summary>Puts the layer first, under all the others.</summary>
		public static void MoveToBack(Layer layer)
		{
			Layers.Remove(layer);
			Layers.Insert(0, layer);
		}

		internal static void Clear()
		{
			Sprites.Clear();
			Particles.Clear();
			Emitters.Clear();
			Layers.Clear();
			DrawableBatches.Clear();
			_cameras.Clear();
			_cameras.Add(new Camera("Global"));
			_topLayer.Sprites.Clear();
			_topLayer.Texts.Clear();
		}

		/// <summary>Orders the sprites by texture, then keeps that order.</summary>
		public static void SortTexturesSecondary()
		{
			Sprite[] sorted = Sprites.ToArray();
			System.Array.Sort(sorted, (a, b) => string.CompareOrdinal(a.Texture == null ? null : a.Texture.Name, b.Texture == null ? null : b.Texture.Name));
			Sprites.Clear();
			Sprites.AddRange(sorted);
		}
	}
}
