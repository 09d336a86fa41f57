using System;

public static class TimeUtils
{
	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static int GetCurrentUnixTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
