using UnityEngine;

/// <summary>
/// Base for versus missions. Every player runs the mission on their own device and its screens
/// follow the blackboard's screen state; the host also runs OnUpdateServer, which moves the game
/// on: play starts once everyone has loaded and a pause is everyone's. Each mode decides when the
/// podium comes. A link lost mid-game opens the reconnect screen; once back, the mission restarts
/// and rejoins the game.
/// </summary>
public abstract class Mission_Multiplayer : Mission
{
	[Header("Versus")]
	// Points that win the game; 0 for none
	public int pointsToWin = 100;
	// Seconds from the game being decided to the podium
	public float podiumDelay = 3.0f;

	private bool m_isLoaded;
	private bool m_isSpawning;
	private bool m_isPlayerSpawned;

	public float TimeUntilPodium { get; protected set; }

	public override bool IsMultiplayer { get { return true; } }
	public override bool EnablePowerups { get { return Singleton<NetClient>.Instance.ClientBlackboard.EnablePowerups; } }
	public override bool ShowDistanceSigns { get { return true; } }
	public override bool ShowBestDistanceSign { get { return false; } }
	public override bool AllowRestart { get { return false; } }
	// The local player's points
	public override int Score { get { return Singleton<NetClient>.Instance.ClientBlackboard.GetPoints(); } }

	protected override void OnStartMission()
	{
		m_isLoaded = false;
		m_isSpawning = false;
		m_isPlayerSpawned = false;
		TimeUntilPodium = podiumDelay;

		Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.Disconnected += OnClientDisconnected;
		GUIScreen.Get<GUIScreen_GameNetPodium>().FinishedShowingPodium += Abort;
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		NetClient client = Singleton<NetClient>.Instance;
		client.BlackboardUpdated -= OnClientBlackboardUpdated;
		client.Disconnected -= OnClientDisconnected;
		GUIScreen.Get<GUIScreen_GameNetPodium>().FinishedShowingPodium -= Abort;

		if (client.ClientBlackboard.IsInGame)
		{
			if (!client.IsConnected)
			{
				client.Ready += OnClientReconnected;
				GUIScreenManager.SetScreen<GUIScreen_GameNetReconnect>();
				return;
			}

			// Leaving mid-game: a host ends the game for everyone, anyone else leaves it
			if (Singleton<NetServer>.Instance.IsHosting)
			{
				Singleton<NetServer>.Instance.ServerBlackboard.SetScreenState(BlackboardScreenState.Lobby);
			}
			else
			{
				client.Disconnect();
			}
		}
		base.OnStopMission(result);
	}

	protected override void OnUpdateMission()
	{
		if (Singleton<NetServer>.Instance.IsHosting)
		{
			OnUpdateServer();
		}
	}

	/// <summary>
	/// The host's turn to move the game on, every frame of the mission.
	/// </summary>
	protected virtual void OnUpdateServer()
	{
		ServerBlackboard blackboard = Singleton<NetServer>.Instance.ServerBlackboard;
		switch (blackboard.ScreenState)
		{
			case BlackboardScreenState.Loading:
				if (blackboard.Players.TrueForAll(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost || p.state == BlackboardPlayer.State.Loaded))
				{
					blackboard.StartGame();
				}
				break;

			case BlackboardScreenState.Game:
				if (blackboard.IsPaused)
				{
					blackboard.SetScreenState(BlackboardScreenState.Pause);
				}
				break;

			case BlackboardScreenState.Pause:
				if (!blackboard.IsPaused)
				{
					blackboard.SetScreenState(BlackboardScreenState.Game);
				}
				break;
		}
	}

	protected virtual void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		SynchroniseScreen(clientBlackboard);
	}

	/// <summary>
	/// Brings this device's screens in line with the blackboard: spawns the player once play has
	/// started, shows the game, pause and podium screens, and leaves when the game is over for
	/// all. True when it changed something.
	/// </summary>
	protected virtual bool SynchroniseScreen(ClientBlackboard clientBlackboard)
	{
		switch (clientBlackboard.ScreenState)
		{
			case BlackboardScreenState.Lobby:
				Abort();
				return true;

			case BlackboardScreenState.Game:
			case BlackboardScreenState.Pause:
				if (m_isLoaded && !m_isSpawning)
				{
					m_isSpawning = true;
					InvokeSpawnPlayer();
					return true;
				}
				if (!m_isPlayerSpawned)
				{
					return false;
				}
				if (clientBlackboard.ScreenState == BlackboardScreenState.Pause)
				{
					return GUIScreen.Get<GUIScreen_Game>().IsOpen && GUIScreenManager.PushScreen<GUIScreen_GamePause>();
				}
				// The pause screen closes itself
				if (GUIScreenManager.CurrentScreen != GUIScreen.Get<GUIScreen_Game>() && !GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
				{
					GUIScreenManager.SetScreen<GUIScreen_Game>();
					return true;
				}
				return false;

			case BlackboardScreenState.Podium:
				if (GUIScreenManager.CurrentScreen != GUIScreen.Get<GUIScreen_GameNetPodium>())
				{
					GUIScreenManager.SetScreen<GUIScreen_GameNetPodium>();
					return true;
				}
				return false;
		}
		return false;
	}

	// A pause is everyone's: the server pauses the game and every device shows the pause screen
	protected override void OnPauseMission()
	{
		if (GUIScreen.Get<GUIScreen_Game>().IsOpen)
		{
			Singleton<NetClient>.Instance.ClientBlackboard.SetPaused(true);
		}
	}

	protected override void OnResumeMission()
	{
		Singleton<NetClient>.Instance.ClientBlackboard.SetPaused(false);
	}

	// The player spawns when the server starts play, not when loading ends
	protected override void OnGameLoaded()
	{
		m_isLoaded = true;
		Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.Loaded);
		SynchroniseScreen(Singleton<NetClient>.Instance.ClientBlackboard);
	}

	protected override void OnPlayerSpawned()
	{
		m_isPlayerSpawned = true;
		Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.Playing);
		GUIScreenManager.SetScreen<GUIScreen_Game>();
		SynchroniseScreen(Singleton<NetClient>.Instance.ClientBlackboard);
	}

	// Out of this game; the others play on until it is decided
	protected override void OnPlayerKilled()
	{
		Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.Dead);
	}

	private void OnClientDisconnected(NetDisconnectReason reason)
	{
		Abort();
	}

	// Restarting the stopped mission starts it again at once, which rejoins the game
	private void OnClientReconnected()
	{
		Singleton<NetClient>.Instance.Ready -= OnClientReconnected;
		Restart();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Singleton<NetClient>.Instance.Ready -= OnClientReconnected;
	}
}
