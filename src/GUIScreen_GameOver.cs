/*
 * Runs the end-of-mission results screen. Setup, for a scored run, or SetupFail, for a failed one,
 * decides which windows appear: the high-score entry form, the local leaderboard, or the fail
 * window, followed by the restart, home, next and photo buttons. While the screen is open it eases
 * the camera toward the threat or the player, culls the player once far off screen, and applies a
 * music low-pass after any sting ends. OnOpening attaches the button handlers; OnClosing detaches
 * them, saves the game and unloads the thumbnails. A visit to the photos screen sets a flag, so
 * the windows are rebuilt when the player returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class GUIScreen_GameOver : GUIScreen
{
	[Serializable]
	public class Photo
	{
		public UITexture texture;
		public Transform pivot;

		private int m_screenshotId;

		/////////////////////////////////////////////////////////////////////////////
		// public functions
		/////////////////////////////////////////////////////////////////////////////

		public void Load(int screenshotId)
		{
			// Loading the same id again is skipped; a different id first releases the old
			// thumbnail, so the manager's load and unload calls stay paired.
			if (screenshotId != m_screenshotId)
			{
				Unload();
				m_screenshotId = screenshotId;
				Singleton<ScreenshotManager>.Instance.LoadThumbnailImage(texture, screenshotId);
				pivot.gameObject.SetActive(true);
			}
		}

		public void Unload()
		{
			if (m_screenshotId != 0)
			{
				Singleton<ScreenshotManager>.Instance.UnloadThumbnailImage(texture, m_screenshotId);
				// Resetting to 0 makes a second Unload, such as the one from OnClosing, do
				// nothing.
				m_screenshotId = 0;
				pivot.gameObject.SetActive(false);
			}
		}
	}

	[Header("Mission title window")]
	public GUITransition missionTitleTransition;
	public UISprite missionIconSprite;
	public UILabel missionNameLabel;

	[Header("High score window")]
	public GUITransition highScoreWindowTransition;
	public GUIButton submitButton;
	public GUITransition submitButtonTransition;
	public UILabel scoreLabel;
	public UILabel scoreUnitsLabel;
	public UILabel BestLabel;
	public UILabel leadBoardLabel;
	public GUIPlayerName playerName;
	public UITexture highScoreBg;

	[Header("Fail window")]
	public GUITransition failWindowTransition;
	public UILabel failDescriptionLabel;

	[Header("Leaderboard")]
	public GUITransition leaderboardTransition;
	public PrefabReference leaderboardRef;
	public UITexture leaderboardBg;

	[Header("Last score")]
	public GUITransition lastScoreTransition;
	public UILabel lastScoreLabel;
	public UILabel lastUnitLabel;

	[Header("Buttons")]
	public GUITransition buttonShowTransition;
	public GUITransition nextButtonTransition;
	public GUIButton nextButton;
	public GUITransition homeButtonTransition;
	public GUIButton homeButton;
	public GUITransition restartButtonTransition;
	public GUIButton restartButton;
	public GUITransition tokenRestartButtonTransition;
	public GUIButton tokenRestartButton;
	public Sound tokenRestartClickedSound;
	public GUIButtonTheme tokenRestartButtonEnabledTheme;
	public GUIButtonTheme tokenRestartButtonDisabledTheme;
	public GameObject tokenRestartNormalObject;

	[Header("Photos")]
	public Photo[] photos;
	public GUIButton photosButton;
	public GUITransition photosButtonTransition;
	public GUITransition fristShareTransition;

	[Header("Comments")]
	public CommentMessageBag goodScoreComments;
	public CommentMessageBag badScoreComments;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;

	[Header("Reward")]
	public GUITransition RewardTransition;
	public GUIButton rewardButton;

	[Header("gift")]
	public GUITransition nobilityGiftTransition;
	public GameObject m_richPos;
	public GUITransition m_MapGiftTransition;
	public GameObject m_mapPos;
	private GiftShopButton m_richButton;
	private GiftShopButton m_mapButton;
	
	/// <summary>
	/// Created from leaderboardRef on the first Setup and reused on later openings.
	/// </summary>
	private GUILeaderboard m_leaderboard;
	private string m_leaderboardId;
	/// <summary>
	/// This run's entry; the name and avatar events edit it until it is submitted.
	/// </summary>
	private SaveGameLeaderboardEntry m_leaderboardEntry;
	/// <summary>
	/// Smoothed threat camera position, seeded in OnOpening and filtered each frame in
	/// UpdateCameraTarget.
	/// </summary>
	private Vector3 m_filteredThreatTargetPos;
	private bool m_isFail;
	private bool m_isBadScore;
	private bool m_isBestScore;
	private bool m_isHighScore;
	/// <summary>
	/// Set when the photos screen is pushed, so the next OnOpening restores the windows instead of
	/// starting blank.
	/// </summary>
	private bool m_isShowingPhotos;
	private bool m_isMusicLowpassApplied;

	public GoEaseType cameraEaseType = GoEaseType.QuintOut;
	public float cameraEaseDuration = 2.0f;
	public float threatCameraVerticalOffset = 5.0f;
	public float cullPlayerOffScreenThreshold = 10.0f;

    private string nobilityDescribe = string.Empty;
    /// <summary>
    /// Result handler passed with the ad video in OnAdverButtonClicked; it restores the audio muted
    /// there, and on a non-zero finished value pays the mission's coins a second time.
    /// </summary>
    public void CallbackVedioReward(string msg)
    {
        AudioListener.volume = 1;
        Dictionary<string, object> d = msg.dictionaryFromJson();
        int state = d["finished"].GetHashCode();
        if (state == 0)
        {
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_FAIL"));
            Yodo1SDKManager.EventWithJson("AD_STATE", "FAIL");
        }
        else
        {
            // Clearing this stops OnOpening from offering the reward video again.
            Mission.Instance.RewardVideo = false;
            SaveGameManager.AddCoins(SaveGameManager.CurrentMissionTotalCoins, string.Empty);
            GUIPiece.Get<GUIPiece_Reward>().setCoins(SaveGameManager.CurrentMissionTotalCoins);
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_SUCCESS"));
            GUIPiece.Get<GUIPiece_Reward>().spriteIconShow();
        }
        GUIPiece.Get<GUIPiece_Reward>().Show();
        // Saved on both outcomes so the coin change and the cleared flag persist.
        SaveGameManager.Save();
    }

	/////////////////////////////////////////////////////////////////////////////
	// GUIScreen functions
	/////////////////////////////////////////////////////////////////////////////

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// Stays at the current target's position when neither a threat nor a player exists.
		Vector3 targetPos = currentTarget.pos;

		if (Threat.Instance)
		{
			// Fix bugs that watching threat on game over screen (safe mode + devil)
			const float filterRate = 5.0f;
			Vector3 threatTargetPos = GetThreatTargetPos();
			// Low-pass filter: each frame moves filterRate * deltaTime of the way toward the raw
			// target, e.g. 5 * 0.02 s = 10% of the gap at 50 fps.
			m_filteredThreatTargetPos = Vector3.Lerp(m_filteredThreatTargetPos,
				threatTargetPos, filterRate * deltaTime);
			targetPos = m_filteredThreatTargetPos;
		}
		else if (Player.Instance)
		{
			targetPos = Player.Instance.transform.position;
		}
		targetPos.z = 0;

		// Need to ease back to default camera pos
		currentTarget.Copy(initialTarget);
		// Because the target is rebuilt from initialTarget on every call, the result depends on
		// elapsedTime and not on earlier frames.
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType,
			elapsedTime, cameraEaseDuration);
		currentTarget.pos = MathUtils.Ease(initialTarget.pos, targetPos,
			cameraEaseType, elapsedTime, cameraEaseDuration);
		return true;
	}

	public override bool UseCameraShake()
	{
		return false;
	}

	private Vector3 GetThreatTargetPos()
	{
		Vector3 targetPos = Threat.Instance.GetCameraTarget();
		float groundHeight = 0.0f;
		// Ground is probed from one unit above the target. If found, y is raised to at least the
		// ground height and then offset: target y 2, ground 3 and offset 5 give 8. If no ground is
		// found, the position is returned unchanged.
		if (Singleton<PhysicsManager>.Instance.GetGroundHeight(targetPos + Vector3.up, ref groundHeight))
		{
			targetPos.y = Mathf.Max(groundHeight, targetPos.y);
			targetPos.y += threatCameraVerticalOffset;
		}
		return targetPos;
	}

	public override void OnOpening()
	{
		base.OnOpening();
        Yodo1SDKManager.EventWithJson("SHOW_AD_DOOR", "GAME_OVER");
		// Initialise screen state
		if (Threat.Instance)
		{
			// Seeding the filter here stops the camera from sweeping in from a stale position on
			// the first frame.
			m_filteredThreatTargetPos = GetThreatTargetPos();
			if(Threat.Instance.cameraShake){
				Threat.Instance.cameraShake.enabled = false;
			}
		}
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();

		// Register for events
		restartButton.Clicked += OnContinueButtonClicked;
		tokenRestartButton.Clicked += OnContinueButtonClicked;
		nextButton.Clicked += OnContinueButtonClicked;
		homeButton.Clicked += OnContinueButtonClicked;
		photosButton.Clicked += OnPhotosButtonClicked;
        rewardButton.Clicked += OnAdverButtonClicked;
		// m_richButton and m_mapButton are created in Awake, which must have run before this.
		m_richButton.Init(GiftShopButton.GiftType.RICHGIFT);
		m_richButton.m_button.Clicked += OnNobilityGiftButtonClicked;
		m_mapButton.Init(GiftShopButton.GiftType.MAPGIFT);
		m_mapButton.m_button.Clicked += OnMapGiftButtonClicked;

		GUIUtils.SetTerm(missionNameLabel, Mission.Instance.displayName);
		missionIconSprite.spriteName = Mission.Instance.iconName;
		// The double coins are offered until a video pays them this run
		if (Mission.Instance.RewardVideo)
		{
			RewardTransition.Show();
		}

		// Coming back from the photos screen, so restore the windows
		if (m_isShowingPhotos)
		{
			if (m_isFail)
			{
				failWindowTransition.Show();
			}
			else
			{
				ShowLeaderboard();
			}
			ShowNormalButtons();
		}
		// Reset after use. Clearing the low-pass flag lets OnUpdate apply it again for this
		// opening.
		m_isShowingPhotos = false;
		m_isMusicLowpassApplied = false;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// The low-pass is keyed by the screen's name, matching the call in OnUpdate.
		SoundManager.Instance.SetMusicLowpass(name, false, false);

		// Save our managers
		SaveGameManager.Save();

		// Unsubscribe events
		restartButton.Clicked -= OnContinueButtonClicked;
		tokenRestartButton.Clicked -= OnContinueButtonClicked;
		nextButton.Clicked -= OnContinueButtonClicked;
		homeButton.Clicked -= OnContinueButtonClicked;
		photosButton.Clicked -= OnPhotosButtonClicked;
        rewardButton.Clicked -= OnAdverButtonClicked;
		m_richButton.m_button.Clicked -= OnNobilityGiftButtonClicked;
		m_mapButton.m_button.Clicked -= OnMapGiftButtonClicked;
		m_mapButton.ResetRenderQueue();
		// Unload
		ListUtils.ForEach(photos, (Photo p) => { p.Unload(); } );
	}

	public override bool OnBack()
	{
		// Disable back in game over
		return false;
	}

	private void ShowNormalButtons()
	{
		// If the rank screen can be skipped, the player gets restart, home and the photos
		// directly; otherwise only the next button, which leads to the rank screen.
		if (GUIScreen_Rank.CanSkipScreen())
		{
			Mission mission = Mission.Instance;
			if (mission.AllowRestart)
			{
				// Missions that cost tokens show the token restart button, disabled while the
				// balance is below TokensToRestart; OnContinueButtonClicked checks the balance
				// again.
				if (mission.tokensToPlay > 0)
				{
					tokenRestartButtonTransition.Show();
					int tokensToRestart = Mission.Instance.TokensToRestart;
					tokenRestartButton.IsDisabled = SaveGameManager.Tokens < tokensToRestart;
				}
				else
				{
					restartButtonTransition.Show();
				}
			}

			if (mission.ScreenshotIds.Count > 0)
			{
				// Fills slots newest first: with 2 screenshots and 3 slots, photos[0] gets ids[1],
				// photos[1] gets ids[0] and photos[2] keeps its previous state.
				int screenshotIndex = mission.ScreenshotIds.Count - 1;
				foreach (Photo photo in photos)
				{
					if (screenshotIndex >= 0)
					{
						photo.Load(mission.ScreenshotIds[screenshotIndex--]);
					}
				}
			}

			homeButtonTransition.Show();
		}
		else
		{
			nextButtonTransition.Show();
		}

		float aspect = (float)Screen.width / (float)Screen.height;
		// The threshold is 1.5 - 0.15 = 1.35, so a 4:3 screen (1.33) shows buttonShowTransition
		// and 16:9 (1.78) does not.
		if (aspect <= (3.0f / 2.0f) - 0.15f)
		{
			buttonShowTransition.Show();
		}

		photosButtonTransition.Show();

		if(SaveGameManager.IsFristShare == 0)
		{
			fristShareTransition.Show();
		}
	}

	public void Setup(int score, int distance, int coinsGained, string leaderboardId, 
		SaveGameLeaderboardEntry leaderboardEntry, int badScoreThreshold)
	{
		m_isFail = false;
		m_leaderboardId = leaderboardId;
		m_leaderboardEntry = leaderboardEntry;
		LeaderboardGroup leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId);
		string formattedScore = leaderboardGroup.Units.FormatScore(score);

		string units = Singleton<LeaderboardManager>.Instance.GetUnitsString(leaderboardGroup.Units, score);
		scoreLabel.text = formattedScore;
		scoreUnitsLabel.text = units;

		SaveGameMission save = SaveGameManager.GetMisson(leaderboardId);
		BestLabel.text = score.ToString();
		// Shows the saved top entry unless this score is at least as good; with higher-is-better
		// sorting, a saved 400 against a score of 500 shows 500.
		if(save != null && save.Leaderboard.EntryCount > 0)
		{
			int bestScore = save.Leaderboard.GetEntry(0).Score;
			if(!LeaderboardUtils.IsScoreBetter(leaderboardGroup.Sorting, bestScore, score))
			{
				bestScore = score;
			}
			BestLabel.text = bestScore.ToString();
		}

		string leadBoardStr = string.Format(GUIUtils.GetTermTranslation("Beyond_Player"), GameTools.SetEncodeColor(LeadBoardDataManager.instance.GetPercentage(score) .ToString()+ "%", "FFBD30"));
		leadBoardLabel.text = leadBoardStr;
	
		if (!m_leaderboard)
		{
			m_leaderboard = leaderboardRef.GetInstance<GUILeaderboard>();
		}

		// Find out where we came in the local leaderboard
		int rank = 0;
		ILeaderboard localLeaderboard = leaderboardGroup.GetLocalLeaderboard();
		// rank counts the local entries this score does not beat, ties included. With
		// higher-is-better entries 500, 300 and 100, a score of 300 gets rank 2. Rank 0 means it
		// beats the top entry.
		for (int index = 0; index < localLeaderboard.EntryCount; index++)
		{
			ILeaderboardEntry localEntry = localLeaderboard.GetEntry(index);
			// We may be equal, but we should be better than another case
			if (LeaderboardUtils.IsScoreBetter(leaderboardGroup.Sorting, m_leaderboardEntry.Score, localEntry.Score))
			{
				break;
			}
			else
			{
				rank++;
			}
		}

		m_isBestScore = (rank == 0);
		// A score counts as bad only if the threshold is non-zero, the threshold beats the score,
		// and the rank runs past the last entry, meaning the score beats no local entry.
		m_isBadScore = (badScoreThreshold != 0) &&
			LeaderboardUtils.IsScoreBetter(leaderboardGroup.Sorting, badScoreThreshold, leaderboardEntry.Score) &&
			!(rank < localLeaderboard.EntryCount);

		if (!GUIPiece.Get<GUIPiece_GameEvent>().IsShowing)
		{
			missionTitleTransition.Show();
		}
		// High scores get the entry form first; the leaderboard appears only after
		// OnSubmitButtonClicked.
		if (LeaderboardUtils.IsHighScore(localLeaderboard, leaderboardEntry.Score, 10))
		{
			m_isHighScore = true;
			highScoreWindowTransition.Show();
			submitButtonTransition.Show();
			if(!SaveGameManager.IsNobilityGift){
                nobilityDescribe = "GameOversocre";
                GUIPiece.Get<GUIPiece_NobilityGift>().EventWithJson(nobilityDescribe);
				nobilityGiftTransition.Show();
				// Places the gift just below the bottom edge of highScoreBg, at its y minus its
				// height.
				nobilityGiftTransition.transform.localPosition = new Vector3(nobilityGiftTransition.transform.localPosition.x, highScoreBg.transform.localPosition.y - highScoreBg.height, nobilityGiftTransition.transform.localPosition.z);
			}
			if(SaveGameManager.GetMapGiftState()){
				m_MapGiftTransition.Show();
				// The map gift sits 200 units below the nobility gift's current position, whether
				// or not that gift was shown.
				m_MapGiftTransition.transform.localPosition = new Vector3(m_MapGiftTransition.transform.localPosition.x, nobilityGiftTransition.transform.localPosition.y-200f, m_MapGiftTransition.transform.localPosition.z);
			}
		}
		else
		{
			m_isHighScore = false;
			// Other scores go straight to the leaderboard and fill the last-score labels instead.
			ShowLeaderboard();
			lastScoreLabel.text = formattedScore;
			lastUnitLabel.text = units;
		}
	}

	public void SetupFail(string reason)
	{
		// Marks the run as failed, so OnOpening restores the fail window rather than the
		// leaderboard after a photos visit.
		m_isFail = true;

		GUIUtils.SetTerm(failDescriptionLabel, reason);
		failWindowTransition.Show();
		badScoreComments.Speak();

		ShowNormalButtons();
	}

	/////////////////////////////////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////////////////////////////////

	private void OnPlayerAvatarChanged(Item avatar)
	{
		// The entry is null until Setup runs, so edits made before then are ignored.
		if (m_leaderboardEntry != null)
		{
			m_leaderboardEntry.IconName = avatar.iconName;
		}
	}

	private void OnPlayerNameChanged(string newPlayerName)
	{
		if (m_leaderboardEntry != null)
		{
			m_leaderboardEntry.PlayerName = newPlayerName;
		}
	}

	private void OnSubmitButtonClicked(GUIButton button)
	{
		// Only acts while the form is showing; once it is hidden, a second click cannot add the
		// entry again.
		if (highScoreWindowTransition.IsShowing)
		{
			// Name editing stops before the entry is stored and saved.
			playerName.StopEditing();
			SaveGameManager.AddLeaderboardEntry(m_leaderboardId, m_leaderboardEntry);
			SaveGameManager.Save();
			highScoreWindowTransition.Hide();
			submitButtonTransition.Hide();
			ShowLeaderboard();
		}
	}

	private void ShowLeaderboard()
	{
		LeaderboardGroup leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId);
		// Clearing the cache lets a just-submitted entry appear in the local list.
		leaderboardGroup.ClearCachedData();
		leaderboardTransition.Show();
		m_leaderboard.Setup(leaderboardGroup, LeaderboardScope.Local, m_leaderboardEntry);
		// Because this also shows the buttons, every path through Setup ends with them visible.
		ShowNormalButtons();
		if(!SaveGameManager.IsNobilityGift){
            nobilityDescribe = "GameOverLeaderboard";
            GUIPiece.Get<GUIPiece_NobilityGift>().EventWithJson(nobilityDescribe);
			nobilityGiftTransition.Show();
			// Places the gift relative to the bottom of leaderboardBg, raised by 100.
			nobilityGiftTransition.transform.localPosition = new Vector3(nobilityGiftTransition.transform.localPosition.x, leaderboardBg.transform.localPosition.y - leaderboardBg.height+100f, nobilityGiftTransition.transform.localPosition.z);
		}
		if(SaveGameManager.GetMapGiftState()){
			m_MapGiftTransition.Show();
			m_MapGiftTransition.transform.localPosition = new Vector3(m_MapGiftTransition.transform.localPosition.x, nobilityGiftTransition.transform.localPosition.y-200f, m_MapGiftTransition.transform.localPosition.z);
		}else{
			m_MapGiftTransition.Hide();
		}
		// A best score gets a good comment; otherwise a bad score gets a bad one, and any other
		// score gets none.
		if (m_isBestScore)
		{
			goodScoreComments.Speak();
		}
		else if (m_isBadScore)
		{
			badScoreComments.Speak();
		}
	}

	private void OnContinueButtonClicked(GUIButton button)
	{
		// All four buttons share this handler, which picks the action by comparing the sender.
		m_mapButton.DisableParticle();
		m_richButton.DisableParticle();
		if (button == nextButton)
		{
			GUIScreenManager.PushScreen(Get<GUIScreen_Rank>());
		}
		else if (button == homeButton)
		{
			GUIScreenManager.PushScreen(Get<GUIScreen_GameRestart>());
		}
		else if (button == restartButton)
		{
			Mission.Instance.Begin();
		}
		else if (button == tokenRestartButton)
		{
			Mission mission = Mission.Instance;
			// The balance is checked again here; tokens are removed and saved before the mission
			// begins.
			if (SaveGameManager.Tokens >= mission.TokensToRestart)
			{
				SoundManager.Instance.PlaySound(tokenRestartClickedSound, SoundGroup.UI);
				SaveGameManager.RemoveTokens(mission.TokensToRestart);
				SaveGameManager.Save();
				Mission.Instance.Begin();
			}
		}
	}

	private void OnPhotosButtonClicked(GUIButton button)
	{
		// The flag is read by OnOpening when this screen comes back.
		m_isShowingPhotos = true;
		//set up background image
		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground("photos", false);
		GUIScreenManager.PushScreen(Get<GUIScreen_HubPhotos>());
	}

    private void OnAdverButtonClicked(GUIButton button)
    {
        Yodo1SDKManager.EventWithJson("CLICK_AD", "GAME_OVER");
        if (Yodo1SDKManager.HasAdVideo())
        {
            // Audio is muted during the video; CallbackVedioReward sets the volume back to 1.
            AudioListener.volume = 0;
            Yodo1SDKManager.ShowAdVideo(GUIScreen.Get<GUIScreen_GameOver>(), GUIScreen.Get<GUIScreen_GameOver>().CallbackVedioReward);
        }
        else
        {
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("NONE_VIDEO"));
            GUIPiece.Get<GUIPiece_Reward>().Show();
        }
        // The offer is hidden on either branch; OnOpening shows it again while RewardVideo is
        // still set.
        RewardTransition.Hide();
    }
	private void OnNobilityGiftButtonClicked(GUIButton button){
        Yodo1SDKManager.EventWithJson("OPEN_NOBILITYGIFT", nobilityDescribe);
		GUIPiece.Get<GUIPiece_NobilityGift>().Show();
	}
	public void nobilityGiftHide(){
		nobilityGiftTransition.Hide();
	}
	public void SetMapGiftUnvisible(){
		m_MapGiftTransition.Hide();;
	}
	private void OnMapGiftButtonClicked(GUIButton button)
	{
		GUIPiece_MapGift giftPiece = GUIPiece.Get<GUIPiece_MapGift>();
		if (giftPiece != null) {
			giftPiece.SetCurrentScreen (string.Empty,GUIPiece_MapGift.MapGiftShowType.GAMEOVER);
			giftPiece.UpdateGiftState ();
			giftPiece.Show ();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// Registered once here and never removed, unlike the handlers attached in each OnOpening.
		submitButton.Clicked += OnSubmitButtonClicked;

		playerName.AvatarChanged += OnPlayerAvatarChanged;
		playerName.NameChanged += OnPlayerNameChanged;

		leaderboardTransition.gameObject.SetActive(true);

		// Both gift buttons come from the same resource prefab, each parented under its own anchor
		// at local position (1, 1, 1).
		m_richButton = (GiftShopButton)Instantiate (Resources.Load<GiftShopButton> ("Yodo1Extend/MapGiftButton"));
		m_richButton.transform.parent = m_richPos.transform;
		m_richButton.transform.localPosition = Vector3.one;
		m_mapButton = (GiftShopButton)Instantiate (Resources.Load<GiftShopButton> ("Yodo1Extend/MapGiftButton"));
		m_mapButton.transform.parent = m_mapPos.transform;
		m_mapButton.transform.localPosition = Vector3.one;

	}

	public override void OnUpdate()
	{
		// Cull player if he gets to far off screen during game over screen
		if (Player.Instance)
		{
			int maxLeft = MainCamera.Instance.GetCameraLeftPosX(0f);
			int maxRight = MainCamera.Instance.GetCameraRightPosX(0f);
			// With a camera left edge of -20 and a threshold of 10, the local human player is
			// removed once x < -30.
			if (Player.Instance.transform.position.x < maxLeft - cullPlayerOffScreenThreshold ||
				Player.Instance.transform.position.x > maxRight + cullPlayerOffScreenThreshold)
			{
				PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
			}
		}

		// Waits until no sting is playing, then applies the low-pass once per opening.
		if (!m_isMusicLowpassApplied && !SoundManager.Instance.IsPlayingSting())
		{
			SoundManager.Instance.SetMusicLowpass(name, true, true);
			m_isMusicLowpassApplied = true;
		}
	}
}
