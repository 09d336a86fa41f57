// Stands in for Prime31's EtceteraAndroid native share sheet: it records what was shared.
public static class EtceteraAndroid
{
	// What the last share held: text, subject, chooser title, image path
	public static string[] lastShared;

	public static void shareWithNativeShareIntent(string text, string subject, string chooserText, string fullPathToImage)
	{
		lastShared = new[] { text, subject, chooserText, fullPathToImage };
	}
}
