using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Finds versus servers on the local network: asks by UDP broadcast (and on this device) every
/// queryInterval and lists the servers that answer, in the order first heard. A server that stops
/// answering leaves the list after serverTimeout. Replies are read on a background thread and
/// taken in Update.
/// </summary>
public class NetDiscovery : Singleton<NetDiscovery>
{
	public const string QueryTag = "versus?";
	public const string ReplyTag = "versus!";

	public float queryInterval = 1.0f;
	public float serverTimeout = 3.0f;

	private UdpClient m_udp;
	private ConcurrentQueue<KeyValuePair<IPEndPoint, byte[]>> m_replies;
	private Dictionary<string, float> m_heardTimes = new Dictionary<string, float>();
	private float m_nextQueryTime;

	public List<NetDiscoveryServer> ServerList { get; private set; }

	public void Init()
	{
		if (m_udp != null)
		{
			return;
		}
		m_udp = new UdpClient(0);
		m_udp.EnableBroadcast = true;
		m_nextQueryTime = 0.0f;

		UdpClient udp = m_udp;
		ConcurrentQueue<KeyValuePair<IPEndPoint, byte[]>> replies = m_replies = new ConcurrentQueue<KeyValuePair<IPEndPoint, byte[]>>();
		NetManager.RunInBackground(() =>
		{
			while (true)
			{
				IPEndPoint sender = null;
				byte[] data = udp.Receive(ref sender);
				replies.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(sender, data));
			}
		});
	}

	public void Shutdown()
	{
		if (m_udp != null)
		{
			m_udp.Close();
			m_udp = null;
		}
		ServerList.Clear();
		m_heardTimes.Clear();
	}

	private void Ask(IPAddress address)
	{
		byte[] query = Encoding.UTF8.GetBytes(QueryTag);
		try
		{
			m_udp.Send(query, query.Length, new IPEndPoint(address, NetManager.Instance.DiscoveryPort));
		}
		catch (SocketException)
		{
			// No route for it on this network
		}
	}

	private void Heard(IPEndPoint sender, byte[] data, float time)
	{
		NetDiscoveryServer server = new NetDiscoveryServer();
		server.Address = sender.Address.ToString();
		try
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			if (reader.ReadString() != ReplyTag)
			{
				return;
			}
			server.ServerName = reader.ReadString();
			server.AvatarName = reader.ReadString();
			server.GameCode = reader.ReadString();
			server.CommType = (NetCommType)reader.ReadByte();
		}
		catch (EndOfStreamException)
		{
			return;
		}

		// A server that answers as before keeps its entry; one that changed is replaced in place
		int index = ServerList.FindIndex(s => s.Address == server.Address);
		if (index < 0)
		{
			ServerList.Add(server);
		}
		else
		{
			NetDiscoveryServer known = ServerList[index];
			if (known.ServerName != server.ServerName || known.AvatarName != server.AvatarName || known.GameCode != server.GameCode || known.CommType != server.CommType)
			{
				ServerList[index] = server;
			}
		}
		m_heardTimes[server.Address] = time;
	}

	protected override void Awake()
	{
		base.Awake();
		ServerList = new List<NetDiscoveryServer>();
	}

	protected override void OnDestroy()
	{
		Shutdown();
		base.OnDestroy();
	}

	private void Update()
	{
		if (m_udp == null)
		{
			return;
		}

		float time = Time.realtimeSinceStartup;
		if (time >= m_nextQueryTime)
		{
			m_nextQueryTime = time + queryInterval;
			Ask(IPAddress.Broadcast);
			Ask(IPAddress.Loopback);
		}

		KeyValuePair<IPEndPoint, byte[]> reply;
		while (m_replies.TryDequeue(out reply))
		{
			Heard(reply.Key, reply.Value, time);
		}
		ServerList.RemoveAll(s => time - m_heardTimes[s.Address] > serverTimeout);
	}
}
