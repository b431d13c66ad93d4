// Stand-in for the FlatRedBall engine's post-processing (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FlatRedBall.Graphics.PostProcessing
{
	/// <summary>A full-screen effect; it keeps whether it is on and its settings.</summary>
	public class PostProcessingEffect
	{
		internal bool _enabled;
	}

	public class RadialBlur : PostProcessingEffect
	{
		public float Length;
	}

	public class ShockwavePostProcessing : PostProcessingEffect
	{
		Vector3 _center;

		public void SetCenter(Vector3 center)
		{
			_center = center;
		}
	}

	/// <summary>Turns the named effects on and off.</summary>
	public static class PostProcessingControl
	{
		static readonly Dictionary<string, PostProcessingEffect> _effects = new Dictionary<string, PostProcessingEffect>();

		/// <summary>Turns the effect on and returns it; "RadialBlur" and "Shockwave" have their own kinds.</summary>
		public static PostProcessingEffect EnablePostProcessing(string name)
		{
			PostProcessingEffect effect;
			if (!_effects.TryGetValue(name, out effect))
				_effects[name] = effect = name == "RadialBlur" ? new RadialBlur() : name == "Shockwave" ? new ShockwavePostProcessing() : new PostProcessingEffect();
			effect._enabled = true;
			return effect;
		}

		public static void DisablePostProcessing(string name)
		{
			PostProcessingEffect effect;
			if (_effects.TryGetValue(name, out effect))
				effect._enabled = false;
		}

		public static void DisableAllPostProcessing()
		{
			foreach (PostProcessingEffect effect in _effects.Values)
				effect._enabled = false;
		}
	}
}
