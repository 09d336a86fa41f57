using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's authoritative state of a versus game: the players, the screen everyone is on, the
/// lobby countdown, the mission, the points and the current challenge. NetServer applies the
/// players' requests to it and sends it whole to every player whenever it has changed.
/// </summary>
public class ServerBlackboard
{
	public const int MaxPlayers = 4;

	public List<BlackboardPlayer> Players = new List<BlackboardPlayer>();

	// Set by every change; NetServer clears it when it sends the blackboard
	public bool IsChanged { get; set; }

	public BlackboardScreenState ScreenState { get; private set; }
	public string MissionName { get; private set; }
	public bool IsPaused { get; private set; }
	public float GameStartTime { get; private set; }

	public int ChallengeIndex { get; private set; }
	public float ChallengeEndTime { get; private set; }
	public bool ChallengeFailOnComplete { get; private set; }

	private int m_countdown;
	private int m_countdownCancelPlayerUID;
	private bool m_enablePowerups;
	private int m_pointsToWin;

	public ServerBlackboard()
	{
		MissionName = string.Empty;
		ChallengeIndex = -1;
	}

	// The clock of the game, in seconds; players see it through ClientBlackboard.GetCurrentGameTime
	public float GetCurrentGameTime()
	{
		return Time.realtimeSinceStartup;
	}

	public BlackboardPlayer GetPlayer(int uid)
	{
		return Players.Find(p => p.uid == uid);
	}

	public void SetScreenState(BlackboardScreenState screenState)
	{
		if (ScreenState != screenState)
		{
			ScreenState = screenState;
			IsChanged = true;
		}
	}

	public void SetCountdown(int countdown)
	{
		if (m_countdown != countdown)
		{
			m_countdown = countdown;
			IsChanged = true;
		}
	}

	public void SetEnablePowerups(bool enablePowerups)
	{
		m_enablePowerups = enablePowerups;
		IsChanged = true;
	}

	public void SetAllPlayerStates(BlackboardPlayer.State state)
	{
		Players.ForEach(p => p.state = state);
		IsChanged = true;
	}

	public void RemoveDisconnectedPlayers()
	{
		if (Players.RemoveAll(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost) > 0)
		{
			IsChanged = true;
		}
	}

	/// <summary>
	/// Clears the last game's points, placements and challenge, and takes the points that win from
	/// the mission (none without one).
	/// </summary>
	public void PrepareForNewGame(Mission_Multiplayer mission)
	{
		foreach (BlackboardPlayer player in Players)
		{
			player.points = 0;
			player.placement = 0;
			player.challengeStatus = BlackboardPlayer.ChallengeStatus.None;
			player.challengePlacement = 0;
			player.challengePoints = 0;
		}
		m_pointsToWin = mission ? mission.pointsToWin : 0;
		IsPaused = false;
		ChallengeIndex = -1;
		GameStartTime = GetCurrentGameTime();
		IsChanged = true;
	}

	/// <summary>
	/// Everyone has loaded: play starts now, or paused if someone paused while loading.
	/// </summary>
	public void StartGame()
	{
		SetAllPlayerStates(BlackboardPlayer.State.Playing);
		GameStartTime = GetCurrentGameTime();
		SetScreenState(IsPaused ? BlackboardScreenState.Pause : BlackboardScreenState.Game);
	}

	// Players who left count as dead
	public bool AreAllPlayersDead()
	{
		return Players.TrueForAll(p => p.state == BlackboardPlayer.State.Dead || p.connectionState == BlackboardPlayer.ConnectionState.Lost);
	}

	public bool IsAnyPlayerWinner()
	{
		return m_pointsToWin > 0 && Players.Exists(p => p.points >= m_pointsToWin);
	}

	/// <summary>
	/// Placement 1 has the most points; equal points share a placement.
	/// </summary>
	public void CalculateGamePlacements()
	{
		foreach (BlackboardPlayer player in Players)
		{
			player.placement = 1 + Players.FindAll(p => p.points > player.points).Count;
		}
		IsChanged = true;
	}

	/// <summary>
	/// Sets everyone the mission's challenge at index, until endTime on the game clock.
	/// </summary>
	public void SetChallenge(int index, float endTime, bool failOnComplete)
	{
		ChallengeIndex = index;
		ChallengeEndTime = endTime;
		ChallengeFailOnComplete = failOnComplete;
		foreach (BlackboardPlayer player in Players)
		{
			player.challengeStatus = BlackboardPlayer.ChallengeStatus.None;
			player.challengePlacement = 0;
			player.challengePoints = 0;
		}
		IsChanged = true;
	}

	// Every player still connected has a result for the current challenge
	public bool IsChallengeResolved()
	{
		return ChallengeIndex < 0 || Players.TrueForAll(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost || p.challengeStatus != BlackboardPlayer.ChallengeStatus.None);
	}

	/// <summary>
	/// Ends the current challenge. Whoever has no result yet succeeds if completing it meant failing,
	/// and fails otherwise; those succeeding so share the place after the ones who completed it.
	/// Successful players earn placementPoints by their place (the last value for places beyond it).
	/// </summary>
	public void ResolveChallenge(int[] placementPoints)
	{
		int completedCount = Players.FindAll(p => p.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful).Count;
		foreach (BlackboardPlayer player in Players)
		{
			if (player.challengeStatus == BlackboardPlayer.ChallengeStatus.None)
			{
				player.challengeStatus = ChallengeFailOnComplete ? BlackboardPlayer.ChallengeStatus.Successful : BlackboardPlayer.ChallengeStatus.Failed;
				player.challengePlacement = completedCount + 1;
			}
			player.challengePoints = 0;
			if (player.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful && placementPoints.Length > 0)
			{
				player.challengePoints = placementPoints[Mathf.Min(player.challengePlacement, placementPoints.Length) - 1];
				player.points += player.challengePoints;
			}
		}
		IsChanged = true;
	}

	/// <summary>
	/// Applies a player's request; requests that do not fit the current screen are dropped.
	/// </summary>
	public void HandleMessage(BlackboardPlayer sender, BlackboardMessage message)
	{
		switch (message.type)
		{
			case BlackboardMessageType.PlayerState:
				sender.state = (BlackboardPlayer.State)message.dataInt;
				break;

			case BlackboardMessageType.AddPoints:
				// Points never drop below zero
				sender.points = Mathf.Max(0, sender.points + message.dataInt);
				break;

			case BlackboardMessageType.Mission:
				if (ScreenState == BlackboardScreenState.Lobby)
				{
					MissionName = message.dataString;
				}
				break;

			case BlackboardMessageType.StartGame:
				// The host's lobby runs the countdown from here; until it sets the first number, -1
				// shows none
				if (ScreenState == BlackboardScreenState.Lobby)
				{
					m_countdown = -1;
					m_countdownCancelPlayerUID = 0;
					ScreenState = BlackboardScreenState.Countdown;
				}
				break;

			case BlackboardMessageType.CancelStartGame:
				if (ScreenState == BlackboardScreenState.Countdown)
				{
					m_countdownCancelPlayerUID = sender.uid;
					ScreenState = BlackboardScreenState.Lobby;
				}
				break;

			case BlackboardMessageType.Pause:
				IsPaused = message.dataInt != 0;
				break;

			case BlackboardMessageType.ChallengeStatus:
				// The first result counts; a success takes the next place
				if (ChallengeIndex >= 0 && sender.challengeStatus == BlackboardPlayer.ChallengeStatus.None)
				{
					sender.challengeStatus = (BlackboardPlayer.ChallengeStatus)message.dataInt;
					if (sender.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful)
					{
						sender.challengePlacement = Players.FindAll(p => p.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful).Count;
					}
				}
				break;
		}
		IsChanged = true;
	}

	// Read back by ClientBlackboard.Read, in the same order
	public void Write(BinaryWriter writer)
	{
		writer.Write((byte)ScreenState);
		writer.Write(MissionName);
		writer.Write(m_countdown);
		writer.Write(m_countdownCancelPlayerUID);
		writer.Write(m_enablePowerups);
		writer.Write(IsPaused);
		writer.Write(GetCurrentGameTime());
		writer.Write(GameStartTime);
		writer.Write(ChallengeIndex);
		writer.Write(ChallengeEndTime);
		writer.Write(ChallengeFailOnComplete);
		writer.Write(Players.Count);
		Players.ForEach(p => p.Write(writer));
	}
}
