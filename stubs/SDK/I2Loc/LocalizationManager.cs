// Stands in for I2 Localization's LocalizationManager: the current language, kept across starts, and the translations of terms.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		// The chosen language, kept in PlayerPrefs
		public static string CurrentLanguage
		{
			get { return PlayerPrefs.GetString("language", "English"); }
			set { PlayerPrefs.SetString("language", value); }
		}

		// Translations per language, then per term; a term with none shows as itself
		public static readonly Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>();

		public static string GetTermTranslation(string term)
		{
			Dictionary<string, string> terms;
			string translation;
			if (term != null && Translations.TryGetValue(CurrentLanguage, out terms) && terms.TryGetValue(term, out translation))
				return translation;
			return term;
		}
	}
}
