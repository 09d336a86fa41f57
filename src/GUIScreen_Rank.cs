/*
 * Plays the post-mission rank screen. It pages through every unfinalised objective, flies each
 * earned star into the rank's star row or presents the objective's reward, ranks up when the row
 * fills, then reveals the next objectives and the navigation buttons. OnOpening fills the rank
 * labels and star row, then starts AnimateCompletedObjectives, which drives everything else
 * through nested coroutines; every reward passes through LoadReward and then AnimateReward. Those
 * coroutines wait on two flags set from outside: m_rewardClicked by any press and
 * m_continueButtonHasBeenPressed by the continue button or Back. Spawned effects are gathered in
 * two lists and despawned on closing or disabling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIScreen_Rank : GUIScreen
{
	/// <summary>
	/// Target that UpdateCameraTarget eases toward over half a second after the screen opens.
	/// </summary>
	public CameraTargetSettings cameraTargetSettings;
	
	[Header ("Main Window", order = 0)]
	public GUITransition mainWindowTransition;
	public UIWidget rankWidget;
	public UILabel rankNumberLabel;
	public UILabel rankNameLabel;
	public GUIElementList currentStarsList;

	public Color rankNameNormalColour = Color.white;
	public Color rankNameHighlightColour = Color.yellow;
	
	/// <summary>
	/// Page size for completed objectives: with 8 and eleven unfinalised objectives, the pages hold
	/// 8 and then 3.
	/// </summary>
	public int maxObjectives = 8;
	/// <summary>
	/// If the next-objective list ends up shorter than this and the mission allows item challenges,
	/// the no-objectives panel is shown below it.
	/// </summary>
	public int minObjectivesForNoObjectives = 2;
	
	/// <summary>
	/// Window height is this base plus objectivesWindowItemSize per element: three elements give
	/// 226 + 3 × 172 = 742, and the no-objectives offset would raise it to 1062.
	/// </summary>
	public int objectivesWindowBaseHeight = 226;
	public int objectivesWindowItemSize = 172;
	public int objectivesWindowNoObjectivesOffset = 320;
	
	[Header ("Objectives")]
	public GUITransition objectivesWindowTransition;
	public UIWidget objectivesWindow;
	public GUIElementList objectiveList;
	public GameObject noObjectivesObject;
	public GUIButton noObjectivesChallengesButton;
	
	[Header ("Sounds & Effects")]
	public Sound addStarMoveSound;
	public GameObject addStarPreDetachEffect;
	public GameObject addStarDetachEffect;
	public GameObject addStarHoverEffect;
	public GameObject addStarSpinEffect;
	public GameObject addStarBeginLandEffect;
	public GameObject addStarLandEffect;
	public GameObject rankUpStarLandEffect;
	public Sound changeRankSound;
	public Sound changeRankCheerSound;
	public GameObject changeRankEffect;
	public Sound rewardMoveSound;
	public Sound showNextObjectivesWindowSound;
	public Sound [] showNextObjectiveSounds;
	
	/// <summary>
	/// Effects spawned during objective and reward animations; they are despawned together in
	/// OnClosing and OnDisable.
	/// </summary>
	private List<GameObject> m_activeMainWindowEffects = new List<GameObject>();
	/// <summary>
	/// Effects from a rank-up; cleared at the start of the next rank-up and on closing or
	/// disabling.
	/// </summary>
	private List<GameObject> m_activeRankUpEffects = new List<GameObject>();
	
	[Header ("Reward Gift & Model")]
	public GUITransition rewardContainerTransition;
	public GUITransition rewardGiftTransition;
	public GameObject giftSwapEffect;
	public GameObject giftOpenEffect;
	public UIWidget giftEffectWidget;
	
	public GUITransition rewardModelTransition;
	public Transform rewardShowNode;
	public Transform rewardHideNode;
	public Transform rewardModelNode;
	public Transform rewardShadowScaleNode;
		
	public GUITransition continueButtonTransition;
	public GUIButton continueButton;

	[Header ("Reward Details")]
	public GUITransition rewardDetailsTransition;
	
	public GameObject rewardCoinsObject;
	public UILabel rewardCoinCountLabel;
	
	public GameObject rewardTokensObject;
	public UILabel rewardTokenCountLabel;
	
	public GameObject rewardBoosterObject;
	public UILabel rewardBoosterNameLabel;
	public UISprite rewardBoosterSprite;
	public UILabel rewardBoosterCountLabel;
	
	public GameObject rewardMountObject;
	public UILabel rewardMountTitleLabel;
	
	public GameObject rewardMaxComboObject;
	public UILabel rewardMaxComboLabel;
	
	public GameObject rewardKeyObject;
	public UILabel rewardKeyTitleLabel;

  
	[Header ("Other")]
	public GUITransition buttonShowTransition;
	public GUIButton homeButton;
	public GUITransition homeButtonTransition;
	public GUIButton restartButton;
	public GUITransition restartButtonTransition;
	
	public static int PreviewChallengeCount = 3;
	
	private float m_stateChangedTime;
	
	/// <summary>
	/// Created by LoadReward and used then destroyed by AnimateReward, so each reward must be
	/// loaded before it is animated.
	/// </summary>
	private GUIModel m_rewardModel;
	/// <summary>
	/// Set by any press through OnPress; AnimateReward clears it before waiting, so presses made
	/// earlier never open the gift.
	/// </summary>
	private bool m_rewardClicked;
	private bool m_continueButtonHasBeenPressed;
  
  	public override bool ShouldLookAtUICamera
  	{
  		get 
  		{
  			return true;
  		}
  	}
  
  	/// <summary>
  	/// Resets to the initial target every call and eases by elapsed time, so the result depends
  	/// only on time since opening, reaching the settings at 0.5 s with QuintOut.
  	/// </summary>
  	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
  	{
  		currentTarget.Copy (initialTarget);
  		currentTarget.EaseToSettings (cameraTargetSettings, GoEaseType.QuintOut, elapsedTime, 0.5f);
  		return true;
  	}
	
	/// <summary>
	/// True when no unfinalised objectives remain, so the completion loop would have nothing to
	/// play.
	/// </summary>
	public static bool CanSkipScreen ()
	{
		return ChallengeManager.Instance.GetAllUnfinalisedObjectives ().Count == 0;
	}
	
	/// <summary>
	/// Replaces the screen stack with this screen and the title screen.
	/// </summary>
	public static void Show ()
	{
		GUIScreenManager.SetScreens (new GUIScreen [] 
		{
			GUIScreen.Get <GUIScreen_Rank> (),
			GUIScreen.Get <GUIScreen_Title> ()
		});
	}

	/// <summary>
	/// Only press-down counts; releases are ignored.
	/// </summary>
	public override void OnPress (bool isPressed)
	{
		if (isPressed)
			m_rewardClicked = true;
	}
	
	/// <summary>
	/// Labels and stars show the rank state from before any star of this visit is added. The four
	/// handlers subscribed here are removed in OnClosing, keeping subscriptions paired.
	/// </summary>
	public override void OnOpening ()
	{		
		base.OnOpening ();

		rankNumberLabel.text = RankManager.Instance.CurrentRank.ToString ();
		GUIUtils.SetTerm (rankNameLabel, RankManager.Instance.CurrentRankDescriptor.name);
		
		UpdateStarDisplay (RankManager.Instance.CurrentRankDescriptor.starsToComplete, RankManager.Instance.StarsForCurrentRank);
		
		continueButton.Clicked += OnButtonClick;
		homeButton.Clicked += OnButtonClick;
		restartButton.Clicked += OnButtonClick;
		noObjectivesChallengesButton.Clicked += OnButtonClick;
		
		StartCoroutine (AnimateCompletedObjectives ());
	}

	/// <summary>
	/// Saves after despawning effects, since stars added and rewards given while open change saved
	/// state.
	/// </summary>
	public override void OnClosing ()
	{
		base.OnClosing ();
      
		m_activeMainWindowEffects.ForEach (e => Pool.Despawn (e));
		m_activeMainWindowEffects.Clear ();
      
		m_activeRankUpEffects.ForEach (e => Pool.Despawn (e));
		m_activeRankUpEffects.Clear ();
      
		SaveGameManager.Save ();
		
		continueButton.Clicked -= OnButtonClick;
		homeButton.Clicked -= OnButtonClick;
		restartButton.Clicked -= OnButtonClick;
		noObjectivesChallengesButton.Clicked -= OnButtonClick;
	}
    
	/// <summary>
	/// Fills the objective list from the mission's challenge list plus its next target medal, sizes
	/// the window, and returns whether anything should be revealed.
	/// </summary>
	private bool SetupNextObjectives ()
	{
		var mission = Mission.Instance;
		objectiveList.ClearElements ();
		
		if (mission)
		{
			var challengeList = mission.GenerateChallengeList ();
			foreach (var challenge in challengeList)
			{
				var objectiveElem = objectiveList.AddElement<GUIElement_RankUpObjective> ();
				objectiveElem.Setup (challenge);
			}

			var targetMedal = mission.GetNextTargetMedal ();
			if (targetMedal != null)
			{
				var objectiveElem = objectiveList.AddElement<GUIElement_RankUpObjective> ();
				objectiveElem.Setup (targetMedal);
			}
			
			objectiveList.UpdateElementPositions ();
		}
		
		// Height from the element count, e.g. 2 elements → 226 + 344 = 570.
		objectivesWindow.height = objectivesWindowBaseHeight + (objectivesWindowItemSize * objectiveList.ElementCount);
		// The panel is placed at the window position minus its current height, i.e. just under its
		// bottom, before the offset grows the window to cover it. This branch returns true even
		// with zero elements, so the panel still gets revealed.
		if (mission.AllowItemChallenges && objectiveList.ElementCount < minObjectivesForNoObjectives)
		{
			noObjectivesObject.SetActive (true);
			noObjectivesObject.transform.localPosition = objectivesWindow.transform.localPosition - new Vector3 (0, objectivesWindow.height);
			objectivesWindow.height += objectivesWindowNoObjectivesOffset;
			return true;
		}
		else if (objectiveList.ElementCount > 0)
		{
			return true;
		}
		
		return false;
	}
	

	/// <summary>
	/// Resizes the row to starCount and fills the first starsOwned: (5, 2) gives two filled stars
	/// and three empty. Rotation is reset on every element because star tweens tilt them.
	/// </summary>
	private void UpdateStarDisplay (int starCount, int starsOwned)
	{
		currentStarsList.Resize (starCount);
		
		for (int i = 0; i < starCount; ++i)
		{
			var element = currentStarsList.GetElementAt <GUIElement_CommonStar> (i);
			element.Setup (i < starsOwned, true);
			element.transform.localRotation = Quaternion.identity;
		}
		
		currentStarsList.UpdateElementPositions ();
	}
	
	/// <summary>
	/// Counts down unscaled time so it still runs when the time scale is zero, and ends early once
	/// a fall-through press is registered; 1.5 s lasts about 90 frames at 60 fps.
	/// </summary>
	private System.Collections.IEnumerator WaitForSecondsOrInteraction (float duration)
	{
		while (duration > 0.0f)
		{
			duration -= Time.unscaledDeltaTime;
			
			if (GUIScreenManager.FallThroughPressCount > 0 || duration <= 0.0f)
				break;
			
			yield return 0;
		}
	}

	/// <summary>
	/// Main sequence started by OnOpening: completed objectives page by page, then the next
	/// objectives, then the buttons.
	/// </summary>
	private System.Collections.IEnumerator AnimateCompletedObjectives ()
	{
		mainWindowTransition.Show ();
		noObjectivesObject.SetActive (false);
		
		// Objectives are taken from the front of this list, so each page removes what it shows.
		var objectives = ChallengeManager.Instance.GetAllUnfinalisedObjectives ();
		while (objectives.Count > 0)
		{
			objectiveList.ClearElements ();
			while (objectiveList.ElementCount < maxObjectives && objectives.Count > 0)
			{
				var objectiveElem = objectiveList.AddElement <GUIElement_RankUpObjective> ();
				objectiveElem.Setup (objectives [0]);
				objectives.RemoveAt (0);
			}
			
			objectiveList.UpdateElementPositions ();
			objectivesWindow.height = objectivesWindowBaseHeight + (objectivesWindowItemSize * objectiveList.ElementCount);
			objectivesWindowTransition.Show ();

			// Each page waits for the main window's show duration, then 1.5 s or a press, before
			// animating its elements.
			yield return new WaitForSeconds (mainWindowTransition.showDuration);
			yield return StartCoroutine (WaitForSecondsOrInteraction (1.5f));
	      
			for (var i = 0; i < objectiveList.ElementCount; ++i)
			{
				// A reward animation hides both windows, so they are shown again with a one-second
				// pause before the next element.
				if (!objectivesWindowTransition.IsShowing || !mainWindowTransition.IsShowing)
				{
					objectivesWindowTransition.Show ();
					mainWindowTransition.Show ();
					yield return new WaitForSeconds (1.0f);
				}
	        	
				var objectiveElem = objectiveList.GetElementAt <GUIElement_RankUpObjective> (i);
	        	
				yield return StartCoroutine (AnimateObjectiveCompletion (objectiveElem));
				yield return StartCoroutine (WaitForSecondsOrInteraction (0.5f));
			}
			
			// Hides the window between pages and after the last one, unless a reward already hid
			// it.
			if (objectivesWindowTransition.IsShowing)
			{
				var hideDuration = objectivesWindowTransition.Hide ();
				yield return new WaitForSeconds (hideDuration);
			}
		}
		
		// Reshown in case the last element's reward left the main window hidden.
		mainWindowTransition.Show ();
		
		var hasNextObjective = SetupNextObjectives ();
		if (hasNextObjective)
		{
			// Element i fades in over 0.2 s starting at showDuration + 0.3 × i; with a 0.4 s
			// window show, starts fall at 0.9, 1.2, 1.5 s.
			var showDuration = objectivesWindowTransition.Show () + 0.5f;
			
			const float delayBetweenRevealingObjectives = 0.3f;
			const float objectiveFadeInDuration = 0.2f;
			
			GoTween lastObjectiveRevealTween = null;
			for (int i = 0; i < objectiveList.ElementCount; ++i)
			{
				UIWidget objectiveWidget = objectiveList.GetElementAt <GUIElement_RankUpObjective> (i).GetComponent <UIWidget> ();
				objectiveWidget.alpha = 0;
				// Ends up holding the last reveal started, so waiting on it covers every reveal.
				lastObjectiveRevealTween = Go.to (objectiveWidget, objectiveFadeInDuration, new GoTweenConfig ()
					.floatProp ("alpha", 1.0f)
					.setEaseType (GoEaseType.QuintOut)
					.setDelay (showDuration + i * delayBetweenRevealingObjectives)
				);
			}
			
			if (noObjectivesObject.activeSelf)
			{
				noObjectivesObject.transform.localScale = new Vector3 (1, 0, 1);
				// The panel grows from zero height after all element delays, and its tween
				// replaces the last element's as the one waited on.
				lastObjectiveRevealTween = Go.to (noObjectivesObject.transform, 0.5f, new GoTweenConfig ()
					.scale (1)
					.setEaseType (GoEaseType.BackOut)
					.setDelay (showDuration + objectiveList.ElementCount * delayBetweenRevealingObjectives)
				);
			}
	        else
			{
				// The window sound plays only when the no-objectives panel is not shown.
				SoundManager.Instance.PlaySound (showNextObjectivesWindowSound, SoundGroup.UI);
			}
			
			int showObjectiveSoundCount = 0;
			// One sound per reveal, the first at showDuration and then every 0.3 s. The index is
			// clamped, so objectives beyond the array length repeat its last sound.
			var nextObjectiveSoundTime = Time.unscaledTime + showDuration;
			if (lastObjectiveRevealTween != null)
			{
				// Polls each frame until the last reveal tween finishes one iteration.
				while (lastObjectiveRevealTween.completedIterations == 0)
				{
					if (Time.unscaledTime >= nextObjectiveSoundTime)
					{
						if (showNextObjectiveSounds.Length > 0)
						{
							SoundManager.Instance.PlaySound (showNextObjectiveSounds [Mathf.Min (showObjectiveSoundCount, showNextObjectiveSounds.Length - 1)], SoundGroup.UI);
						}
						showObjectiveSoundCount++;
						nextObjectiveSoundTime += delayBetweenRevealingObjectives;
					}
	              
					// A press skips the reveal: every element and the panel snap to their final
					// state, their tweens are killed, and the loop exits.
					if (GUIScreenManager.FallThroughPressCount > 0)
					{
						for (int i = 0; i < objectiveList.ElementCount; ++i)
						{
							UIWidget objectiveWidget = objectiveList.GetElementAt <GUIElement_RankUpObjective> (i).GetComponent <UIWidget> ();
							objectiveWidget.alpha = 1.0f;
	        				Go.killAllTweensWithTarget (objectiveWidget);
						}
						
						if (noObjectivesObject.activeSelf)
						{   
							noObjectivesObject.transform.localScale = Vector3.one;
							Go.killAllTweensWithTarget(noObjectivesObject.transform);
						}
						
						break;
					}
	            
					yield return 0;
				}
			}
		}
		
		// Setup buttons
		if (((float) Screen.width) / ((float) Screen.height) <= 1.35f)
		{   
      		// Shown only for aspect ratios up to 1.35; 4:3 (1.33) shows it, 16:9 (1.78) does not.
      		buttonShowTransition.Show ();
		}
		
		homeButtonTransition.Show ();
		// Restart is offered only while the mission is running or stopped.
		if (Mission.Instance.IsRunningOrStopped)
			restartButtonTransition.Show ();
	}
	
	
	/// <summary>
	/// Marks the objective finalised before animating; a star reward takes precedence over an item
	/// reward, and an objective with neither is only finalised.
	/// </summary>
	public IEnumerator AnimateObjectiveCompletion (GUIElement_RankUpObjective objectiveElem)
	{
		var objective = objectiveElem.Objective;
		
		objective.IsFinalised = true;
		
		if (objectiveElem.Objective.RewardStars > 0)
		{
			yield return StartCoroutine (AnimateObjectiveStar (objectiveElem));
		}
		else if (objectiveElem.Objective.Reward)
		{
			yield return StartCoroutine (AnimateObjectiveReward (objectiveElem));
		}
	}
	
	/// <summary>
	/// Lifts the objective's star out of its element, flies it into the next empty slot of the rank
	/// row, and triggers a rank-up when the row is full.
	/// </summary>
	private IEnumerator AnimateObjectiveStar (GUIElement_RankUpObjective objectiveElem)
	{
		var star = objectiveElem.starSprite;
		
		// The pre-detach effect and a 0.5 s glow fade-in play before the star leaves.
		var addStarPreDetachEffectInstance = GUIUtils.Instantiate (addStarPreDetachEffect, star, true, false);
		
		objectiveElem.starGlowSprite.enabled = true;
		objectiveElem.starGlowSprite.alpha = 0f;
		Go.to (objectiveElem.starGlowSprite, 0.5f,
			new GoTweenConfig ()
				.floatProp ("alpha", 1.0f)
				.setEaseType (GoEaseType.QuintOut)
		);
		
		yield return new WaitForSeconds (0.5f);
		
		// Reparented to the star row so it moves in the row's space; the widget is refreshed for
		// the new parent and given depth 100 so it draws above the row.
		star.transform.parent = currentStarsList.transform;
		star.ParentHasChanged ();
		star.Invalidate (true);
		star.depth =  100;
		
		var addStarDetachEffectInstance = GUIUtils.Instantiate (addStarDetachEffect, star, true, false);
		var addStarHoverEffectInstance = GUIUtils.Instantiate (addStarHoverEffect, star, true, false);
		
		objectiveElem.starBackgroundSprite.enabled = false;
		objectiveElem.starGlowSprite.enabled = false;
		
		int tweenCompleteCount = 0;
		
		SoundManager.Instance.PlaySound (addStarMoveSound, SoundGroup.UI);
		
		tweenCompleteCount = 0;
		
		// The target slot is the current star count clamped to the row: 2 of 5 owned targets index
		// 2, the third slot, and a full row targets the last slot.
		var targetStarIndex = Mathf.Clamp (RankManager.Instance.StarsForCurrentRank, 0, currentStarsList.ElementCount - 1);
		
		star.transform.localScale = Vector3.one * 1.35f;
		star.transform.localEulerAngles = new Vector3 (0, 0, UnityEngine.Random.Range (-15f, 15f));
		
		var targetPos = currentStarsList.GetElementAt <GUIElement_CommonStar> (targetStarIndex).transform.position;
		// Position and rotation tweens each bump the counter on completion, and the loop below
		// waits for both.
		Go.to (star.transform, 0.6f, new GoTweenConfig ()
			.position (targetPos)
			.setEaseType (GoEaseType.QuadIn)
			.onComplete (tween => ++tweenCompleteCount)
		);
		Go.to (star.transform, 0.6f, new GoTweenConfig ()
			.localRotation (Vector3.zero)
			.setEaseType (GoEaseType.QuadOut)
			.onComplete (tween => ++tweenCompleteCount)
		);
		
		var addStarSpinEffectInstance = GUIUtils.Instantiate (addStarSpinEffect, star, true, false);
		
		if (addStarHoverEffectInstance != null)
		{
			foreach (var emitter in addStarHoverEffectInstance.GetComponentsInChildren <ParticleSystem> ())
			{
				emitter.enableEmission = false;
			}
		}
		
		while (tweenCompleteCount < 2)
		{
			yield return null;
		}
		
		addStarHoverEffectInstance.transform.parent = currentStarsList.GetElementAt <GUIElement_CommonStar> (targetStarIndex).transform; // Slot into position
		// The row is redrawn with targetStarIndex + 1 filled before StarsForCurrentRank is
		// incremented below.
		UpdateStarDisplay (RankManager.Instance.CurrentRankDescriptor.starsToComplete, targetStarIndex + 1);
		
		if (addStarLandEffect)
		{
			m_activeMainWindowEffects.Add (GUIUtils.Instantiate (addStarLandEffect, currentStarsList.GetElementAt <GUIElement_CommonStar> (targetStarIndex).filledSprite, true, false));
		}
		star.gameObject.SetActive (false);
		
		RankManager.Instance.StarsForCurrentRank += 1;

		Pool.Despawn (addStarPreDetachEffectInstance);
		Pool.Despawn (addStarDetachEffectInstance);
		Pool.Despawn (addStarHoverEffectInstance);
		Pool.Despawn (addStarSpinEffectInstance);
		
		// Once owned stars reach starsToComplete, the event is sent with the current rank number
		// and the rank-up animation plays before this coroutine ends.
		if (RankManager.Instance.StarsForCurrentRank >= RankManager.Instance.CurrentRankDescriptor.starsToComplete)
		{   
			Yodo1SDKManager.EventWithJson ("USER_LEVEL", RankManager.Instance.CurrentRank.ToString ());
			yield return StartCoroutine (AnimateRankUp ());
		}
	}
	
	/// <summary>
	/// Shows an objective's item reward: the icon flies to the show node while the windows hide,
	/// then turns into the gift that AnimateReward opens.
	/// </summary>
	private IEnumerator AnimateObjectiveReward (GUIElement_RankUpObjective objectiveElem)
	{      
		if (addStarPreDetachEffect)
		{
			m_activeMainWindowEffects.Add (GUIUtils.Instantiate (addStarPreDetachEffect, objectiveElem.rewardIconSprite, true, false));
		}
		
		float startLoadTime = Time.realtimeSinceStartup;
		
		yield return StartCoroutine (LoadReward (objectiveElem.Objective.Reward));
		
		// Loading counts toward a 0.6 s minimum: a 0.2 s load waits 0.4 s more, and a load over
		// 0.6 s waits nothing.
		float waitTimeRemaining = Mathf.Max (0.6f - (Time.realtimeSinceStartup - startLoadTime), 0f);
		yield return new WaitForSeconds (waitTimeRemaining * 1f);
		
		var rewardIcon = objectiveElem.rewardIconSprite;
		
		// Reparented to the screen root so the icon stays visible when the objective windows hide
		// below.
		rewardIcon.transform.parent = transform;
		rewardIcon.ParentHasChanged ();
		rewardIcon.Invalidate (true);
		
		SoundManager.Instance.PlaySound (rewardMoveSound, SoundGroup.UI);
		
		// One frame passes after reparenting before the icon is changed and tweened.
		yield return null;
		
		objectiveElem.rewardIconBackgroundSprite.enabled = false;
		rewardIcon.transform.localScale = Vector3.one;
		
		m_activeMainWindowEffects.Add (GUIUtils.Instantiate (addStarDetachEffect, rewardIcon, true, false));
		
		Go.to (rewardIcon.transform, 0.5f, new GoTweenConfig ()
			.position (rewardShowNode.position)
			.setEaseType (GoEaseType.CubicOut)
		);
		Go.to (rewardIcon.transform, 0.4f, new GoTweenConfig ()
			.scale (1.5f)
			.setEaseType (GoEaseType.CubicOut)
		);
		
		// Both windows hide while the reward plays; AnimateCompletedObjectives shows them again
		// before the next element.
		mainWindowTransition.Hide ();
		objectivesWindowTransition.Hide ();
		
		yield return new WaitForSeconds (0.5f);
		
		Go.to (rewardIcon.transform, 0.4f, new GoTweenConfig ()
		    .scale (0.01f)
		    .setEaseType (GoEaseType.BackIn)
		);
		yield return new WaitForSeconds (0.3f);
		
		m_activeMainWindowEffects.Add (GUIUtils.Instantiate (giftSwapEffect, rewardIcon, true, false));
		
		yield return new WaitForSeconds (0.1f);
		
		// The container snaps visible so AnimateReward can show the gift at once; the objective's
		// UniqueId serves as the transaction id.
		rewardContainerTransition.SnapShow ();
		
		yield return StartCoroutine (AnimateReward (objectiveElem.Objective.Reward, objectiveElem.Objective.UniqueId));
	}
  
  
	/// <summary>
	/// Reloads rank state first, so every CurrentRank and descriptor read after the star fly-in
	/// reflects the reloaded values.
	/// </summary>
	private IEnumerator AnimateRankUp ()
	{
		RankManager.Instance.Load ();
	
		m_activeRankUpEffects.ForEach (e => Pool.Despawn (e));
		m_activeRankUpEffects.Clear ();
		
		yield return new WaitForSeconds (1f);
		
		AbstractGoTween tween;
		// Stars fly one after another to the rank number, 0.25 s each; the name colour moves
		// toward the highlight by (i + 1) / count, e.g. 0.25, 0.5, 0.75, 1 for four stars.
		for (var i = 0; i < currentStarsList.ElementCount; ++i)
		{
			GUIElement_CommonStar star = currentStarsList.GetElementAt <GUIElement_CommonStar> (i);
			tween = Go.to (star.transform, 0.25f, new GoTweenConfig ()
				.position (rankNumberLabel.transform.position)
				.localRotation (new Vector3 (0, 0, UnityEngine.Random.Range (-45, 45)))
				.setEaseType (GoEaseType.QuintIn)
			);
			
			yield return StartCoroutine (tween.waitForCompletion ());
			m_activeMainWindowEffects.Add (GUIUtils.Instantiate (rankUpStarLandEffect, rankNumberLabel, true, false));
			
			star.gameObject.SetActive (false);
			SoundManager.Instance.PlaySound (changeRankSound, SoundGroup.UI);
			
			rankNameLabel.color = Color.Lerp (rankNameNormalColour, rankNameHighlightColour, (float) (i + 1) / (float) currentStarsList.ElementCount);
			
			Go.to (rankWidget.transform, 0.25f, new GoTweenConfig ()
				.localPosition (new Vector3 (UnityEngine.Random.Range (-50, 50), UnityEngine.Random.Range (-50, 50)), true)
				.localRotation (new Vector3 (0f, 0f, UnityEngine.Random.Range (-10, 10)))
				.scale (1.1f)
				.setEaseType (GoEaseType.Punch)
			);
		}
		
		// The old row is cleared before the widget fades out and is rebuilt with the new rank's
		// star count.
		currentStarsList.ClearElements ();
		
		tween = Go.to (rankWidget, 0.35f, new GoTweenConfig ()
			.floatProp ("alpha", 0f)
			.setEaseType (GoEaseType.CubicOut)
		);
		
		yield return StartCoroutine (tween.waitForCompletion ());
		
		rankNumberLabel.text = RankManager.Instance.CurrentRank.ToString ();
		GUIUtils.SetTerm (rankNameLabel, RankManager.Instance.CurrentRankDescriptor.name);
		rankNameLabel.color = rankNameNormalColour;
		
		UpdateStarDisplay (RankManager.Instance.CurrentRankDescriptor.starsToComplete, RankManager.Instance.StarsForCurrentRank);
		
		m_activeRankUpEffects.Add (GUIUtils.Instantiate (changeRankEffect, rankNumberLabel, true, false));
		
		SoundManager.Instance.PlaySound (RankManager.Instance.CurrentRankDescriptor.rankUpSound, SoundGroup.UI);

		rankWidget.alpha = 0f;
		rankWidget.transform.localRotation = Quaternion.identity;
		// The rank widget reappears from scale 1.25 and zero alpha, settling to 1 over 0.5 s.
		rankWidget.transform.localScale = Vector3.one * 1.25f;
		Go.to (rankWidget.transform, 0.5f, new GoTweenConfig ()
			.scale (1f)
			.setEaseType (GoEaseType.CubicOut)
		);
		tween = Go.to (rankWidget, 0.5f, new GoTweenConfig ()
			.floatProp ("alpha", 1f)
			.setEaseType (GoEaseType.CubicOut)
		);
		
		yield return StartCoroutine (tween.waitForCompletion ());
		
		SoundManager.Instance.PlaySound (changeRankCheerSound, SoundGroup.UI);
		
		objectivesWindowTransition.Hide ();
		yield return new WaitForSeconds (1f);
		
		// Rewards for the new rank; ids are "rank_" + rank + "_reward_" + k with k from 1, e.g.
		// rank_7_reward_1 and rank_7_reward_2.
		var rewards = RankManager.Instance.GetRewardsForRank (RankManager.Instance.CurrentRank);
		if (rewards != null && rewards.Length > 0)
		{
			// The main window stays hidden while the rewards play and is shown again after the
			// last.
			mainWindowTransition.Hide ();
		
			for (var i = 0; i < rewards.Length; ++i)
			{
				var reward = rewards [i];
				var rewardTransactionId = "rank_" + RankManager.Instance.CurrentRank + "_reward_" + (i + 1);
				
				yield return StartCoroutine (LoadAndAnimateReward (reward, rewardTransactionId));
			}
			mainWindowTransition.Show ();
		}
	}
	
	private IEnumerator LoadAndAnimateReward (Reward reward, string rewardTransactionId)
	{
		yield return StartCoroutine (LoadReward (reward));
		yield return StartCoroutine (AnimateReward (reward, rewardTransactionId));
	}
  
	/// <summary>
	/// Instantiates the reward model under the model node on this screen's layer, with effects and
	/// look-at off until the gift opens; the shadow scales to the model's bound extents. If bundles
	/// are listed, it adds a reference and waits until they load.
	/// </summary>
	private IEnumerator LoadReward(Reward reward)
	{  		
		m_rewardModel = TransformUtils.Instantiate (reward.Model, rewardModelNode, true, false);
		
		TransformUtils.SetLayerRecursively (m_rewardModel.transform, gameObject.layer);
		m_rewardModel.transform.localScale = Vector3.one;
		
		m_rewardModel.SetEffectsEnabled (false);
		m_rewardModel.SetLookAtEnabled (false);
		
		Vector3 scale = m_rewardModel.localBounds.extents;
		rewardShadowScaleNode.transform.localScale = scale;
      
		if (reward.Bundles != null)
		{
			BundleManager.Instance.AddReference (reward.Bundles, this, true);
			while (!BundleManager.Instance.IsLoaded (reward.Bundles))
			{
				yield return null;
			}
		}
	}
  
	/// <summary>
	/// Shows the gift, waits for a press, opens it to show the model and matching details, then
	/// waits for continue before giving the reward and tearing everything down.
	/// </summary>
	private IEnumerator AnimateReward(Reward reward, string rewardTransactionId)
	{
		// Waits for whichever of the container and gift transitions takes longer.
		float showTransitionDuration = rewardContainerTransition.Show ();
		showTransitionDuration = Mathf.Max (showTransitionDuration, rewardGiftTransition.Show ());
      
		yield return new WaitForSeconds (showTransitionDuration);

		m_rewardClicked = false;
		while (!m_rewardClicked)
		{
			yield return null;
		}

		GUIPiece.Get <GUIPiece_GameCoinCount> ().Show ();
      
		MainCamera.Instance.EnableModelLookAt = true;
      
		rewardGiftTransition.SnapHide ();
		var effect = GUIUtils.Instantiate (giftOpenEffect, giftEffectWidget, true, false);
		m_activeMainWindowEffects.Add (effect);

		m_rewardModel.SetEffectsEnabled (true);
		m_rewardModel.SetLookAtEnabled (true);
		
		rewardModelTransition.Show ();
		rewardDetailsTransition.Show ();
		
		// Every detail group is hidden first, so only the one matching the reward type is shown.
		rewardCoinsObject.SetActive (false);
		rewardTokensObject.SetActive (false);
		rewardBoosterObject.SetActive (false);
		rewardMountObject.SetActive (false);
		rewardMaxComboObject.SetActive (false);
		rewardKeyObject.SetActive (false);
		
		if (reward is Reward_Coins)
		{
			var coinReward = (Reward_Coins) reward;
			
			rewardCoinsObject.SetActive (true);
			rewardCoinCountLabel.text = coinReward.coins.ToString ("N0");
			// Previews the total before the reward is given: 1200 saved coins plus a 300-coin
			// reward shows 1500.
			GUIPiece.Get <GUIPiece_GameCoinCount> ().SetCoinCount (SaveGameManager.Coins + coinReward.coins);
		}
		else if (reward is Reward_Tokens)
		{
			var tokenReward = (Reward_Tokens) reward;
			
			rewardTokensObject.SetActive (true);
			rewardTokenCountLabel.text = tokenReward.tokens.ToString ("N0");
			GUIPiece.Get <GUIPiece_GameCoinCount> ().SetTokenCount (SaveGameManager.Tokens + tokenReward.tokens);
		}
		else if (reward is Reward_Booster)
		{
			var booster = reward as Reward_Booster;
			
			rewardBoosterObject.SetActive (true);
			GUIUtils.SetTerm (rewardBoosterNameLabel, booster.boosterItem.displayName);
			rewardBoosterSprite.spriteName = booster.boosterItem.iconName;
			// Booster count is shown with a plus sign, e.g. "+3".
			rewardBoosterCountLabel.text = string.Format ("+{0}", booster.boosterCount);
		}
		else if (reward is MissionStartingMount)
		{
			var startingMount = (MissionStartingMount) reward;
			
			rewardMountObject.SetActive (true);
			GUIUtils.SetTerm (rewardMountTitleLabel, startingMount.selectTitle);
		}
		else if (reward is Reward_MaxCombo)
		{
			rewardMaxComboObject.SetActive (true);
		}
		else if (reward is Reward_Key)
		{
			var rewardKey = reward as Reward_Key;
			
			rewardKeyObject.SetActive (true);
			rewardKeyTitleLabel.text = rewardKey.title;
		}
		
		yield return new WaitForSeconds (0.5f);
		
		continueButtonTransition.Show ();
		
		m_continueButtonHasBeenPressed = false;
		while (!m_continueButtonHasBeenPressed)
		{
			yield return null;
		}

		// The reward is given only after continue, under the transaction id passed in.
		reward.GiveToPlayer (rewardTransactionId);
		GUIPiece.Get <GUIPiece_GameCoinCount> ().Hide ();
		
		continueButtonTransition.Hide ();
		rewardDetailsTransition.SnapHide ();
		float hideTransitionDuration = rewardContainerTransition.Hide ();
		yield return new WaitForSeconds (hideTransitionDuration);

		rewardModelTransition.SnapHide ();
		// The model is destroyed only after the container's hide duration, and the bundle
		// reference taken in LoadReward is then released.
		Destroy (m_rewardModel.gameObject);

		if (reward.Bundles != null)
		{
			BundleManager.Instance.RemoveReference (reward.Bundles, this, false);
		}

		MainCamera.Instance.EnableModelLookAt = false;
	}
  
	/// <summary>
	/// Shared handler for the four buttons subscribed in OnOpening.
	/// </summary>
	private void OnButtonClick (GUIButton button)
	{
		if (button == continueButton)
		{
			m_continueButtonHasBeenPressed = true;
		}
		else if (button == restartButton)
		{
			Mission.Instance.Restart ();
		}
		else if (button == homeButton)
		{
			// With the mission running or stopped, home goes to the restart screen; otherwise the
			// screen is popped.
			if (Mission.Instance.IsRunningOrStopped)
			{
				GUIScreenManager.SetScreen <GUIScreen_GameRestart>();
			}
			else
			{
				GUIScreenManager.PopScreen ();
			}
		}
		else if (button == noObjectivesChallengesButton)
		{
			var profileScreen = GUIScreen.Get <GUIScreen_HubProfile> ();
			profileScreen.SetCurrentTab (profileScreen.challengesTab);
			GUIScreen.Get <GUIScreen_HubScreenTransition> ().TransitionTo (profileScreen, "profile", false);
		}
	}
	
	/// <summary>
	/// Back acts as continue only while the continue button is showing; otherwise it returns false.
	/// </summary>
	public override bool OnBack ()
	{
		if (continueButtonTransition.IsShowing)
		{   
			OnButtonClick (continueButton);
			return true;
		}
		
		return false;
	}

	private void OnDisable ()
	{
		// Kill objective reward animations when the screen is disabled
		StopAllCoroutines ();
		// Effects are despawned as in OnClosing, since stopped coroutines never reach their own
		// cleanup.
		m_activeMainWindowEffects.ForEach (e => Pool.Despawn (e));
		m_activeMainWindowEffects.Clear ();
		m_activeRankUpEffects.ForEach (e => Pool.Despawn (e));
		m_activeRankUpEffects.Clear ();
	}

	/// <summary>
	/// Margin in world x beyond the camera edges before the local player is removed.
	/// </summary>
	public float cullPlayerOffScreenThreshold = 10f;
	/// <summary>
	/// Removes the local human player once its x passes a camera edge by more than the threshold:
	/// with the left edge at 0 and threshold 10, x = -10.5 triggers removal.
	/// </summary>
	public override void OnUpdate ()
	{
		if (Player.Instance)
		{
			int cameraLeftPosX = MainCamera.Instance.GetCameraLeftPosX (0f);
			int cameraRightPosX = MainCamera.Instance.GetCameraRightPosX (0f);
			if (Player.Instance.transform.position.x < cameraLeftPosX - cullPlayerOffScreenThreshold ||
				Player.Instance.transform.position.x > cameraRightPosX + cullPlayerOffScreenThreshold)
			{
				PlayerManager.RemovePlayer (PlayerManager.PlayerType.Human_Local);
			}
		}
	}
}
