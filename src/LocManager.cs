using System;
using I2.Loc;

/// <summary>
/// Swaps NGUI font replacements to fit the current I2 language and restores the defaults on
/// destroy.
/// </summary>
public class LocManager : Singleton<LocManager>
{
	[Serializable]
	public class FontSet
	{
		public UIFont title;
		public UIFont header;
		public UIFont general;
		public UIFont button;
		public UIFont name;
		public UIFont numbers;
		public UIFont numbersbmp;
	}

	[Serializable]
	public class LanguageFontData
	{
		public string languageName;
		public FontSet fontOverrides;
	}

	/// <summary>
	/// Raised only when SetLanguage actually changes the language, after fonts have been swapped.
	/// </summary>
	public static Action LanguageChanged;

	// Font references
	public FontSet fontReferences;
	// Determines which fonts will display whenever we have set the language to the given language
	public LanguageFontData[] fontMap;

	/// <summary>
	/// Each reference font's replacement as set in the scene, taken in Awake before any language
	/// override.
	/// </summary>
	private FontSet m_fontDefaults = new FontSet();

	public bool IsCurrentLanguage(string languageName)
	{
		return LanguageSource.AreTheSameLanguage(LocalizationManager.CurrentLanguage, languageName);
	}

	// Properly sets the language through I2 and trigger any other language dependency changing
	public void SetLanguage(string languageName)
	{
		// Set the language
		string oldLanguage = LocalizationManager.CurrentLanguage;
		LocalizationManager.CurrentLanguage = languageName;

		// If the language is changed, update resources that need to be localised
		if (LocalizationManager.CurrentLanguage != oldLanguage)
		{
			// Set up new font
			SetUpLanguageFonts();

			if (LanguageChanged != null)
			{
				LanguageChanged();
			}
		}
	}

	private void InitFont(UIFont fontRef, ref UIFont fontDefault)
	{
		// Cache default fonts
		if (fontRef != null && fontRef.replacement == null)
		{
			Log.Warning("FONT: {0} has no replacement. Set its replacement to the default font for {0}.", fontRef.fontName);
		}

		// A null fontRef is not guarded against here, so every reference field must be assigned.
		fontDefault = fontRef.replacement;
	}

	protected override void Awake()
	{
		base.Awake();

		// Cache default fonts
		InitFont(fontReferences.title, ref m_fontDefaults.title);
		InitFont(fontReferences.header, ref m_fontDefaults.header);
		InitFont(fontReferences.general, ref m_fontDefaults.general);
		InitFont(fontReferences.button, ref m_fontDefaults.button);
		InitFont(fontReferences.name, ref m_fontDefaults.name);
		InitFont(fontReferences.numbers, ref m_fontDefaults.numbers);
	}

	/// <summary>
	/// Runs after every Awake, so the defaults are cached before any override is applied.
	/// </summary>
	private void Start()
	{
		// Font must be set because the localisation asset bundles may not contain the default fonts for the app version
		SetUpLanguageFonts();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Set all fonts back to their defaults
		fontReferences.title.replacement = m_fontDefaults.title;
		fontReferences.header.replacement = m_fontDefaults.header;
		fontReferences.general.replacement = m_fontDefaults.general;
		fontReferences.button.replacement = m_fontDefaults.button;
		fontReferences.name.replacement = m_fontDefaults.name;
		fontReferences.numbers.replacement = m_fontDefaults.numbers;
	}

	private void SetUpLanguageFonts()
	{
		// Loc resource occurs before the language change, so cache new language name
		string languageName = LocalizationManager.CurrentLanguage;
		// Get the language's font configuration
		LanguageFontData data = Array.Find(fontMap, elem => string.Equals(elem.languageName, languageName, StringComparison.OrdinalIgnoreCase));

		if (data == null)
		{
			// Look for an equalivent language, e.g. "Dutch" is the same as "Netherlands" in I2 settings
			data = Array.Find(fontMap, elem => LanguageSource.AreTheSameLanguage(elem.languageName, languageName));
		}

		// Found a configuration
		if (data != null)
		{
			// Set up override fonts, use default if it's not defined
			fontReferences.title.replacement = data.fontOverrides.title ? data.fontOverrides.title : m_fontDefaults.title;
			fontReferences.header.replacement = data.fontOverrides.header ? data.fontOverrides.header : m_fontDefaults.header;
			fontReferences.general.replacement = data.fontOverrides.general ? data.fontOverrides.general : m_fontDefaults.general;
			fontReferences.button.replacement = data.fontOverrides.button ? data.fontOverrides.button : m_fontDefaults.button;
			fontReferences.name.replacement = data.fontOverrides.name ? data.fontOverrides.name : m_fontDefaults.name;
			fontReferences.numbers.replacement = data.fontOverrides.numbers ? data.fontOverrides.numbers : m_fontDefaults.numbers;
		}
		else
		{
			// Without a match the fonts keep their current replacements, which may still be the
			// previous language's overrides.
			Log.Warning("No font data found for language: " + languageName + "! Defaulting to base font.");
		}
	}
}
