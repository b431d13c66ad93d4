/*
 * Plays the game's sound effects and music through the FlatRedBall AudioManager. Each registered
 * effect is wrapped in a DelayedSound that ignores replays until its cooldown has run out.
 * SoundLibrary.Update must run every frame to tick those cooldowns and to drive the timed
 * repeating sound started by PlayLoopSound. Initialize has to be called before any other member,
 * because it creates both dictionaries the rest of the class reads. Music is loaded into a cache
 * keyed by filename and fetched back by that same name.
 */
using FlatRedBall.Audio;
using FlatRedBall;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;

namespace Trashman
{
    /// <summary>
    /// Throttles one sound. _cooldownTime starts at 0, so the first Play is heard; after that, Play
    /// calls are dropped until Update has subtracted _delayTime seconds of frame time. The cooldown
    /// can go below zero, and Play still treats that as ready.
    /// </summary>
    public class DelayedSound
    {
        Sound _sound;
        float _delayTime;
        float _cooldownTime;

        public DelayedSound(Sound sound, float delayTime)
        {
            _sound = sound;
            _delayTime = delayTime;
        }

        public void Play()
        {
            if (_cooldownTime <= 0.0f)
            {
                _sound.Play();
                _cooldownTime = _delayTime;
            }
        }

        public void Update()
        {
            if (_cooldownTime > 0.0f)
            {
                _cooldownTime -= FlatRedBall.TimeManager.SecondDifference;
            }
        }
    }

    public static class SoundLibrary
    {
        static Dictionary<SoundFile, DelayedSound> _soundDict;
        static Dictionary<string, Song> _bgm;

        /// <summary>
        /// _playTime counts down how long the loop keeps going, _soundTime counts down to the next
        /// repeat, and _loopTime is the gap that _soundTime is reset to after each play.
        /// </summary>
        static float _soundTime;
        static float _loopTime;
        static float _playTime;
        static string _loopSoundName;

        public static void Initialize()
        {
            _soundDict = new Dictionary<SoundFile, DelayedSound>();
            // Delays are set per effect. For example, two Boom requests 0.1 s apart produce only
            // one sound, because Boom's cooldown is 0.2 s.
            _soundDict.Add(SoundFile.Boom, new DelayedSound(AudioManager.GetSound("boom"), 0.2f));
            _soundDict.Add(SoundFile.HPRefill, new DelayedSound(AudioManager.GetSound("refill_hp"), 0.1f));
            _soundDict.Add(SoundFile.Number, new DelayedSound(AudioManager.GetSound("number"), 0.1f));
            _soundDict.Add(SoundFile.EMPBlast, new DelayedSound(AudioManager.GetSound("photon_blast"), 0.1f));
            _bgm = new Dictionary<string, Song>();
            _soundTime = 0;
            _loopTime = 0;
            _playTime = 0;
        }

        public static void Update()
        {
            // Returning early also freezes every cooldown and the loop timer until audio is
            // initialized.
            if (!AudioManager.IsInitialized)
            {
                return;
            }
            foreach (DelayedSound sound in _soundDict.Values)
            {
                sound.Update();
            }
            if (_playTime > 0.0f)
            {
                _playTime -= TimeManager.SecondDifference;
                _soundTime -= TimeManager.SecondDifference;
                // Example: PlayLoopSound("x", 1.0f, 0.3f) with _soundTime at 0 plays on the first
                // frame and then about every 0.3 s, giving roughly four plays before _playTime
                // runs out.
                if (_soundTime <= 0.0f)
                {
                    _soundTime = _loopTime;
                    AudioManager.PlaySound(_loopSoundName);
                }
            }
        }

        public static void PlayLoopSound(string soundName, float playTime, float gapTime)
        {
            if (!AudioManager.IsInitialized)
            {
                return;
            }
            // A new call replaces any loop in progress. _soundTime is not reset, so the first play
            // waits for whatever remains of the previous gap.
            _loopSoundName = soundName;
            _playTime = playTime;
            _loopTime = gapTime;
        }

        public static void PlaySound(SoundFile sound)
        {
            if (!AudioManager.IsInitialized)
            {
                return;
            }
            // The indexer throws KeyNotFoundException for any SoundFile that Initialize did not
            // register.
            _soundDict[sound].Play();
        }

        public static Song GetMusic(string name)
        {
            return _bgm[name];
        }

        public static void LoadMusic(string filename)
        {
            // Removing the entry first lets a reload replace the cached Song; otherwise Add would
            // throw on the duplicate key. The key is the bare filename, while the load path is
            // prefixed with Content/AUD/.
            if (_bgm.ContainsKey(filename))
            {
                _bgm.Remove(filename);
            }
            _bgm.Add(filename, FlatRedBallServices.Load<Song>("Content/AUD/" + filename));
        }

        public static void LoadMusic(string filename, string contentManagerName)
        {
            if (_bgm.ContainsKey(filename))
            {
                _bgm.Remove(filename);
            }
            _bgm.Add(filename, FlatRedBallServices.Load<Song>("Content/AUD/" + filename, contentManagerName));
        }
    }
}
