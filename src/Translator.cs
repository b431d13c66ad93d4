using FlatRedBall.Graphics;

namespace Trashman
{
	/// <summary>
	/// The language the game runs in, chosen at start, and the fonts its texts need.
	/// </summary>
	public static class Translator
	{
		public enum Lang
		{
			English,
			French,
			Italish,
			German,
			Spanish,
			Portuguese,
			Japanese,
		}

		static Lang _currentLang = Lang.English;

		public static Lang GetCurrentLang()
		{
			return _currentLang;
		}

		public static void SetCurrentLang(Lang lang)
		{
			_currentLang = lang;
		}

		/// <summary>
		/// For a language the global fonts lack glyphs for: its own fonts replace them.
		/// </summary>
		public static void SetForeignFont(BitmapFont speechFont, BitmapFont captionFont)
		{
			GameSetting.SpeechFont = speechFont;
			GameSetting.CaptionFont = captionFont;
		}
	}
}
