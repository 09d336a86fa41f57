// Stands in for I2 Localization's LanguageSource: language names compared without their region.
namespace I2.Loc
{
	public class LanguageSource
	{
		// "Chinese (PRC)" and "chinese" are the same language
		public static bool AreTheSameLanguage(string language1, string language2)
		{
			return string.Equals(withoutRegion(language1), withoutRegion(language2), System.StringComparison.OrdinalIgnoreCase);
		}

		static string withoutRegion(string language)
		{
			int region = language.IndexOf('(');
			return (region < 0 ? language : language.Substring(0, region)).Trim();
		}
	}
}
