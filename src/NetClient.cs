using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// This device's side of a versus game, the host's included: connects to a server, introduces the
/// local player, mirrors the server's blackboard and sends the player's requests. What arrives is
/// handed on in Update, on the main thread.
/// </summary>
public class NetClient : Singleton<NetClient>
{
	public event Action<string, NetCommType> Connecting;
	public event Action Ready;
	public event Action<NetDisconnectReason> Disconnected;
	public event Action<ClientBlackboard> BlackboardUpdated;
	public event Action<BlackboardMessage> BlackboardMessageReceived;

	private NetManager.Connection m_connection;
	private string m_address;

	public ClientBlackboard ClientBlackboard { get; private set; }
	public NetCommType CommType { get; private set; }

	// Introduced to the server, with its blackboard received
	public bool IsConnected { get; private set; }

	// Neither connecting nor connected
	public bool IsReadyToConnect
	{
		get { return m_connection == null; }
	}

	// The code others type to join this game; empty when it is not on the local network
	public string GameCode
	{
		get
		{
			if (Singleton<NetServer>.Instance.IsHosting)
			{
				return Singleton<NetServer>.Instance.GameCode;
			}
			return m_address != null ? NetUtilsTNet.GetGameCode(System.Net.IPAddress.Parse(m_address)) : string.Empty;
		}
	}

	// Names of the versus missions someone in the game has unlocked; before joining, only this player's
	public List<string> UnlockedMissions
	{
		get
		{
			List<string> missions = GetLocalUnlockedMissions();
			foreach (BlackboardPlayer player in ClientBlackboard.Players)
			{
				ListUtils.AddRangeUnique(missions, player.unlockedMissions);
			}
			return missions;
		}
	}

	public void Connect(string address, NetCommType commType)
	{
		Disconnect();
		m_address = address;
		CommType = commType;
		ClientBlackboard = new ClientBlackboard(this);
		m_connection = new NetManager.Connection(address, NetManager.Instance.port);

		// The hello waits in the queue until the link is up
		BlackboardPlayer localPlayer = new BlackboardPlayer();
		localPlayer.uid = NetManager.Instance.LocalPlayerUID;
		localPlayer.displayName = string.IsNullOrEmpty(OnlineManager.Instance.PlayerName) ? SaveGameManager.LocalPlayerName : OnlineManager.Instance.PlayerName;
		localPlayer.avatarName = SaveGameManager.LocalPlayerAvatar.name;
		localPlayer.onlinePlayerId = OnlineManager.Instance.LastPlayerId;
		localPlayer.unlockedMissions = GetLocalUnlockedMissions();
		m_connection.Send(BlackboardMessageType.Hello, localPlayer.Write);

		if (Connecting != null)
		{
			Connecting(address, commType);
		}
	}

	// Leaves quietly: no Disconnected event
	public void Disconnect()
	{
		if (m_connection != null)
		{
			m_connection.Close();
			m_connection = null;
		}
		IsConnected = false;
	}

	// Connects again to the last server; false when there is none or a link is still up
	public bool Reconnect()
	{
		if (m_address == null || !IsReadyToConnect)
		{
			return false;
		}
		Connect(m_address, CommType);
		return true;
	}

	public void Send(BlackboardMessage message)
	{
		if (m_connection != null)
		{
			m_connection.Send(message);
		}
	}

	private List<string> GetLocalUnlockedMissions()
	{
		return Singleton<MissionManager>.Instance.multiplayerMissions.FindAll(m => m.Unlocked).ConvertAll(m => m.name);
	}

	private void Lose(NetDisconnectReason reason)
	{
		Disconnect();
		if (Disconnected != null)
		{
			Disconnected(reason);
		}
	}

	private void Receive(BinaryReader reader)
	{
		BlackboardMessageType type = (BlackboardMessageType)reader.ReadByte();
		switch (type)
		{
			case BlackboardMessageType.Blackboard:
				ClientBlackboard.Read(reader);
				// The first blackboard completes the introduction
				if (!IsConnected)
				{
					IsConnected = true;
					Send(new BlackboardMessage(BlackboardMessageType.NegotiationComplete));
					if (Ready != null)
					{
						Ready();
					}
				}
				if (BlackboardUpdated != null)
				{
					BlackboardUpdated(ClientBlackboard);
				}
				break;

			case BlackboardMessageType.Ping:
				// Sent straight back for the server to time
				Send(new BlackboardMessage(type, reader));
				break;

			case BlackboardMessageType.Disconnect:
				Lose((NetDisconnectReason)new BlackboardMessage(type, reader).dataInt);
				break;

			default:
				if (BlackboardMessageReceived != null)
				{
					BlackboardMessageReceived(new BlackboardMessage(type, reader));
				}
				break;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		ClientBlackboard = new ClientBlackboard(this);
	}

	protected override void OnDestroy()
	{
		Disconnect();
		base.OnDestroy();
	}

	private void Update()
	{
		BinaryReader reader;
		while (m_connection != null && (reader = m_connection.Receive()) != null)
		{
			Receive(reader);
		}

		// The link dropped without a word from the server
		if (m_connection != null && m_connection.IsClosed)
		{
			Lose(IsConnected ? NetDisconnectReason.ConnectionLost : NetDisconnectReason.ConnectionFailed);
		}
	}
}
