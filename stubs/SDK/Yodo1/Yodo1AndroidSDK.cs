// Stands in for the Yodo1 Android SDK's channel and sign-in queries: a build of no special channel where nobody signs in.
public static class Yodo1AndroidSDK
{
	// The distribution channel the build was made for
	public static string channelName = string.Empty;

	// How many times the sign-in screen was asked for
	public static int loginShown;

	public static string getChannelName()
	{
		return channelName;
	}

	public static bool ifShowLogin()
	{
		return false;
	}

	public static bool isUseOPPO()
	{
		return false;
	}

	public static void ShowLogin()
	{
		loginShown++;
	}
}
