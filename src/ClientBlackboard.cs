using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// This device's copy of the server's blackboard, replaced whole by every one the server sends.
/// The requests go to the server as messages; their effect shows in a later copy.
/// </summary>
public class ClientBlackboard
{
	public List<BlackboardPlayer> Players = new List<BlackboardPlayer>();

	public BlackboardScreenState ScreenState { get; private set; }
	public string MissionName { get; private set; }
	public int Countdown { get; private set; }
	// Who last stopped the lobby countdown
	public int CountdownCancelPlayerUID { get; private set; }
	public bool EnablePowerups { get; private set; }
	public bool IsPaused { get; private set; }
	public int ChallengeIndex { get; private set; }
	public float ChallengeEndTime { get; private set; }
	public bool ChallengeFailOnComplete { get; private set; }

	private NetClient m_client;
	private float m_serverTime;
	private float m_receivedTime;
	private float m_gameStartTime;

	public ClientBlackboard(NetClient client)
	{
		m_client = client;
		MissionName = string.Empty;
		ChallengeIndex = -1;
	}

	// A game is loading or being played
	public bool IsInGame
	{
		get { return ScreenState != BlackboardScreenState.Lobby && ScreenState != BlackboardScreenState.Countdown && ScreenState != BlackboardScreenState.Podium; }
	}

	public BlackboardPlayer GetLocalPlayer()
	{
		return Players.Find(p => p.uid == NetManager.Instance.LocalPlayerUID);
	}

	public int GetPoints()
	{
		BlackboardPlayer localPlayer = GetLocalPlayer();
		return localPlayer != null ? localPlayer.points : 0;
	}

	// The server's game clock, run on from the last copy received
	public float GetCurrentGameTime()
	{
		return m_serverTime + Time.realtimeSinceStartup - m_receivedTime;
	}

	public float GetElapsedMissionTime()
	{
		return GetCurrentGameTime() - m_gameStartTime;
	}

	// Every player still connected has a result for the current challenge
	public bool IsChallengeResolved()
	{
		return ChallengeIndex < 0 || Players.TrueForAll(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost || p.challengeStatus != BlackboardPlayer.ChallengeStatus.None);
	}

	public void SetPlayerState(BlackboardPlayer.State state)
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.PlayerState, (int)state));
	}

	public void AddPoints(int points)
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.AddPoints, points));
	}

	public void SetMission(string missionName)
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.Mission, 0, missionName));
	}

	public void RequestStartGame()
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.StartGame));
	}

	public void CancelStartGame()
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.CancelStartGame));
	}

	public void SetPaused(bool isPaused)
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.Pause, isPaused ? 1 : 0));
	}

	public void SetChallengeStatus(BlackboardPlayer.ChallengeStatus status)
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.ChallengeStatus, (int)status));
	}

	/// <summary>
	/// Every player shows the line's speech bubble over the speaker; a speaker UID of 0 is
	/// the sender.
	/// </summary>
	public void SendSpeech(int playerUID, string speechText, string speechParameter)
	{
		m_client.Send(new BlackboardMessage(BlackboardMessageType.Speech, playerUID, speechText, speechParameter));
	}

	// Reads what ServerBlackboard.Write wrote
	public void Read(BinaryReader reader)
	{
		ScreenState = (BlackboardScreenState)reader.ReadByte();
		MissionName = reader.ReadString();
		Countdown = reader.ReadInt32();
		CountdownCancelPlayerUID = reader.ReadInt32();
		EnablePowerups = reader.ReadBoolean();
		IsPaused = reader.ReadBoolean();
		m_serverTime = reader.ReadSingle();
		m_receivedTime = Time.realtimeSinceStartup;
		m_gameStartTime = reader.ReadSingle();
		ChallengeIndex = reader.ReadInt32();
		ChallengeEndTime = reader.ReadSingle();
		ChallengeFailOnComplete = reader.ReadBoolean();
		Players = new List<BlackboardPlayer>();
		for (int i = reader.ReadInt32(); i > 0; i--)
		{
			BlackboardPlayer player = new BlackboardPlayer();
			player.Read(reader);
			Players.Add(player);
		}
	}
}
