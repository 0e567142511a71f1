/*
 * Switches the active Unity Localization locale by its index in the available-locales list and
 * records the calling object as the static Instance.
 */
using UnityEngine.Localization.Settings;

namespace _Project.Scripts.Managers
{
	public class LangManager
	{
		public static LangManager Instance { get; private set; }

		public void Initialize(int lang)
		{
			Instance = this;

			// An index outside the Locales list throws here, but Instance has already been
			// assigned.
			LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[lang];
		}
	}
}
