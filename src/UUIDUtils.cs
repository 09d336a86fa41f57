using UnityEngine;

public static class UUIDUtils
{
	public static string GenerateUUID()
	{
		return System.Guid.NewGuid().ToString();
	}

	/// <summary>
	/// The device's own id, the same on every run.
	/// </summary>
	public static string GetUniqueDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
