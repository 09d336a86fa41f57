using UnityEngine;

/// <summary>
/// Versus challenge attack: the host sets everyone the mission's challenges in list order, each no
/// sooner than its multiplayer start time and challengeInterval after the last one's result, for
/// its active duration after the intro. Completing it earns placementPoints by who completed it
/// first; for a fail-on-complete challenge, everyone who holds out to the end earns the first
/// prize. After gameDuration, or once everyone is out, the most points win.
/// </summary>
public class Mission_MultiplayerChallengeAttack : Mission_Multiplayer
{
	[Header("Challenge attack")]
	public float gameDuration = 120.0f;
	public float challengeInterval = 5.0f;
	public int[] placementPoints = { 100, 60, 30, 10 };

	// Host
	private int m_nextChallengeIndex;
	private float m_nextChallengeTime;
	private bool m_isChallengeRunning;
	private float m_screenEndTime;

	// Every player
	private int m_challengeIndex;
	private Challenge m_challenge;
	private bool m_hasReportedChallenge;

	protected override void OnStartMission()
	{
		base.OnStartMission();
		m_nextChallengeIndex = 0;
		m_nextChallengeTime = 0.0f;
		m_isChallengeRunning = false;
		m_challengeIndex = -1;
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		DestroyChallenge(m_challenge);
		m_challenge = null;
		GUIPiece.Get<GUIPiece_GameNetChallenge>().Hide();
		GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
		base.OnStopMission(result);
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);
		GUIPiece.Get<GUIPiece_GameNetPoints>().Show();
	}

	protected override void OnUpdateMission()
	{
		base.OnUpdateMission();

		// Completing the challenge is reported once: a success, or a failure if completing meant failing
		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
		if (m_challenge && !m_hasReportedChallenge && !clientBlackboard.IsChallengeResolved() && m_challenge.CompletionRatio >= 1.0f)
		{
			m_hasReportedChallenge = true;
			clientBlackboard.SetChallengeStatus(clientBlackboard.ChallengeFailOnComplete ? BlackboardPlayer.ChallengeStatus.Failed : BlackboardPlayer.ChallengeStatus.Successful);
		}
	}

	protected override void OnUpdateServer()
	{
		base.OnUpdateServer();

		ServerBlackboard blackboard = Singleton<NetServer>.Instance.ServerBlackboard;
		float time = blackboard.GetCurrentGameTime();
		switch (blackboard.ScreenState)
		{
			case BlackboardScreenState.Game:
				if (m_isChallengeRunning)
				{
					// A challenge ends once everyone has a result or its time is up
					if (blackboard.IsChallengeResolved() || time >= blackboard.ChallengeEndTime)
					{
						m_isChallengeRunning = false;
						blackboard.ResolveChallenge(placementPoints);
						m_screenEndTime = time + GUIScreen.Get<GUIScreen_GameNetChallengeResult>().TotalShowDuration;
						blackboard.SetScreenState(BlackboardScreenState.Points);
					}
				}
				else if (time - blackboard.GameStartTime >= gameDuration || blackboard.AreAllPlayersDead())
				{
					TimeUntilPodium = Mathf.Max(TimeUntilPodium - Time.deltaTime, 0.0f);
					if (TimeUntilPodium <= 0.0f)
					{
						blackboard.CalculateGamePlacements();
						blackboard.SetAllPlayerStates(BlackboardPlayer.State.NotReady);
						blackboard.SetScreenState(BlackboardScreenState.Podium);
					}
				}
				else if (m_nextChallengeIndex < challenges.Count && time >= m_nextChallengeTime
					&& time - blackboard.GameStartTime >= challenges[m_nextChallengeIndex].multiplayerRequirements.startTime)
				{
					Challenge.MultiplayerRequirements requirements = challenges[m_nextChallengeIndex].multiplayerRequirements;
					float introDuration = GUIScreen.Get<GUIScreen_GameNetChallengeIntro>().TotalShowDuration;
					blackboard.SetChallenge(m_nextChallengeIndex++, time + introDuration + requirements.activeDuration, requirements.failOnComplete);
					m_isChallengeRunning = true;
					m_screenEndTime = time + introDuration;
					blackboard.SetScreenState(BlackboardScreenState.Challenge);
				}
				break;

			// The intro and the result each show for their own duration
			case BlackboardScreenState.Challenge:
			case BlackboardScreenState.Points:
				if (time >= m_screenEndTime)
				{
					m_nextChallengeTime = time + challengeInterval;
					blackboard.SetScreenState(blackboard.IsPaused ? BlackboardScreenState.Pause : BlackboardScreenState.Game);
				}
				break;
		}
	}

	protected override bool SynchroniseScreen(ClientBlackboard clientBlackboard)
	{
		// A challenge the blackboard names runs here too
		if (clientBlackboard.ChallengeIndex != m_challengeIndex)
		{
			DestroyChallenge(m_challenge);
			m_challengeIndex = clientBlackboard.ChallengeIndex;
			m_challenge = m_challengeIndex >= 0 ? InstantiateChallenge(challenges[m_challengeIndex], false) : null;
			m_hasReportedChallenge = false;
			if (m_challenge)
			{
				GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowChallenge(m_challenge);
			}
		}

		switch (clientBlackboard.ScreenState)
		{
			case BlackboardScreenState.Challenge:
				return ShowOverGame(GUIScreen.Get<GUIScreen_GameNetChallengeIntro>());

			case BlackboardScreenState.Points:
				return ShowOverGame(GUIScreen.Get<GUIScreen_GameNetChallengeResult>());
		}
		return base.SynchroniseScreen(clientBlackboard);
	}

	// Shows screen over the game screen, in place of any other screen there
	private bool ShowOverGame(GUIScreen screen)
	{
		GUIScreen gameScreen = GUIScreen.Get<GUIScreen_Game>();
		if (!GUIScreenManager.IsScreenInStack(gameScreen) || GUIScreenManager.CurrentScreen == screen)
		{
			return false;
		}
		GUIScreenManager.SetScreens(screen, gameScreen);
		return true;
	}
}
