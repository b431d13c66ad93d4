// Stand-in for the Steam client wrapper (SteamWrapper.Steamworks), a sign-in and store service
// that can't be had here. It acts as a running Steam client: Initialize succeeds, no DLC is
// owned (only a test may add one), the game language follows the machine's locale, and
// achievements unlocked in this run are remembered in memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SteamWrapper
{
    public unsafe class Steamworks
    {
        public static readonly Steamworks Instance = new Steamworks();

        /// <summary>DLC application ids owned by this user; nobody has bought any.</summary>
        public readonly HashSet<int> InstalledDLC = new HashSet<int>();

        private readonly HashSet<int> _unlocked = new HashSet<int>();
        private IntPtr _language;

        public bool Initialize()
        {
            return true;
        }

        public void Update()
        {
        }

        public bool IsDLCInstalled(int appID)
        {
            return InstalledDLC.Contains(appID);
        }

        /// <summary>
        /// The Steam name of the language of the machine's locale (LANG), as a C string.
        /// </summary>
        public sbyte* GetCurrentGameLanguage()
        {
            if (_language == IntPtr.Zero)
                _language = Marshal.StringToHGlobalAnsi(LanguageOf(Environment.GetEnvironmentVariable("LANG")));
            return (sbyte*)_language;
        }

        public void UnlockAchievement(int index)
        {
            _unlocked.Add(index);
        }

        public bool CheckAchievement(int index)
        {
            return _unlocked.Contains(index);
        }

        private static string LanguageOf(string locale)
        {
            string code = (locale ?? "").Split('_', '.', '-')[0].ToLowerInvariant();
            switch (code)
            {
                case "it": return "italian";
                case "de": return "german";
                case "pt": return "portuguese";
                case "fr": return "french";
                case "es": return "spanish";
                case "ja": return "japanese";
                default: return "english";
            }
        }
    }
}
