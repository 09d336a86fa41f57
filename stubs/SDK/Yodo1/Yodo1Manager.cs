// Stands in for the Yodo1 SDK manager's callback type: the SDK answers ads and shares with a JSON message.
public class Yodo1Manager
{
	public delegate void Callback(string msg);
}
