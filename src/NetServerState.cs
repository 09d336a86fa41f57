/// <summary>
/// Whether this device is hosting a versus game.
/// </summary>
public enum NetServerState
{
	Idle,
	Hosting
}
