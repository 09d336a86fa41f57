/// <summary>
/// Why a versus link ended; NetManager.GetNetPopupStrings gives the popup text for each.
/// </summary>
public enum NetDisconnectReason
{
	Unknown,
	ServerShutdown,
	ServerFull,
	ConnectionFailed,
	ConnectionLost
}
