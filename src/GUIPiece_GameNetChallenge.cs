/*
 * Shows a multiplayer challenge card with its description, a progress bar or a row of count
 * toggles, a countdown timer, and success or failure styling. ShowChallenge sets the card up; when
 * another challenge is already visible, it swaps by shrinking and regrowing the pivot. Each frame
 * OnUpdate reads the challenge and the local player's entry on the client blackboard. A small
 * state machine tracks Active, NearTimeout, Success and Fail, and its enter handler plays the
 * matching sound.
 */
using UnityEngine;

public class GUIPiece_GameNetChallenge : GUIPiece
{
	public enum State
	{
		Active,
		NearTimeout,
		Success,
		Fail
	}

	// Attention
	public GUITransition attentionTransition;

	// Pause
	public GUITransition pauseTransition;

	// Anim
	public float shrinkDuration = 0.25f;
	public float growDuration = 0.25f;
	public float flashDuration = 0.5f;
	public int flashCount = 3;

	// Desciptions
	public UIWidget window;
	public float descTextWindowLeftOffset = 96.0f;
	public float descTextWindowRightOffset = 16.0f;
	public float descTextValueOffset = 16.0f;
	public float descTextHeightBase = 90.0f;
	public float descTextHeightSubtract = 50.0f;
	public float descTextHeightScale = 0.40f;
	public float descTextHeightMinimum = 180.0f;

	public Transform pivot;
	[Header("Description")]
	public UILabel descriptionText;
	public GUILabelTheme normalDescriptionTextTheme;
	public GUILabelTheme completeDescriptionTextTheme;
	public GUILabelTheme failDescriptionTextTheme;

	// Flash
	[Header("Flash")]
	public UIWidget flashWidget;
	public Sound flashSound;

	// Timer
	[Header("Timer")]
	public UISprite timerSprite;
	public UISprite timerFailSprite;

	// Progress bar
	[Header("Challenge Progress")]
	public UISprite barWindow;
	public UISprite barCurrentFillSprite;
	public UISprite barBestFillSprite;

	// Count
	public GUIElementList countToggleList;
	public UISprite failStrikeoutSprite;

	public int failStrikeoutWidth = 600;
	public float failStrikeoutDuration = 0.25f;

	// Sound
	[Header("Sounds")]
	public Sound tickingSound;
	public float tickingSoundDelay = 2.5f;
	public Sound completedSound;
	public Sound timeoutSound;
	public Sound failedSound;

	private Challenge m_challenge;
	private int m_lastCount;

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	public void ShowChallenge(Challenge challenge)
	{
		if (m_challenge == challenge)
		{
			Show();
			return;
		}

		if (!IsShowing)
		{
			SetupChallenge(challenge);
			Show();
		}
		else
		{
			// Clearing the challenge stops OnUpdate reading it during the shrink; the new one is
			// set up only when the pivot reaches zero scale, and then it grows back.
			m_challenge = null;
			Go.to(pivot, shrinkDuration, new GoTweenConfig()
			          .scale(Vector3.zero)
			          .setEaseType(GoEaseType.CubicIn)
			          .onComplete((t)=>
			          {	
						SetupChallenge(challenge);
						Go.to(pivot, growDuration, new GoTweenConfig()
							  .scale(Vector3.one)
							  .setEaseType(GoEaseType.CubicOut));
					}));
		}
	}

	#region Useful methods

	// Pause
	public void ShowPauseTransition()
	{
		pauseTransition.Show();
	}

	public void HidePauseTransition()
	{
		pauseTransition.Hide();
	}

	// Attention
	public void ShowAttention()
	{
		attentionTransition.Show();
	}
	
	public void HideAttention()
	{
		attentionTransition.Hide();
	}

	#endregion


	/// <summary>
	/// Total length of Flash: e.g. flashDuration 0.5, flashCount 3 and speedScale 2 give 0.75
	/// seconds.
	/// </summary>
	public float CalculateFlashAudioDuration(float speedScale)
	{
		return (flashDuration * flashCount) / speedScale;
	}

	public void Flash(float speedScale)
	{
		CancelFlash();
		// Each ping-pong leg takes half a flash and two legs (up and back) make one flash, so at
		// the defaults and speed 1 there are six legs of 0.25s, 1.5s in all, matching
		// CalculateFlashAudioDuration.
		Go.to(flashWidget, flashDuration * 0.5f / speedScale, new GoTweenConfig()
			.floatProp("alpha", 1.0f)
			.setEaseType(GoEaseType.QuadInOut)
			.setIterations(flashCount * 2, GoLoopType.PingPong)
			.onIterationStart(OnFlashIterationStart));
	}
	
	private void OnFlashIterationStart(AbstractGoTween t)
	{
		// Even-numbered legs are the fade-ins, so the sound plays once per flash, three times at
		// the default count.
		if (t.completedIterations % 2 == 0)
		{
			SoundManager.Instance.PlaySound(flashSound, SoundGroup.UI);
		}
	}

	protected override void OnShowing()
	{
		CancelFlash();
		m_state.SetState(State.Active);
	}
	
	protected override void OnHiding()
	{
		CancelFlash();
		Go.killAllTweensWithTarget(pivot);
		pivot.localScale = Vector3.one;
		HideAttention();
	}

	/// <summary>
	/// Called before a new flash and on show and hide, so no earlier pulse stays running or half
	/// visible.
	/// </summary>
	private void CancelFlash()
	{
		Go.killAllTweensWithTarget(flashWidget);
		flashWidget.alpha = 0;
	}

	private void SetupChallenge(Challenge challenge)
	{
		m_challenge = challenge;
		m_state.SetState(State.Active);
		
		// drawingDimensions x and z are the widget's left and right edges, so the text area starts
		// descTextWindowLeftOffset inside the window's left edge.
		var windowLeftPos = window.transform.localPosition.x + window.drawingDimensions.x + descTextWindowLeftOffset;
		var windowRightPos = window.transform.localPosition.x + window.drawingDimensions.z - descTextWindowRightOffset;
		
		bool shouldShowBarWindow = false;
		bool shouldShowCountToggleList = false;
		
		if (m_challenge is Challenge_Count)
		{
			Challenge_Count countChallenge = m_challenge as Challenge_Count;
			// Only counts above one get toggles; a count challenge needing one shows neither
			// toggles nor bar and keeps the window's right bound.
			if (countChallenge.countRequirements.count > 1)
			{
				shouldShowCountToggleList = true;
				
				countToggleList.ClearElements();
				for (int i = 0; i < countChallenge.countRequirements.count; ++i)
				{
					var element = countToggleList.AddElement<GUIElement_CommonToggleSprite>();
					element.SetToggled(false, false);
				}
				
				countToggleList.UpdateElementPositions();
				
				// Pulls the right bound in to the toggle row, descTextValueOffset clear of it,
				// using the list's position, element spacing and count.
				windowRightPos = countToggleList.transform.localPosition.x+countToggleList.elementOffset.x*(countToggleList.ElementCount-0.5f) - descTextValueOffset;
			}
		}
		else
		{
			shouldShowBarWindow = true;
			
			windowRightPos = barWindow.transform.localPosition.x + barWindow.drawingDimensions.x - descTextValueOffset;
		}
		
		var descTextPos = descriptionText.transform.localPosition;
		// Centres the text between the bounds and sizes it to their gap: left 100 and right 500
		// give x 300 and width 400.
		descTextPos.x = (windowRightPos + windowLeftPos) * 0.5f;
		descriptionText.transform.localPosition = descTextPos;
		descriptionText.width = Mathf.RoundToInt(windowRightPos - windowLeftPos);
		
		descriptionText.text = m_challenge.Description;
		descriptionText.ApplyTheme(normalDescriptionTextTheme);
		
		// Reads printedSize, so it must follow setting the text and theme. At the defaults a
		// description 200 high gives 90+0.4*150 = 150, raised to the 180 minimum; one 400 high
		// gives 230.
		window.height = Mathf.RoundToInt(Mathf.Max(descTextHeightMinimum, descTextHeightBase + descTextHeightScale * (descriptionText.printedSize.y - descTextHeightSubtract)));
		
		barWindow.gameObject.SetActive(shouldShowBarWindow);
		countToggleList.gameObject.SetActive(shouldShowCountToggleList);

		timerSprite.gameObject.SetActive(true);
		timerFailSprite.gameObject.SetActive(false);
		failStrikeoutSprite.gameObject.SetActive(false);

		if (shouldShowCountToggleList)
		{
			UpdateCount(0);
		}
	}

	private void UpdateCount(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			countToggleList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(i < count, true);
		}
		
		m_lastCount = count;
	}

	private void UpdateChallenge()
	{
		if (m_challenge is Challenge_Count)
		{			
			Challenge_Count countChallenge = m_challenge as Challenge_Count;
			
			// Toggles are redrawn only when the count changes; for other challenges the bar fills
			// follow the current and best completion ratios every frame.
			if (countChallenge.countRequirements.count > 1 && countChallenge.Count != m_lastCount)				
			{
				UpdateCount(countChallenge.Count);
			}
		}
		else
		{
			barCurrentFillSprite.fillAmount = m_challenge.CompletionRatio;
			barBestFillSprite.fillAmount = m_challenge.BestCompletionRatio;
		}

		var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
		var localplayer = clientBlackboard.GetLocalPlayer();

		if (localplayer.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful) 
		{
			descriptionText.ApplyTheme(completeDescriptionTextTheme);
			Go.killAllTweensWithTarget(failStrikeoutSprite);
			failStrikeoutSprite.gameObject.SetActive(false);
			m_state.SetState(State.Success);
		} 
		else if (localplayer.challengeStatus == BlackboardPlayer.ChallengeStatus.Failed) 
		{
			descriptionText.ApplyTheme(failDescriptionTextTheme);

			// The active check makes the strikeout grow from minWidth to failStrikeoutWidth only
			// the first time Failed is seen; Success kills that tween and hides it.
			if (!failStrikeoutSprite.gameObject.activeSelf)
			{
				failStrikeoutSprite.gameObject.SetActive(true);
				failStrikeoutSprite.width = failStrikeoutSprite.minWidth;
				Go.to(failStrikeoutSprite, failStrikeoutDuration, new GoTweenConfig().intProp("width", failStrikeoutWidth));
			}

			timerFailSprite.gameObject.SetActive(true);
			timerSprite.gameObject.SetActive(false);

			m_state.SetState(State.Fail);
		}
		else if (localplayer.challengeStatus == BlackboardPlayer.ChallengeStatus.None) 
		{
			descriptionText.ApplyTheme(normalDescriptionTextTheme);
		}

		if (!clientBlackboard.IsChallengeResolved()) {
			// Seconds left until ChallengeEndTime, floored at zero; dividing by activeDuration
			// drains the timer, e.g. 3s left of 30 fills 0.1.
			float elapsed = Mathf.Max (0, clientBlackboard.ChallengeEndTime - clientBlackboard.GetCurrentGameTime());
			timerSprite.fillAmount = elapsed / m_challenge.multiplayerRequirements.activeDuration;

			// Play ticking sound if the challenge is close to timing out
			if (elapsed <= tickingSoundDelay && m_state.State != State.Success && m_state.State != State.Fail)
			{
				// Skipped once Success or Fail is set, so a resolved state is not replaced by
				// NearTimeout here.
				m_state.SetState(State.NearTimeout);
			}
		}
	}
	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Skips the update while no challenge is set, including during a swap.
		if (m_challenge)
		{
			UpdateChallenge();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_state.StateEntered += OnStateEntered;
	}
	private void OnStateEntered (State state) {
		switch (state)
		{
			// With ChallengeFailOnComplete set, success plays timeoutSound and failure plays
			// failedSound; otherwise success plays completedSound and failure plays timeoutSound.
			case State.Success: 
				if (Singleton<NetClient>.Instance.ClientBlackboard.ChallengeFailOnComplete)
				{
					SoundManager.Instance.PlaySound(timeoutSound, SoundGroup.UI);
				}
				else
				{
					SoundManager.Instance.PlaySound(completedSound, SoundGroup.UI);
				}
				
				break;

			case State.Fail:
				if (Singleton<NetClient>.Instance.ClientBlackboard.ChallengeFailOnComplete)
				{
					SoundManager.Instance.PlaySound(failedSound, SoundGroup.UI);
				}
				else
				{
					SoundManager.Instance.PlaySound(timeoutSound, SoundGroup.UI);
				}
			
				break;

			case State.NearTimeout:
				SoundManager.Instance.PlaySound(tickingSound, SoundGroup.UI);
				break;
		}
	}
}
