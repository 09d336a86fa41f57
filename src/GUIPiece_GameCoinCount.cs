/*
 * Pops up a HUD counter for the coin or token total and hides it again, using a state machine to
 * choose which to show. SetCoinCount and SetTokenCount update the labels and raise changed flags;
 * OnUpdate runs the machine each frame. Its update handler reads those flags and whether the pause
 * or game-over screen is open, and its enter and exit handlers run the show, hide and scale
 * tweens. While either screen is open the two counts alternate; otherwise a changed count shows
 * for autoHideDelay and then hides.
 */
using UnityEngine;

public class GUIPiece_GameCoinCount : GUIPiece
{
	// config
	public GUITransition transition;
	public Transform coinsContainer;
	public UILabel coinCountText;
	public Transform tokensContainer;
	public UILabel tokenCountText;
	public int depth;
	public float autoHideDelay = 2.0f;
	public float pauseAutoHideDelay = 0.1f;
	public float cycleTransitionDuration = 0.3f;
	public GoEaseType cycleHideEaseType = GoEaseType.QuintOut;
	public GoEaseType cycleShowEaseType = GoEaseType.QuintOut;
	public Vector3 cycleHideScale = new Vector3(1, 0, 1);

	// runtime
	private enum State
	{
		Hidden,
		ShowingCoins,
		HideCoinsToShowTokens,
		ShowingTokens,
		HideTokensToShowCoins,

		// coins forcefully shown when it shouldn't be
		ShowCoins
	}

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private int m_lastCoinCount;
	private int m_lastTokenCount;
	/// <summary>
	/// Hide deadline in state time, compared with stateRealTime; set to stateRealTime plus
	/// autoHideDelay whenever a changed flag is consumed.
	/// </summary>
	private float m_autoHideTime;
	/// <summary>
	/// Cleared only when the matching Showing state consumes it, so a change made while the other
	/// count is on screen waits for its turn.
	/// </summary>
	private bool m_hasCoinCountChanged;
	private bool m_hasTokenCountChanged;
	private bool _ShowCoins;

	/// <summary>
	/// True forces the ShowCoins state, which has no update logic, so coins stay up until this is
	/// set false. False goes to Hidden, where the normal auto-show rules resume.
	/// </summary>
	public bool ShowCoins 
	{
		get { return _ShowCoins; }

		set {
			_ShowCoins = value;

			if (_ShowCoins)
			{
				m_stateMachine.SetState(State.ShowCoins);
			}
			else
			{
				m_stateMachine.SetState(State.Hidden);
			}
		}
	}

	public bool BlockAutoShow
	{
		get;
		set;
	}

	public bool IsShowingCoinsOrTokens
	{
		get { return m_stateMachine.State != State.Hidden;  }
	}

	private bool ShouldCycle
	{ 
		get { return GUIScreen.Get<GUIScreen_GamePause>().IsOpen || GUIScreen.Get<GUIScreen_GameOver>().IsOpen; }
	
	}

	/// <summary>
	/// Only a new value rewrites the label and raises the flag, so repeating a total never
	/// retriggers the pop-up. N0 adds group separators and no decimals, e.g. 12,345 under an
	/// English culture.
	/// </summary>
	public void SetCoinCount(int coinCount)
	{		
		if (coinCount != m_lastCoinCount)
		{
			coinCountText.text = coinCount.ToString("N0");
			m_lastCoinCount = coinCount; 
			m_hasCoinCountChanged = true;
		}
	}

	/// <summary>
	/// Writes the label only and leaves m_lastCoinCount and the flag alone, so it shows a value
	/// without triggering auto-show.
	/// </summary>
	public void ShowCoin(int coinCount)
	{
		coinCountText.text = coinCount.ToString("N0");
	}

	public void SetTokenCount(int tokenCount)
	{		
		if (tokenCount != m_lastTokenCount)
		{
			tokenCountText.text = tokenCount.ToString("N0");
			m_lastTokenCount = tokenCount;
			m_hasTokenCountChanged = true;
 
		}
	}

	private void OnStateEntered(State newState)
	{
		switch (newState)
		{
			case State.Hidden:
				transition.Hide();
				break;

			case State.ShowingCoins:
				transition.Show();
				coinsContainer.gameObject.SetActive(true);
				tokensContainer.gameObject.SetActive(false);

				// show coins animation 
				Go.killAllTweensWithTarget(coinsContainer);
				// Growing from cycleHideScale, default (1,0,1), to one unfolds the container
				// vertically. Killing tweens first stops an unfinished shrink from fighting the
				// grow.
				coinsContainer.localScale = cycleHideScale;
				Go.to(coinsContainer, cycleTransitionDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(cycleShowEaseType));
				break;

			case State.HideCoinsToShowTokens:
				Go.killAllTweensWithTarget(coinsContainer);
				Go.to(coinsContainer, cycleTransitionDuration, new GoTweenConfig().scale(cycleHideScale).setEaseType(cycleHideEaseType));
				break;
				
			case State.ShowingTokens:
				transition.Show();
				tokensContainer.gameObject.SetActive(true);
				coinsContainer.gameObject.SetActive(false);

				// show tokens animation 
				Go.killAllTweensWithTarget(tokensContainer);
				tokensContainer.localScale = cycleHideScale;
				Go.to(tokensContainer, cycleTransitionDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(cycleShowEaseType));
				break;
				
			case State.HideTokensToShowCoins:
				Go.killAllTweensWithTarget(tokensContainer);
				Go.to(tokensContainer, cycleTransitionDuration, new GoTweenConfig().scale(cycleHideScale).setEaseType(cycleHideEaseType));
				break;

			case State.ShowCoins:
				transition.Show();
				coinsContainer.gameObject.SetActive(true);
				tokensContainer.gameObject.SetActive(false);

				// show coins animation 
				Go.killAllTweensWithTarget(coinsContainer);
				coinsContainer.localScale = cycleHideScale;
				Go.to(coinsContainer, cycleTransitionDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(cycleShowEaseType));
				break;
		}
	}

	/// <summary>
	/// Containers are deactivated only when their shrink state ends, after the shrink tween has had
	/// its full time.
	/// </summary>
	private void OnStateExited(State state, State nextState)
	{
		switch (state)
		{
			case State.HideCoinsToShowTokens:
				coinsContainer.gameObject.SetActive(false);
				break;

			case State.HideTokensToShowCoins:
				tokensContainer.gameObject.SetActive(false);
				break;
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.Hidden:
				// Cycling screens override BlockAutoShow. Otherwise a pending token change wins
				// over a coin change, and the coin flag left set then makes ShowingTokens hand
				// over to coins when it times out.
				if (ShouldCycle)
				{
					m_stateMachine.SetState(State.ShowingCoins);
				}
				else if (!BlockAutoShow)
				{
					// After powerup is dismiss we want to show tokens first if possible
					if (m_hasTokenCountChanged)
					{
						m_stateMachine.SetState(State.ShowingTokens);
					}
					else if (m_hasCoinCountChanged)
					{
						m_stateMachine.SetState(State.ShowingCoins);
					}
				}
				break;

			case State.ShowingCoins:
				// A pending change restarts the timer: with autoHideDelay 2, a change consumed at
				// stateRealTime 0.5 hides coins at 2.5. With no change pending on entry, the
				// earlier m_autoHideTime stands.
				if (m_hasCoinCountChanged)
				{
					m_hasCoinCountChanged = false;
					m_autoHideTime = stateRealTime + autoHideDelay;
				}
				else if (stateRealTime >= m_autoHideTime)
				{
					// If we are in pause or gameover mode then we must keep this visible at all times
					if (ShouldCycle || m_hasTokenCountChanged)
					{
						m_stateMachine.SetState(State.HideCoinsToShowTokens);
					}
					else
					{
						m_stateMachine.SetState(State.Hidden);
					}
				}
				break;

			case State.HideCoinsToShowTokens:
				if (stateRealTime >= cycleTransitionDuration)
				{
					m_stateMachine.SetState(State.ShowingTokens);
				}
				break;

			case State.ShowingTokens:
				if (m_hasTokenCountChanged)
				{
					m_hasTokenCountChanged = false;
					m_autoHideTime = stateRealTime + autoHideDelay;
				}
				else if (stateRealTime >= m_autoHideTime)
				{
					// If we are in pause or gameover mode then we must keep this visible at all times
					if (ShouldCycle || m_hasCoinCountChanged)
					{
						m_stateMachine.SetState(State.HideTokensToShowCoins);
					}
					else
					{
						m_stateMachine.SetState(State.Hidden);
					}
				}
				break;

			case State.HideTokensToShowCoins:
				if (stateRealTime >= cycleTransitionDuration)
				{
					m_stateMachine.SetState(State.ShowingCoins);
				}
				break;

			case State.ShowCoins:
			break;
		}
	}

	/// <summary>
	/// Resyncs both labels with the saved totals and clears the flags, so showing the piece does
	/// not itself pop the counter up.
	/// </summary>
	protected override void OnShowing()
	{
		base.OnShowing();

		m_lastCoinCount = SaveGameManager.Coins;
		coinCountText.text = m_lastCoinCount.ToString("N0");
		m_hasCoinCountChanged = false;
		m_lastTokenCount = SaveGameManager.Tokens;
		tokenCountText.text = m_lastTokenCount.ToString("N0");
		m_hasTokenCountChanged = false;
		m_autoHideTime = autoHideDelay;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Runs before UpdateState so BlockAutoShow hides the counter at once outside pause and
		// game over, unless ShowCoins is forcing coins.
		if (!ShouldCycle && BlockAutoShow && m_stateMachine.State != State.Hidden && !this._ShowCoins)
		{
			m_stateMachine.SetState(State.Hidden);
		}

		m_stateMachine.UpdateState();
	}
	
	protected override void Awake()
	{
		base.Awake();

		m_stateMachine.SetState(State.Hidden);
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
		m_stateMachine.StateUpdated += OnStateUpdated;
		depth = (GetComponent<UIPanel>()) ? GetComponent<UIPanel>().depth : 2;
	}
	
}
