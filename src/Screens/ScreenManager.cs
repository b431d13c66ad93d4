using System;
using FlatRedBall;
using FlatRedBall.Graphics;

namespace Trashman.Screens
{
	/// <summary>
	/// Runs the current screen each frame and, once it has finished, destroys it and creates the
	/// screen it names. Screens are created from their full type name.
	/// </summary>
	public static class ScreenManager
	{
		static Screen _currentScreen;
		static Layer _nextScreenLayer;

		/// <summary>
		/// The layer the screen being created is given, read by the Screen constructor.
		/// </summary>
		public static Layer NextScreenLayer
		{
			get { return _nextScreenLayer; }
		}

		public static void Start(string screenToStartWith)
		{
			_currentScreen = LoadScreen(screenToStartWith, false);
			GameSetting.CurrentScreen = _currentScreen;
		}

		public static void Activity()
		{
			_currentScreen.Activity();

			if (_currentScreen.IsActivityFinished)
			{
				string nextScreen = _currentScreen.NextScreen;
				Screen nextScreenInstance = _currentScreen.NextScreenInstance;
				object[] nextScreenArgs = _currentScreen.NextScreenArgs;
				_currentScreen.Destroy();

				_currentScreen = nextScreenInstance ?? LoadScreen(nextScreen, null, nextScreenArgs);
				GameSetting.CurrentScreen = _currentScreen;
			}
		}

		public static Screen LoadScreen(string screen, bool useNewLayer)
		{
			return LoadScreen(screen, useNewLayer ? SpriteManager.AddLayer() : null);
		}

		public static Screen LoadScreen(string screen, Layer layerToLoadScreenOn)
		{
			return LoadScreen(screen, layerToLoadScreenOn, null);
		}

		static Screen LoadScreen(string screen, Layer layer, object[] args)
		{
			_nextScreenLayer = layer;
			Screen newScreen = (Screen)Activator.CreateInstance(Type.GetType(screen, true), args);
			_nextScreenLayer = null;
			return newScreen;
		}
	}
}
