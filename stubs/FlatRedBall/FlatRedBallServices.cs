// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Input;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math.Geometry;

namespace FlatRedBall
{
	public class GraphicsOptions
	{
		public TextureFilter TextureFilter = TextureFilter.Linear;
	}

	/// <summary>Frame time: seconds since the last frame, scaled by TimeFactor.</summary>
	public static class TimeManager
	{
		public static float TimeFactor = 1;
		public static float SecondDifference;
	}

	/// <summary>What a scene file holds; a missing scene is blank, and its named sprites come into being when asked for.</summary>
	public class Scene
	{
		public SpriteList Sprites = new SpriteList();
		public System.Collections.Generic.List<SpriteGrid> SpriteGrids = new System.Collections.Generic.List<SpriteGrid>();
		public FlatRedBall.Math.PositionedObjectList<SpriteFrame> SpriteFrames = new FlatRedBall.Math.PositionedObjectList<SpriteFrame>();
		public FlatRedBall.Math.PositionedObjectList<Text> Texts = new FlatRedBall.Math.PositionedObjectList<Text>();
		public PositionedModelList PositionedModels = new PositionedModelList();
		Layer _layer;
		bool _inManagers;
		/// <summary>The texture of the sprites that come into being.</summary>
		internal Texture2D _blankTexture;

		public Scene()
		{
			Sprites._grow = name =>
			{
				Sprite sprite = new Sprite();
				sprite.Name = name;
				sprite.Texture = _blankTexture;
				Sprites.Add(sprite);
				if (_inManagers)
					SpriteManager.AddToLayer(sprite, _layer);
				return sprite;
			};
		}

		public void AddToManagers(Layer layer)
		{
			_inManagers = true;
			_layer = layer;
			foreach (Sprite sprite in Sprites)
				SpriteManager.AddToLayer(sprite, layer);
			foreach (Text text in Texts)
				TextManager.AddToLayer(text, layer);
			foreach (PositionedModel model in PositionedModels)
				ModelManager.AddModel(model);
		}

		/// <summary>Takes everything in the scene out of the engine and empties it.</summary>
		public void Clear()
		{
			_inManagers = false;
			SpriteManager.RemoveSpriteList(Sprites);
			TextManager.RemoveText(Texts);
			foreach (SpriteGrid grid in SpriteGrids)
				grid.Destroy();
			foreach (PositionedModel model in PositionedModels.ToArray())
				ModelManager.RemoveModel(model);
			Sprites.Clear();
			SpriteGrids.Clear();
			SpriteFrames.Clear();
			Texts.Clear();
			PositionedModels.Clear();
		}
	}

	/// <summary>
	/// Starts the engine, runs its per-frame work and loads content. A file that is there is
	/// read; missing content comes back as a blank placeholder: a small white texture, a model with
	/// no mesh, a scene or rig whose sprites come into being when asked for (on a white texture
	/// named as the file), a list of blank emitters, one animation chain of one blank frame.
	/// </summary>
	public static class FlatRedBallServices
	{
		static Game _game;
		static GraphicsDevice _graphicsDevice;
		static readonly Dictionary<string, ContentManager> _contentManagers = new Dictionary<string, ContentManager>();
		static readonly Dictionary<string, Dictionary<string, object>> _loaded = new Dictionary<string, Dictionary<string, object>>();
		static int _frame;
		/// <summary>The most emitters the game reaches for in one list (TheCore's orbital [5]).</summary>
		const int BlankEmitterCount = 6;

		public static readonly Random Random = new Random();
		public static readonly GraphicsOptions GraphicsOptions = new GraphicsOptions();

		public static Game Game { get { return _game; } }
		public static GraphicsDevice GraphicsDevice { get { return _graphicsDevice; } }

		/// <summary>Starts the engine for the game with empty managers and no content loaded.</summary>
		public static void InitializeFlatRedBall(Game game, GraphicsDeviceManager graphics)
		{
			_game = game;
			_graphicsDevice = graphics.GraphicsDevice;
			_loaded.Clear();
			_contentManagers.Clear();
			TimeManager.TimeFactor = 1;
			SpriteManager.Clear();
			TextManager.Texts.Clear();
			ShapeManager.Shapes.Clear();
			ModelManager.Models.Clear();
			AudioManager.PositionedSounds.Clear();
			if (_graphicsDevice != null)
				SpriteManager.Camera.AspectRatio = _graphicsDevice.Viewport.AspectRatio;
		}

		/// <summary>Time, input, then the motion of everything the managers hold.</summary>
		public static void Update(GameTime gameTime)
		{
			float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds * TimeManager.TimeFactor;
			TimeManager.SecondDifference = seconds;
			InputManager.Update();
			_frame++;
			List<PositionedObject> objects = new List<PositionedObject>();
			objects.AddRange(SpriteManager.Cameras);
			objects.AddRange(SpriteManager.Sprites);
			objects.AddRange(SpriteManager.Particles);
			objects.AddRange(SpriteManager.Emitters);
			objects.AddRange(TextManager.Texts);
			objects.AddRange(ShapeManager.Shapes);
			objects.AddRange(AudioManager.PositionedSounds);
			foreach (PositionedModel model in ModelManager.Models)
				if (model.IsAutomaticallyUpdated)
					objects.Add(model);
			foreach (PositionedObject o in objects)
				o.Activity(_frame, seconds);
			foreach (PositionedObject o in objects)
			{
				o.UpdateDependencies();
				o.UpdateChildren();
			}
			foreach (Sprite particle in SpriteManager.Particles.ToArray())
				if (particle._secondsToLive == 0)
					SpriteManager.RemoveSprite(particle);
		}

		/// <summary>Nothing is rendered: the screen is only cleared.</summary>
		public static void Draw()
		{
			if (_graphicsDevice != null)
				_graphicsDevice.Clear(SpriteManager.Camera.BackgroundColor);
		}

		public static T Load<T>(string assetName)
		{
			return Load<T>(assetName, "Global");
		}

		/// <summary>Loads once per content manager; see Unload.</summary>
		public static T Load<T>(string assetName, string contentManagerName)
		{
			Dictionary<string, object> loaded;
			if (!_loaded.TryGetValue(contentManagerName, out loaded))
				_loaded[contentManagerName] = loaded = new Dictionary<string, object>();
			object asset;
			if (!loaded.TryGetValue(assetName, out asset) && (asset = Read<T>(assetName, contentManagerName)) != null)
				loaded[assetName] = asset;
			return (T)asset;
		}

		/// <summary>Forgets what was loaded into the content manager and frees what was read from files.</summary>
		public static void Unload(string contentManagerName)
		{
			_loaded.Remove(contentManagerName);
			ContentManager content;
			if (_contentManagers.TryGetValue(contentManagerName, out content))
				content.Unload();
		}

		/// <summary>Forgets one asset loaded into the content manager.</summary>
		public static void Unload(object asset, string contentManagerName)
		{
			Dictionary<string, object> loaded;
			if (!_loaded.TryGetValue(contentManagerName, out loaded))
				return;
			foreach (KeyValuePair<string, object> pair in new List<KeyValuePair<string, object>>(loaded))
				if (pair.Value == asset)
					loaded.Remove(pair.Key);
		}

		/// <summary>A path under the game's folder, written with '/' whatever the system.</summary>
		internal static string FullPath(string path)
		{
			path = path.Replace('\\', '/');
			return Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
		}

		static object Read<T>(string assetName, string contentManagerName)
		{
			string path = FullPath(assetName);
			if (File.Exists(path + ".xnb") && _game != null)
			{
				ContentManager content;
				if (!_contentManagers.TryGetValue(contentManagerName, out content))
					_contentManagers[contentManagerName] = content = new ContentManager(_game.Services, AppContext.BaseDirectory);
				return content.Load<T>(path);
			}
			if (typeof(T) == typeof(Texture2D))
			{
				foreach (string file in new string[] { path, path + ".png", path + ".jpg", path + ".bmp" })
					if (File.Exists(file) && _graphicsDevice != null)
						using (Stream stream = File.OpenRead(file))
						{
							Texture2D texture = Texture2D.FromStream(_graphicsDevice, stream);
							texture.Name = assetName;
							return texture;
						}
				return BlankTexture(assetName);
			}
			if (typeof(T) == typeof(Model))
				return _graphicsDevice == null ? null : new Model(_graphicsDevice, new List<ModelBone>(), new List<ModelMesh>());
			if (typeof(T) == typeof(Scene))
			{
				Scene scene = new Scene();
				scene._blankTexture = BlankTexture(assetName);
				return scene;
			}
			if (typeof(T) == typeof(SpriteRig))
			{
				SpriteRig rig = new SpriteRig();
				rig._blankTexture = BlankTexture(assetName);
				return rig;
			}
			if (typeof(T) == typeof(EmitterList))
			{
				EmitterList emitters = new EmitterList();
				for (int i = 0; i < BlankEmitterCount; i++)
					emitters.Add(new Emitter());
				return emitters;
			}
			if (typeof(T) == typeof(AnimationChainList))
			{
				AnimationChain chain = new AnimationChain();
				chain.Name = assetName;
				chain.Add(new AnimationFrame(BlankTexture(assetName), 0.1f));
				AnimationChainList chains = new AnimationChainList();
				chains.Add(chain);
				return chains;
			}
			return null;
		}

		/// <summary>A 2 by 2 white texture standing in for missing art.</summary>
		internal static Texture2D BlankTexture(string name)
		{
			if (_graphicsDevice == null)
				return null;
			Texture2D texture = new Texture2D(_graphicsDevice, 2, 2);
			texture.SetData(new Color[] { Color.White, Color.White, Color.White, Color.White });
			texture.Name = name;
			return texture;
		}
	}
}
