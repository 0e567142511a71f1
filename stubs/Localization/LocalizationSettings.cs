// Stand-in for Unity Localization: the settings hold the available locales and the selected one.
using System.Collections.Generic;

namespace UnityEngine.Localization
{
	public class Locale { }
}

namespace UnityEngine.Localization.Settings
{
	public class LocalesProvider
	{
		public List<Locale> Locales { get; } = new List<Locale>();
	}

	public static class LocalizationSettings
	{
		public static LocalesProvider AvailableLocales { get; private set; } = new LocalesProvider();
		public static Locale SelectedLocale { get; set; }

		internal static void Reset()
		{
			AvailableLocales = new LocalesProvider();
			SelectedLocale = null;
		}
	}
}
