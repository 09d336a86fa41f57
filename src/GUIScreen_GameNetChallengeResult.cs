/*
 * Shows each player's challenge placement at the end of a multiplayer challenge. Opening records
 * the current time scale and enters SlowTime; each update eases that scale to zero and ticks the
 * state machine. After showPointsDelay the machine switches to ShowPoints, which reveals entries
 * in list order across showPointsDuration. Closing hides the placements, and the time scale
 * returns to 1 only after the screen has closed.
 */
using UnityEngine;

public class GUIScreen_GameNetChallengeResult : GUIScreen
{
	private enum State
	{
		SlowTime,
		ShowPoints
	}

	public float showPointsDelay = 0.4f;
	public float showPointsDuration = 1f;

	public float finalWaitDuration = 2f;

	public float timeTransitionDuration = 0.5f;

	private float m_initialTimeScale;

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	public float TotalShowDuration
	{
		get
		{
			// Delay, reveal and final wait are summed, giving 3.4 s with the defaults.
			return showPointsDelay + showPointsDuration + finalWaitDuration;
		}
	}
	
	public override void OnOpening()
	{
		base.OnOpening();

		GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowAttention();
		GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

		m_state.SetState(State.SlowTime);

		m_initialTimeScale = Time.timeScale;
		TimeScaleManager.SetTimeScale("mp_challenge_result", m_initialTimeScale);
	}
	
	public override void OnClosing()
	{
		base.OnClosing();

		var playerPoints = GUIPiece.Get<GUIPiece_GameNetPoints>();
		for (int i = 0; i < playerPoints.playerPointsList.ElementCount; i++)
		{
			var playerPointsElement = playerPoints.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
			playerPointsElement.HideChallengePlacement();
		}
		
		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Show();
	}

	public override void OnClosed()
	{
		base.OnClosed();

		TimeScaleManager.SetTimeScale("mp_challenge_result", 1f);
	}

	public override void OnUpdate()
	{
		TimeScaleManager.SetTimeScale("mp_challenge_result", m_initialTimeScale * (1f - Mathf.Sin(Mathf.Min(1f, TimeSinceOpen / timeTransitionDuration) * Mathf.PI * 0.5f)));

		m_state.UpdateState();
	}

	protected override void Awake()
	{
		base.Awake();

		// Only OnStateUpdated does work; the enter and exit handlers are empty.
		m_state.StateEntered += OnStateEntered;
		m_state.StateExited += OnStateExited;
		m_state.StateUpdated += OnStateUpdated;
	}

	void OnStateEntered(State state)
	{ }

	void OnStateExited(State state, State nextState)
	{ }

	void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.SlowTime:
				if (stateRealTime >= showPointsDelay)
				{
					m_state.SetState(State.ShowPoints);
				}
				break;
			
			case State.ShowPoints:
				var playerPoints = GUIPiece.Get<GUIPiece_GameNetPoints>();
				for (int i = 0; i < playerPoints.playerPointsList.ElementCount; i++)
				{
					var playerPointsElement = playerPoints.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
					// Elements already showing added points are skipped.
					if (!playerPointsElement.IsShowingAddedPoints)
					{
						// Element i appears at showPointsDuration × i / count, e.g. 4 players over
						// 1 s appear at 0, 0.25, 0.5 and 0.75 s.
						var normalizedRank = (float)i / (float)playerPoints.playerPointsList.ElementCount;
						var optimalShowTime = showPointsDuration * normalizedRank;

						if (stateRealTime >= optimalShowTime)
						{
							playerPointsElement.ShowChallengePlacement();
						}
					}
				}
				break;
		}
	}
}
