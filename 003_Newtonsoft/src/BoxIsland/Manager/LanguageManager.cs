/*
 * Forwards language changes and text lookups to the SmartLocalization singleton.
 */
using UnityEngine;
namespace BoxIsland.Manager
{
	public class LanguageManager : ILanguageManager 
	{
		private LanguageManager ()
		{
		}

		private static readonly LanguageManager instance = new LanguageManager ();
		public static LanguageManager Instance
		{
			get
			{
				return instance;
			}
		}

		public void ChangeLanguage (string languageCode)
		{
			SmartLocalization.LanguageManager.Instance.ChangeLanguage (languageCode);
			// Repeated after each change so the localization object survives scene loads.
			Object.DontDestroyOnLoad(SmartLocalization.LanguageManager.Instance); //Keep SmartLocalizationManager when loading a new scene
		}

		public string GetTextValue (string localizedKey)
		{
			return SmartLocalization.LanguageManager.Instance.GetTextValue (localizedKey);
		}
	}
}
