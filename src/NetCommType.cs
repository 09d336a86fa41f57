/// <summary>
/// How a versus game is reached: over the local WiFi network, or by a direct link between devices.
/// </summary>
public enum NetCommType
{
	WiFi,
	Multipeer
}
