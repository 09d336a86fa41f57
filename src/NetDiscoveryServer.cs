/// <summary>
/// A versus server found on the local network, as its answer to discovery describes it.
/// </summary>
public class NetDiscoveryServer
{
	public string Address { get; set; }
	public string ServerName { get; set; }
	public string AvatarName { get; set; }
	public string GameCode { get; set; }
	public NetCommType CommType { get; set; }
}
