// Stand-in for the FlatRedBall engine's XACT audio (written from the game's calls; silent).
using System.Collections.Generic;

namespace FlatRedBall.Audio
{
	/// <summary>A sound cue; silent, it only knows whether it is playing.</summary>
	public class Sound
	{
		bool _isPlaying;

		public bool IsPlaying { get { return _isPlaying; } }

		public void Play()
		{
			_isPlaying = true;
		}

		public void Stop()
		{
			_isPlaying = false;
		}
	}

	/// <summary>A sound cue placed in the world; silent, it only knows whether it is playing.</summary>
	public class PositionedSound : PositionedObject
	{
		internal readonly Sound _sound;

		internal PositionedSound(string name)
		{
			_sound = new Sound();
			Name = name;
		}

		public void Play()
		{
			_sound.Play();
		}

		public void Stop()
		{
			_sound.Stop();
		}
	}

	/// <summary>The XACT engine: silent, it keeps its settings and the cues handed out.</summary>
	public static class AudioManager
	{
		static bool _isInitialized;
		public static readonly Dictionary<string, float> GlobalVariables = new Dictionary<string, float>();
		/// <summary>Where the sounds are heard from.</summary>
		public static readonly PositionedObject SoundListener = new PositionedObject();
		internal static readonly List<PositionedSound> PositionedSounds = new List<PositionedSound>();

		public static bool IsInitialized { get { return _isInitialized; } }

		public static void Initialize(string settingsFile, string waveBankFile, string soundBankFile)
		{
			_isInitialized = true;
		}

		public static void PlaySound(string cueName)
		{
			GetSound(cueName).Play();
		}

		public static Sound GetSound(string cueName)
		{
			return new Sound();
		}

		public static PositionedSound GetPositionedSound(string cueName)
		{
			PositionedSound sound = new PositionedSound(cueName);
			PositionedSounds.Add(sound);
			return sound;
		}

		/// <summary>Stops the sound and takes it out of the manager and every list.</summary>
		public static void RemovePositionedSound(PositionedSound sound)
		{
			sound.Stop();
			PositionedSounds.Remove(sound);
			sound.RemoveSelfFromListsBelongingTo();
		}
	}
}
