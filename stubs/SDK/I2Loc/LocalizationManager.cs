// Stands in for I2 Localization's LocalizationManager: the current language and the translations of terms.
using System.Collections.Generic;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static string CurrentLanguage = "English";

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
