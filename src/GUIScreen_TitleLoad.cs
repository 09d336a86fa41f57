/*
 * Decides where the game goes after the title load. Each frame, once no transition is running and
 * a Location exists, it walks a priority chain: an auto-started mission, account-link and
 * save-game conflicts, new tutorials after a delay, the rank screen, the rating prompt, credits
 * for a new full star count, an automatic hub opening, and finally the title screen.
 * InternalShouldOpenOnRestart checks the same conditions, apart from the conflicts and the hub
 * flag, and reports whether any of them holds.
 */
using UnityEngine;

public class GUIScreen_TitleLoad : GUIScreen
{
    public const string CreditsShownForStarsKey = "credits_shown_for_stars";

    private bool m_loadMissionAfterFadeIn = false;
    private bool m_shouldAutomaticallyOpenHub = false;
    private float m_transitionTimer = 0.0f;

    public float tutorialShowDelay = 3.0f;
    public float autoShowHubDelay = 1.0f;

    public bool ShouldOpenOnRestart()
    {
        return InternalShouldOpenOnRestart();
    }

    public void ShowAndTranisitionToHub()
    {
        GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
        // Set after SetScreen because OnOpening clears this flag.
        m_shouldAutomaticallyOpenHub = true;
    }

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        currentTarget.pos = Mission.Instance.StartPos;
        // Uses the title screen's camera settings at the start position, so the camera is already
        // where the title screen eases it to.
        currentTarget.ApplySettings(GUIScreen.Get<GUIScreen_Title>().cameraTargetSettings);

        return true;
    }

    public override void OnOpening()
    {
        base.OnOpening();

		// During a connected online game the net points are shown and the title model is hidden.
		if (NetClient.Instance.IsConnected && NetClient.Instance.ClientBlackboard.IsInGame)
		{
			GUIPiece.Get<GUIPiece_GameNetPoints>().Show();
			GUIWorldHub.Instance.HideTitleModel();
		}
		else
		{
			GUIWorldHub.Instance.ShowTitleModel(true);
		}

        // A nonzero save property marks the intro as shown (set by GUIScreen_Tutorials).
        if (SaveGameManager.GetProperty("has_shown_intro") != 0)
        {
            GUIScreen.Get<GUIScreen_Tutorials>().HasShownIntro = true;
        }
                
        // Timers and flags are reset on every opening, so the tutorial delay restarts each time.
        m_transitionTimer = 0.0f;
        m_loadMissionAfterFadeIn = false;
        m_shouldAutomaticallyOpenHub = false;
    }

    public override void OnClosing()
    {
        base.OnClosing();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!IsTransitioning && Location.Instance)
        {
            UpdateTransitionToNextScreen();
        }
    }

    private bool InternalShouldOpenOnRestart()
    {
        return
            Mission.Instance.StartAutomatically ||
            GUIScreen.Get<GUIScreen_Tutorials>().HasNewTutorials ||
            !GUIScreen_Rank.CanSkipScreen() ||
            GUIScreen.Get<GUIScreen_Rating>().ShouldShow ||
            (ChallengeManager.Instance.HasAllStars &&
            (SaveGameManager.GetProperty(CreditsShownForStarsKey) < ChallengeManager.Instance.TotalMaxStars));
    }

    private void UpdateTransitionToNextScreen()
    {
        if (Mission.Instance.StartAutomatically)
        {
            // wait for HUD to finish fading out and show black
            if(!m_loadMissionAfterFadeIn && GUIPiece.Get<GUIPiece_HubScreenBackground>().IsShowing)
            {
                m_loadMissionAfterFadeIn = true;
                GUIPiece.Get<GUIPiece_HubScreenBackground>().SnapHide();
                ScreenTransitionManager.Instance.FadeIn();
            }

			if(!m_loadMissionAfterFadeIn || !ScreenTransitionManager.Instance.IsRunning)
			{
				Mission.Instance.Begin();
			}
        }
        else
        {
            // Otherwise use up our deep links first
            if (GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
            {
                GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
            }
            else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
            {
                GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
                // Returns early and skips the fade-in below, because the conflict screen fades the
                // screen out itself.
                return;
            }
            else if (GUIScreen.Get<GUIScreen_Tutorials>().HasNewTutorials)
            {
                // Accumulated only while this branch is taken; with the default 3 s delay, the
                // tutorials screen is pushed about 3 s after the branch first applies.
                m_transitionTimer += Time.deltaTime;

                if (m_transitionTimer > tutorialShowDelay)
                {
                    GUIScreenManager.PushScreen<GUIScreen_Tutorials>();
                }
            }
            else if (!GUIScreen_Rank.CanSkipScreen())
            {
                GUIScreen_Rank.Show();
            }
            else if (GUIScreen.Get<GUIScreen_Rating>().ShouldShow)
            {
                GUIScreenManager.SetScreens(new GUIScreen[] { GUIScreen.Get<GUIScreen_Rating>(), GUIScreen.Get<GUIScreen_Title>() });
            }
            else if (ChallengeManager.Instance.HasAllStars &&
                (SaveGameManager.GetProperty(CreditsShownForStarsKey) < ChallengeManager.Instance.TotalMaxStars))
            {
                // Recorded before the credits start, so they play once per star total; if
                // TotalMaxStars later grows and all stars are earned again, they play again.
                SaveGameManager.SetProperty(CreditsShownForStarsKey, ChallengeManager.Instance.TotalMaxStars);
                Singleton<MissionManager>.Instance.StartTemporaryMission(Singleton<MissionManager>.Instance.creditsMission);
            }
            else if (m_shouldAutomaticallyOpenHub)
            {
                // Measured from opening, so with the default 1 s delay the hub opens about a
                // second after this screen does.
                if (TimeSinceOpen >= autoShowHubDelay)
                {
                    GUIScreen.Get<GUIScreen_Hub>().TransitionFromTitle(null, string.Empty);
                }
            }
            else
            {
                SaveGameManager.Synchronise(false);
                GUIScreenManager.SetScreen<GUIScreen_Title>();
            }
        }

        // Runs after every branch except the save-game conflict, so the screen fades in whatever
        // comes next.
        ScreenTransitionManager.Instance.FadeIn();
    }
}
