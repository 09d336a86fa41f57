using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Hosts a versus game: accepts players over TCP, answers discovery over UDP, keeps the
/// ServerBlackboard and sends it to every player whenever it has changed. The host plays through
/// its own NetClient, connected over loopback. Sockets are served on background threads; requests
/// are applied in Update, on the main thread.
/// </summary>
public class NetServer : Singleton<NetServer>
{
	// Seconds between pings, and the round trips (milliseconds) up to which a ping counts as low
	// or medium
	public float pingInterval = 1.0f;
	public int lowPingTime = 150;
	public int mediumPingTime = 400;

	private TcpListener m_listener;
	private UdpClient m_discovery;
	private ConcurrentQueue<NetManager.Connection> m_accepted = new ConcurrentQueue<NetManager.Connection>();
	private List<NetManager.Connection> m_connections = new List<NetManager.Connection>();
	private float m_nextPingTime;

	public NetServerState State { get; private set; }
	public ServerBlackboard ServerBlackboard { get; private set; }
	public NetCommType FirstCommType { get; private set; }
	public string GameCode { get; private set; }

	// The term for why Init failed
	public string ErrorMessage { get; private set; }

	public bool IsHosting
	{
		get { return State == NetServerState.Hosting; }
	}

	/// <summary>
	/// Starts hosting on the local network and connects the local player; false if the ports are
	/// taken, as by another game hosted on this device.
	/// </summary>
	public bool Init()
	{
		try
		{
			m_listener = new TcpListener(IPAddress.Any, NetManager.Instance.port);
			m_listener.Start();
			m_discovery = new UdpClient(new IPEndPoint(IPAddress.Any, NetManager.Instance.DiscoveryPort));
		}
		catch (SocketException)
		{
			Shutdown();
			ErrorMessage = "MP_ERROR_CANNOT_HOST";
			return false;
		}

		ErrorMessage = string.Empty;
		State = NetServerState.Hosting;
		FirstCommType = NetCommType.WiFi;
		GameCode = NetUtilsTNet.GetGameCode(NetUtilsTNet.LocalAddresses[0].address);
		ServerBlackboard = new ServerBlackboard();
		m_nextPingTime = 0.0f;

		// Discovery is answered with the host's name and avatar and the game code
		MemoryStream reply = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(reply);
		writer.Write(NetDiscovery.ReplyTag);
		writer.Write(string.IsNullOrEmpty(OnlineManager.Instance.PlayerName) ? SaveGameManager.LocalPlayerName : OnlineManager.Instance.PlayerName);
		writer.Write(SaveGameManager.LocalPlayerAvatar.name);
		writer.Write(GameCode);
		writer.Write((byte)FirstCommType);
		byte[] replyData = reply.ToArray();

		TcpListener listener = m_listener;
		UdpClient discovery = m_discovery;
		NetManager.RunInBackground(() =>
		{
			while (true)
			{
				m_accepted.Enqueue(new NetManager.Connection(listener.AcceptTcpClient()));
			}
		});
		NetManager.RunInBackground(() =>
		{
			while (true)
			{
				IPEndPoint sender = null;
				if (Encoding.UTF8.GetString(discovery.Receive(ref sender)) == NetDiscovery.QueryTag)
				{
					discovery.Send(replyData, replyData.Length, sender);
				}
			}
		});

		Singleton<NetClient>.Instance.Connect(IPAddress.Loopback.ToString(), FirstCommType);
		return true;
	}

	/// <summary>
	/// Tells every player the server is shutting down and stops hosting.
	/// </summary>
	public void Shutdown()
	{
		NetManager.Connection connection;
		while (m_accepted.TryDequeue(out connection))
		{
			m_connections.Add(connection);
		}
		foreach (NetManager.Connection c in m_connections)
		{
			c.Send(new BlackboardMessage(BlackboardMessageType.Disconnect, (int)NetDisconnectReason.ServerShutdown));
			c.Close();
		}
		m_connections.Clear();

		if (m_listener != null)
		{
			m_listener.Stop();
			m_listener = null;
		}
		if (m_discovery != null)
		{
			m_discovery.Close();
			m_discovery = null;
		}
		State = NetServerState.Idle;
	}

	private void SendToPlayers(BlackboardMessageType type, Action<BinaryWriter> writeValues)
	{
		foreach (NetManager.Connection connection in m_connections)
		{
			if (connection.uid != 0)
			{
				connection.Send(type, writeValues);
			}
		}
	}

	/// <summary>
	/// A new player joins while there is room; a player coming back takes their old place, with
	/// their points and state, and any older link of theirs is dropped.
	/// </summary>
	private void Introduce(NetManager.Connection connection, BinaryReader reader)
	{
		BlackboardPlayer hello = new BlackboardPlayer();
		hello.Read(reader);

		BlackboardPlayer player = ServerBlackboard.GetPlayer(hello.uid);
		if (player == null)
		{
			if (ServerBlackboard.Players.Count >= ServerBlackboard.MaxPlayers)
			{
				connection.Send(new BlackboardMessage(BlackboardMessageType.Disconnect, (int)NetDisconnectReason.ServerFull));
				connection.Close();
				return;
			}
			player = hello;
			player.state = BlackboardPlayer.State.NotReady;
			ServerBlackboard.Players.Add(player);
		}
		else
		{
			m_connections.FindAll(c => c != connection && c.uid == hello.uid).ForEach(c =>
			{
				c.uid = 0;
				c.Close();
			});
			player.displayName = hello.displayName;
			player.avatarName = hello.avatarName;
			player.onlinePlayerId = hello.onlinePlayerId;
			player.unlockedMissions = hello.unlockedMissions;
		}

		connection.uid = player.uid;
		player.connectionState = BlackboardPlayer.ConnectionState.Connected;
		player.IsNegotiationComplete = false;
		ServerBlackboard.IsChanged = true;
	}

	private void Receive(NetManager.Connection connection, BinaryReader reader)
	{
		BlackboardMessageType type = (BlackboardMessageType)reader.ReadByte();
		if (type == BlackboardMessageType.Hello)
		{
			Introduce(connection, reader);
			return;
		}

		// Nothing counts before the hello
		BlackboardPlayer sender = connection.uid != 0 ? ServerBlackboard.GetPlayer(connection.uid) : null;
		if (sender == null)
		{
			return;
		}

		BlackboardMessage message = new BlackboardMessage(type, reader);
		switch (type)
		{
			case BlackboardMessageType.NegotiationComplete:
				sender.IsNegotiationComplete = true;
				ServerBlackboard.IsChanged = true;
				break;

			case BlackboardMessageType.Ping:
				int roundTrip = Environment.TickCount - message.dataInt;
				BlackboardPlayer.PingState pingState = roundTrip <= lowPingTime ? BlackboardPlayer.PingState.Low : roundTrip <= mediumPingTime ? BlackboardPlayer.PingState.Medium : BlackboardPlayer.PingState.High;
				if (sender.pingState != pingState)
				{
					sender.pingState = pingState;
					ServerBlackboard.IsChanged = true;
				}
				break;

			case BlackboardMessageType.Speech:
				if (message.dataInt == 0)
				{
					message.dataInt = sender.uid;
				}
				SendToPlayers(message.type, message.Write);
				break;

			default:
				ServerBlackboard.HandleMessage(sender, message);
				break;
		}
	}

	// A player whose link dropped stays on the blackboard as lost
	private void Drop(NetManager.Connection connection)
	{
		m_connections.Remove(connection);
		connection.Close();
		BlackboardPlayer player = connection.uid != 0 ? ServerBlackboard.GetPlayer(connection.uid) : null;
		if (player != null)
		{
			player.connectionState = BlackboardPlayer.ConnectionState.Lost;
			ServerBlackboard.IsChanged = true;
		}
	}

	protected override void OnDestroy()
	{
		Shutdown();
		base.OnDestroy();
	}

	private void Update()
	{
		if (!IsHosting)
		{
			return;
		}

		NetManager.Connection accepted;
		while (m_accepted.TryDequeue(out accepted))
		{
			m_connections.Add(accepted);
		}

		foreach (NetManager.Connection connection in m_connections.ToArray())
		{
			BinaryReader reader;
			while ((reader = connection.Receive()) != null)
			{
				Receive(connection, reader);
			}
			if (connection.IsClosed)
			{
				Drop(connection);
			}
		}

		if (Time.realtimeSinceStartup >= m_nextPingTime)
		{
			m_nextPingTime = Time.realtimeSinceStartup + pingInterval;
			SendToPlayers(BlackboardMessageType.Ping, new BlackboardMessage(BlackboardMessageType.Ping, Environment.TickCount).Write);
		}
	}

	private void LateUpdate()
	{
		// This frame's requests and the game's own changes go out together
		if (IsHosting && ServerBlackboard.IsChanged)
		{
			ServerBlackboard.IsChanged = false;
			SendToPlayers(BlackboardMessageType.Blackboard, ServerBlackboard.Write);
		}
	}
}
