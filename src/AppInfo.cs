using UnityEngine;

/// <summary>
/// What the app reports about itself to the servers and on screen.
/// </summary>
public static class AppInfo
{
	public static string Version
	{
		get { return Application.version; }
	}

#if PLATFORM_ANDROID
	public const string PlatformName = "Android";
#else
	public const string PlatformName = "iOS";
#endif
}
