/*
 * Pauses a running mission and offers resume, restart, home, photo and audio controls. OnOpening
 * sets the "game_pause" time scale to zero, lowers the music and decides which restart control to
 * show from the current mission. It also subscribes to network blackboard updates. OnOpened
 * attaches every button to one click handler, and OnClosing removes those handlers and the
 * blackboard subscription, so clicks are only handled between those two calls. Camera framing is
 * delegated to the photo screen, which shares its touch interaction with this one.
 */
using UnityEngine;

public class GUIScreen_GamePause : GUIScreen
{
	[Header("Buttons")]
	public GUIButton homeButton;
	public GUIButton restartButton;
	public GUIButton tokenRestartButton;
	public GameObject tokenRestartFreeObject;
	public GUIButton resumeButton;
	public GUIButton photoButton;
	public GUIButton musicButton;
	public GUIButton sfxButton;
	
	public CameraTargetSettings cameraTargetSettings;

	public Sound tokenRestartClickedSound;

	[Header("Distance")]
	public GUITransition distanceTransition;
	public UILabel distanceLabel;
	public UILabel distanceUnitsLabel;
	
	public string metreText = "METRE";
	public string metresText = "METRES";
	
	[Header("Multiplayer")]
	public SpeechBag speechOnBored;

	/// <summary>
	/// Forwards to the photo screen's camera logic and returns its result, so the paused view uses
	/// the same orbit, pan and zoom framing that screen computes.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		return GUIScreen.Get<GUIScreen_GamePhoto>().UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
	}

	public override bool UseCameraShake()
	{
		return false;
	}

	public override bool GetCameraRotation(ref Quaternion targetRotation)
	{
		return false;
	}

	public void OpenAndTakePhoto()
	{
	}

	public override void OnOpening()
	{
		base.OnOpening();

		// The "game_pause" scale is restored to 1 only in OnClosed, so the game stays frozen
		// through the closing transition as well.
		TimeScaleManager.SetTimeScale("game_pause", 0);

		// The lowpass is keyed by this object's name; OnClosing releases it with the same key.
		SoundManager.Instance.SetMusicLowpass(name, true, true);

		speechOnBored.Speak(0);

		photoButton.gameObject.SetActive(Mission.Instance.AllowPhotos);

		// When restarting costs tokens (tokensToPlay > 0), the token button replaces the plain
		// one. The "free" marker shows only when the cost is 0. The button is disabled if the
		// saved balance is short, e.g. 2 tokens against a cost of 3.
		if(Mission.Instance.AllowRestart)
		{
			if(Mission.Instance.tokensToPlay > 0)
			{
				restartButton.gameObject.SetActive(false);
				tokenRestartButton.gameObject.SetActive(true);
				
				int tokensToRestart = Mission.Instance.TokensToRestart;
				tokenRestartFreeObject.SetActive(tokensToRestart == 0);
				tokenRestartButton.IsDisabled = SaveGameManager.Tokens < tokensToRestart;
			}
			else
			{
				restartButton.gameObject.SetActive(true);
				tokenRestartButton.gameObject.SetActive(false);
			}
		}
		else
		{
			restartButton.gameObject.SetActive(false);
			tokenRestartButton.gameObject.SetActive(false);
		}

		// Only escape missions show the distance. "N0" gives a whole number with group separators.
		// The singular unit is used only for exactly 1, so 0 and 1,234 both read as plural.
		if(Mission.Instance is Mission_Escape)
		{
			int distance = Mission.Instance.CurrentDistance;
			distanceLabel.text = distance.ToString("N0");
			GUIUtils.SetTerm(distanceUnitsLabel, distance == 1 ? metreText : metresText);
			distanceTransition.Show();
		}

		// Resets the shared touch interaction whose zoom and drag feed the photo screen's camera
		// target, so the paused camera starts from a neutral framing.
		GUIScreen.Get<GUIScreen_GamePhoto>().touchInteraction.Reset();

		// The toggles mirror the current audio settings; the click handler copies their selection
		// straight back.
		musicButton.IsSelected = SoundManager.Instance.MusicEnabled;
		sfxButton.IsSelected = SoundManager.Instance.SFXEnabled;
		
		Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;

		// Saves progress each time the game is paused.
		SaveGameManager.Save();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		
		// Subscribed here rather than in OnOpening, so clicks during the opening transition are
		// not handled.
		homeButton.Clicked += OnButtonClick;
		restartButton.Clicked += OnButtonClick;
		tokenRestartButton.Clicked += OnButtonClick;
		resumeButton.Clicked += OnButtonClick;
		photoButton.Clicked += OnButtonClick;
		musicButton.Clicked += OnButtonClick;
		sfxButton.Clicked += OnButtonClick;
	}

	public override void OnClosing()
	{
		base.OnClosing();
		
		SoundManager.Instance.SetMusicLowpass(name, false, false);
		
		speechOnBored.CancelSpeak();

		homeButton.Clicked -= OnButtonClick;
		restartButton.Clicked -= OnButtonClick;
		tokenRestartButton.Clicked -= OnButtonClick;
		resumeButton.Clicked -= OnButtonClick;
		photoButton.Clicked -= OnButtonClick;
		musicButton.Clicked -= OnButtonClick;
		sfxButton.Clicked -= OnButtonClick;

		Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
	}
	
	public override void OnClosed()
	{
		base.OnClosed();

		TimeScaleManager.SetTimeScale("game_pause", 1);
	}

	/// <summary>
	/// Back behaves like the resume button.
	/// </summary>
	public override bool OnBack()
	{
		Mission.Instance.Resume();
		return true;
	}

	private void Restart()
	{
		Mission.Instance.Restart();
	}

	/// <summary>
	/// Tokens are removed and saved before the restart begins, so the charge is persisted.
	/// </summary>
	private void TokenRestart()
	{
		SoundManager.Instance.PlaySound(tokenRestartClickedSound, SoundGroup.UI);
		SaveGameManager.RemoveTokens(Mission.Instance.TokensToRestart);
		SaveGameManager.Save();
		Mission.Instance.Restart();
	}

	private void Home()
	{
		Mission.Instance.Abort();
	}

	private void OnButtonClick(GUIButton button)
	{
		if(button == homeButton)
		{
			// The credits mission skips the confirmation window. Multiplayer missions use
			// different warning text.
			if(Mission.Instance.MissionId != "Mission_Special_Credits")
			{
				GameTools.PopWindows("VALDEDOR_TIP_BACK_TITLE", Mission.Instance.IsMultiplayer ? "VALDEDOR_TIP_BACK_HOME_DES_PVP" : "VALDEDOR_TIP_BACK_HOME_DES", Home, null, GUIPiece_Tip.ETipType.doubleButton);
			}
			else
			{
				Home();
			}
		}
		else if(button == restartButton)
		{
			if(Mission.Instance.MissionId != "Mission_Special_Credits")
			{
				GameTools.PopWindows("VALDEDOR_TIP_BACK_TITLE", "VALDEDOR_TIP_BACK_RESTART_DES", Restart, null, GUIPiece_Tip.ETipType.doubleButton);
			}
			else
			{
				Restart();
			}
		}
		else if(button == tokenRestartButton)
		{
			// The balance is checked again at click time; if it no longer covers the cost, the
			// click does nothing. Multiplayer and credits missions restart without confirmation.
			if(SaveGameManager.Tokens >= Mission.Instance.TokensToRestart)
			{
				if(!Mission.Instance.IsMultiplayer && Mission.Instance.MissionId != "Mission_Special_Credits")
				{
					GameTools.PopWindows("VALDEDOR_TIP_BACK_TITLE", "VALDEDOR_TIP_BACK_RESTART_DES", TokenRestart, null, GUIPiece_Tip.ETipType.doubleButton);
				}
				else
				{
					TokenRestart();
				}
			}
		}
		else if(button == resumeButton)
		{
			Mission.Instance.Resume();
		}
		else if(button == photoButton)
		{
			TrickShotManager.Instance.TakePauseTrickShot();
		}
		else if(button == musicButton)
		{
			// Copies the toggle's selected state into the sound settings, matching how OnOpening
			// initialised it.
			SoundManager.Instance.MusicEnabled = musicButton.IsSelected;
		}
		else if(button == sfxButton)
		{
			SoundManager.Instance.SFXEnabled = sfxButton.IsSelected;
		}
	}

	/// <summary>
	/// When the networked blackboard reports the Game screen state, this screen pops itself to stay
	/// in step with the session. Other states are ignored.
	/// </summary>
	private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		switch(clientBlackboard.ScreenState)
		{
			case BlackboardScreenState.Game: GUIScreenManager.PopScreen(); break;
			default: break;
		}
	}
}
