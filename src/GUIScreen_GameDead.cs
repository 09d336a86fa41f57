/*
 * Runs the game-over sequence as a timed state machine. On opening it eases the game time scale
 * down toward timeScale, then counts down a second-chance window with a shaking timer. If no
 * revive happens, it eases time back to normal and, after finishDuration, raises Finished and may
 * show an interstitial. During the countdown the player can revive by spending tokens, watching a
 * rewarded video or buying a relive product; each revive jumps to Finishing, restores the time
 * scale and pops the screen. Purchases, popups and videos freeze the countdown through PauseTime,
 * and their callbacks resume it through ResetTime.
 */
using UnityEngine;

public class GUIScreen_GameDead : GUIScreen
{
	public GameObject iOS_Obj;
	public GameObject Android_Obj;
	public GUITransition secondChanceTransition;
	public Transform timerPivot;
	
	public UISprite fillSprite;
	
	[Header("Second chance Android")] 
	public Transform timerPivotAndroid;
	public UISprite fillSpriteAndroid;
	public GUIButton AndroidReliveButton;
	
	public UITexture iconTexture;

	public GameObject bulaBulaObj;
	public UILabel bulaBulaLabelDes;

	public float timeScale = 0.15f;
	public float slowDownDuration = 1f;
	public float waitDuration = 1f;
	public float speedUpDuration = 1f;
	public float finishDuration = 1f;

	[Header("Second chance")] 
	public float secondChanceDuration = 3f;
	public float timerShakeAngle = 7f;
	public float timerShakeOffset = 5f;

	public System.Action<Item_Booster> SecondChanceUsed;
	/// <summary>
	/// Raised by the Finishing state and by the close button, both without a null check, so a
	/// listener must be attached before the screen can reach either.
	/// </summary>
	public System.Action Finished;

	private GUIButton advertButton;

	public GUIElement_GameBooster adBooster;
	public GUIElement_GameBooster tokenBooster;
	public UIGrid boosterList;
	public GUIButton CloseButton;

	/// <summary>
	/// With no revive the states run SlowingDown, WaitingForSecondChance, WaitingForABit,
	/// SpeedingUp, Finishing; ShowVideo only holds while a rewarded video plays.
	/// </summary>
	private enum State
	{
		SlowingDown,
		ShowVideo,
		WaitingForSecondChance,
		WaitingForABit,
		SpeedingUp,
		Finishing
	}

	/// <summary>
	/// Wired to OnStateUpdated in Awake and ticked from OnUpdate; ResetTime calls ResetStartTime on
	/// it to restart the current state's clock.
	/// </summary>
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

	/// <summary>
	/// Receives the rewarded-video result as JSON from the callback registered in
	/// OnAdvertButtonClicked, and first restores the audio muted before the video. A zero finished
	/// value shows a failure tip and returns to the countdown. Otherwise it grants the revive
	/// through the advert booster and leaves the screen.
	/// </summary>
	public void CallbackVedioReward(string msg)
	{
		AudioListener.volume = 1;
		var data = Prime31.JsonExtensions.dictionaryFromJson(msg);

		int finished = data["finished"].GetHashCode();
		if (finished== 0)
		{
			GameTools.PopWindows(string.Empty,"REWARD_VIDEO_FAIL",ResetTime,null,GUIPiece_Tip.ETipType.singleButton);		
			// Until the tip's button calls ResetTime, secondChanceDuration is still the large
			// value set by PauseTime, so the countdown cannot expire while the tip is up.
			m_stateMachine.SetState(State.WaitingForSecondChance);

			Yodo1SDKManager.EventWithJson("AD_STATE", "FAIL");
		}
		else
		{
			m_stateMachine.SetState(State.Finishing);
			TimeScaleManager.SetTimeScale("game_dead", 1f);
			GUIScreenManager.PopScreen();
			Mission.Instance.OnAdvertReviceUsed(adBooster.BoosterItem);
			Mission.Instance.HasUsedAdvertRevice = true;
			// Undoes the PauseTime done when the advert was clicked, so the window and time scale
			// are not left frozen.
			ResetTime();
		}
	}

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// Claims the camera only when no Player object exists; Unity's implicit bool is false for
		// a missing or destroyed object.
		return !Player.Instance;
	}

	public override void OnClosing()
	{
		base.OnClosing();
		// Removes the handlers added in OnOpening, so reopening the screen does not attach them
		// twice.
		tokenBooster.button.Clicked -= OnTokenButtonClicked;
		adBooster.button.Clicked -= OnAdvertButtonClicked;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		// Each opening restarts the sequence from SlowingDown.
		m_stateMachine.SetState(State.SlowingDown);
		tokenBooster.button.Clicked += OnTokenButtonClicked;
		adBooster.button.Clicked += OnAdvertButtonClicked;
		
		Yodo1SDKManager.EventWithJson("SHOW_AD_DOOR", "GAME_DEAD");

		ItemSet itemSetDead = ItemManager.Instance.GetItemSet("costume", "IOS");

		// The equipped costume item must be an Item_Costume; otherwise item_Costume is null and
		// the texture lookup below throws.
		Item_Costume item_Costume = itemSetDead.EquippedItem as Item_Costume;

		iconTexture.mainTexture = AssetManager.LoadAsset<Texture2D>("Textures/" + item_Costume.imageName, false);

		SaveGameLeaderboardEntry heightScore = SaveGameManager.GetLeaderboard(Mission.Instance.MissionId)
			.GetHeightScore();
		// With no stored height score the best stays 0, so any non-negative score shows the
		// best-score text.
		int bestScore = 0;
		if (heightScore!=null)
		{
			bestScore = heightScore.Score;
		}

		if (Mission.Instance.Score < bestScore)
		{
			// Shows the gap to the best score, e.g. a best of 1200 and a score of 950 put 250 into
			// the translated format.
			bulaBulaLabelDes.text = string.Format(GUIUtils.GetTermTranslation("GAME_DEAD_NORMAL_SCORE"), bestScore - Mission.Instance.Score);
		}
		else
		{
			bulaBulaLabelDes.text =GUIUtils.GetTermTranslation("GAME_DEAD_BEST_SCORE");
		}
	}

	public override void OnOpened()
	{
		base.OnOpened();
		boosterList.Reposition();
	}

	public void delegateDo()
	{
		
	}
	
	/// <summary>
	/// Resumes after a popup or purchase. The window becomes 5 seconds rather than the inspector
	/// value, the current state's clock restarts, and the game_dead scale goes to 1.
	/// </summary>
	void ResetTime()
	{
		secondChanceDuration = 5;
		m_stateMachine.ResetStartTime();
		TimeScaleManager.SetTimeScale("game_dead", 1f);
	}
	
	/// <summary>
	/// A 10000-second window keeps WaitingForSecondChance from timing out, and a 0 scale stops game
	/// time, while a popup, purchase or video is pending.
	/// </summary>
	void PauseTime()
	{
		secondChanceDuration = 10000;
		TimeScaleManager.SetTimeScale("game_dead", 0f);
	}

	/// <summary>
	/// Both store events are subscribed before purchasing, and each handler below removes both, so
	/// a later purchase does not reach them again.
	/// </summary>
	public void BuyTokenDirect()
	{
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Show();
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnBuyTokenSucess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnBuyTokenFailed;
		Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_token_1"),false, string.Empty);
	}

	public void OnBuyTokenSucess(string s)
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnBuyTokenSucess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnBuyTokenFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		// A successful purchase does not revive; it only resumes the countdown so the player can
		// press the token button again.
		GameTools.PopWindows(string.Empty,"DES_TOKEN_BUY_SCESS",ResetTime,null,GUIPiece_Tip.ETipType.singleButton);
	}

	public void OnBuyTokenFailed(string s)
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnBuyTokenSucess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnBuyTokenFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		GameTools.PopWindows("TOKEN_BUY_FAILED","DES_TOKEN_BUY_FAILED",ResetTime,null,GUIPiece_Tip.ETipType.singleButton);
	}
	
	void OnTokenButtonClicked(GUIButton button)
	{
		// If the cost exceeds the token balance, it freezes the countdown and opens a buy popup
		// whose callbacks are BuyTokenDirect and ResetTime; nothing is spent.
		if (Mission.Instance.GetSecondchanceCost() > SaveGameManager.Tokens)
		{
			GameTools.PopWindows("COIN2_NOT_ENOUGH","TIP_BUY_TOKEN_DIRECT", BuyTokenDirect, ResetTime,GUIPiece_Tip.ETipType.buyButton);
			PauseTime();
			return;
		}
		
		AudioListener.volume = 1;
		m_stateMachine.SetState(State.Finishing);
		TimeScaleManager.SetTimeScale("game_dead", 1f);
		GUIScreenManager.PopScreen();
		Mission.Instance.OnTokenChanceUsed(tokenBooster.BoosterItem);
	}
	
	void BeginWaiting()
	{
		secondChanceTransition.Show();

		fillSprite.fillAmount = 1f;
		m_stateMachine.SetState(State.WaitingForSecondChance);
	}

	/// <summary>
	/// Receives real seconds spent in the current state, so the slow-down and countdown keep their
	/// pace while the game time scale is reduced or zero.
	/// </summary>
	void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.SlowingDown:
			{
				if (stateRealTime < slowDownDuration)
				{
					// With timeScale 0.15 and slowDownDuration 1, at 0.5 real seconds the scale is
					// Lerp(1, 0.15, 0.5) = 0.575.
					TimeScaleManager.SetTimeScale("game_dead", Mathf.Lerp(1f, timeScale, stateRealTime / slowDownDuration));
				}
				else
				{
					TimeScaleManager.SetTimeScale("game_dead", timeScale);
					
					BeginWaiting();
				}
				break;
			}
			// Nothing advances here; only CallbackVedioReward moves the machine out of this state.
			case State.ShowVideo:
			{
				break;
			}
			case State.WaitingForSecondChance:
			{
				if (stateRealTime < secondChanceDuration)
				{
					// The fill shrinks from 1 to 0 across the window, e.g. 1.5 s into a 3 s window
					// gives 0.5.
					fillSpriteAndroid.fillAmount = Mathf.Clamp01(1f - stateRealTime / secondChanceDuration);

					// A fresh random angle and offset each frame make the timer shake.
					timerPivotAndroid.localRotation = Quaternion.AngleAxis(Random.Range(-timerShakeAngle, timerShakeAngle), Vector3.forward);
					timerPivotAndroid.localPosition = new Vector3(Random.Range(-timerShakeOffset, timerShakeOffset), Random.Range(-timerShakeOffset, timerShakeOffset));
				}
				else
				{
					fillSpriteAndroid.fillAmount = 1f;

					secondChanceTransition.Hide();

					m_stateMachine.SetState(State.WaitingForABit);
				}
				break;
			}
			case State.WaitingForABit:
			{
				if (stateRealTime >= waitDuration)
				{
					m_stateMachine.SetState(State.SpeedingUp);
				}
				break;
			}
			case State.SpeedingUp:
			{
				if (stateRealTime < speedUpDuration)
				{
					// Mirrors the slow-down: halfway through speedUpDuration the scale is again
					// 0.575 with the default values.
					TimeScaleManager.SetTimeScale("game_dead", Mathf.Lerp(timeScale, 1f, stateRealTime / speedUpDuration));
				}
				else
				{
					TimeScaleManager.SetTimeScale("game_dead", 1f);

					m_stateMachine.SetState(State.Finishing);
				}
				break;
			}
			case State.Finishing:
			{
				if (stateRealTime >= finishDuration)
				{
					// Once finishDuration passes, the game counter is bumped and compared with the
					// online interval, e.g. an interval of 3 shows the interstitial on every third
					// game and resets the counter.
					Finished();
					SaveGameManager.MissionGameCount++;
					int interstitialInterval = 0;
					string strData = Yodo1SDKManager.GetUMOnlineParams("Interstital_Interval_Count");
					// If the online parameter does not parse, the interval stays 0 and the interstitial
					// shows after every game.
					int.TryParse(strData,out interstitialInterval);
					if(SaveGameManager.MissionGameCount >= interstitialInterval){
						SaveGameManager.MissionGameCount = 0;
						Yodo1SDKManager.ShowInterstitialAd();
					}
					SaveGameManager.Save();
					
					Yodo1SDKManager.ShowReviewAd();
				}

				// This check runs on every Finishing update, both before and after finishDuration.
				if (GUIPiece.Get<GUIPiece_Reward>().IsShown)
				{
					GUIPiece.Get<GUIPiece_Reward>().Hide();
				}
				break;
			}
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		// Without this call no state ever advances.
		m_stateMachine.UpdateState();
	}

	/// <summary>
	/// Skips the rest of the sequence, including the interstitial and save logic of Finishing, and
	/// raises Finished at once.
	/// </summary>
	void OnCloseButton(GUIButton button)
	{
		TimeScaleManager.SetTimeScale("game_dead", 1);
		Finished();
	}

	void UseiOSUI(bool use)
	{
		Android_Obj.gameObject.SetActive(!use);
		iOS_Obj.gameObject.SetActive(use);
	}

	protected override void Awake()
	{
		base.Awake();

		// Wired once in Awake rather than in OnOpening, so these handlers stay attached across
		// openings.
		m_stateMachine.StateUpdated += OnStateUpdated;

		UseiOSUI(false);
		AndroidReliveButton.Clicked += OnAndroidReliveButtonClick;
		CloseButton.Clicked += OnCloseButton;
	}
	
	/// <summary>
	/// Removes both store handlers, grants one Item_Booster_SuperBlueBoost and saves, then revives
	/// through the first entry of secondChanceBoosters, which must exist.
	/// </summary>
	void OnAndroidBuySccess(string s)
	{
		ResetTime();
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnAndroidBuySccess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnAndroidBuyFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		
		Yodo1SDKManager.EventWithJson("GAMEDEAD_RELIVE_SECESS", string.Empty);
		SaveGameManager.AddRewardItem("Item_Booster_SuperBlueBoost",1, string.Empty);
		
		SaveGameManager.Save();
		
		AudioListener.volume = 1;
		m_stateMachine.SetState(State.Finishing);
		TimeScaleManager.SetTimeScale("game_dead", 1f);
		GUIScreenManager.PopScreen();
		
		Mission.Instance.OnAnroidChanceUsed(Mission.Instance.secondChanceBoosters[0]);
		
		GUIPiece.Get<GUIPiece_GameProp>().Refresh();
	}


	void OnAndroidBuyFailed(string s)
	{
		GameTools.PopWindows("YODO1_TIP_BACK_TITLE","DES_TOKEN_BUY_FAILED",ResetTime,null,GUIPiece_Tip.ETipType.singleButton);
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnAndroidBuySccess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnAndroidBuyFailed;
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
	}
	
	void OnAndroidReliveButtonClick(GUIButton button)
	{
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Show();
		// Frozen before the purchase starts, so the window cannot run out while the store is busy.
		PauseTime();
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnAndroidBuySccess;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnAndroidBuyFailed;
		Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_relive"),false, string.Empty);
		Yodo1SDKManager.EventWithJson("GAMEDEAD_RELIVE_CLICK", string.Empty);
	}

	/// <summary>
	/// Freezes the countdown first. With a video available it mutes audio and waits in ShowVideo;
	/// otherwise a no-video popup resumes through videoCallBack.
	/// </summary>
	void OnAdvertButtonClicked(GUIButton button)
	{
		PauseTime();
		
		Yodo1SDKManager.EventWithJson("CLICK_AD", "GAME_DEAD");
		if (Yodo1SDKManager.HasAdVideo())
		{
			AudioListener.volume = 0;
			Yodo1SDKManager.ShowAdVideo(GUIScreen.Get<GUIScreen_GameDead>(), GUIScreen.Get<GUIScreen_GameDead>().CallbackVedioReward);
			advertButton = button;
			m_stateMachine.SetState(State.ShowVideo);
		}
		else
		{
			GameTools.PopWindows(string.Empty,"NONE_VIDEO",videoCallBack);
		}
	}

	void videoCallBack()
	{
		ResetTime();
	}
}
