/*
 * Shows the saved coin and token totals, plus a pending rain amount that counts down to zero over
 * a given duration while particles play. RainCoins and RainTokens set that amount and start
 * emission. OnUpdate shrinks it linearly; when no rain is pending, it refreshes the labels only
 * when the saved total changes. The buttons, hooked while showing, open the shop on a default
 * pack, and the punch and increase methods play effects and sounds.
 */
using UnityEngine;

public class GUIPiece_HubCoinCount : GUIPiece
{
	public GUIButton coinButton;
	public GUIButton tokenButton;
	
	public UILabel coinCountLabel;
	public UILabel tokenCountLabel;

	public Item defaultCoinPack;
	public Item defaultTokenPack;
	
	public Item defaultCoinPackAndroid;
	public Item defaultTokenPackAndroid;
	
	public ParticleSystem coinGlowParticles;
	public ParticleSystem coinRainParticles;
	public ParticleSystem tokenGlowParticles;
	public ParticleSystem tokenRainParticles;
	
	public float coinRainTravelTime = 0.4f;
	public float coinRainCoinsPerSec = 10f;
	public Sound outOfCoinsSound;
	public float outOfCoinsPunchDuration = 0.35f;
	public float outOfCoinsPunchScale = 1.2f;
	public Transform outOfCoinsPunchPivot;
	public Transform outOfTokensPunchPivot;
	
	public UIWidget effectWidget;
	public FXEmissionController coinCountIncreaseEffectPrefab;
	public Sound coinCountIncreaseSound;
	
	public UIWidget effectWidgetToken;
	public FXEmissionController tokenCountIncreaseEffectPrefab;
	
	private int m_coinCount;
	private int m_tokenCount;
	/// <summary>
	/// Shared by coin and token rain, so starting one rain retimes the other.
	/// </summary>
	private float m_rainStartTime;
	private float m_rainDuration;
	private int m_coinRainStartCount;
	private int m_coinRainCurrentCount;
	private int m_tokenRainStartCount;
	private int m_tokenRainCurrentCount;
	
	public void RainCoins(int count, float duration)
	{
		// The label starts at the saved total plus count.
		m_coinRainStartCount = m_coinRainCurrentCount = count;
		m_rainStartTime = Time.realtimeSinceStartup;
		m_rainDuration = duration;
		UpdateCoinCount();
		
		coinRainParticles.enableEmission = true;
		coinGlowParticles.enableEmission = true;
	}

	public void RainTokens(int count, float duration)
	{
		m_tokenRainStartCount = m_tokenRainCurrentCount = count;
		m_rainStartTime = Time.realtimeSinceStartup;
		m_rainDuration = duration;
		UpdateTokenCount();
		
		tokenRainParticles.enableEmission = true;
		tokenGlowParticles.enableEmission = true;
	}

	public void ShowOutOfCoins()
	{
		SoundManager.Instance.PlaySound(outOfCoinsSound, SoundGroup.UI);

		// Reset scale and kill earlier punches so repeated calls don't compound.
		outOfCoinsPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfCoinsPunchPivot);
		Go.to(outOfCoinsPunchPivot, outOfCoinsPunchDuration, new GoTweenConfig()
			.scale(outOfCoinsPunchScale, false)
			.setEaseType(GoEaseType.Punch)
			);
	}
	
	public void ShowCoinIncrease()
	{
		GUIUtils.Instantiate<FXEmissionController>(coinCountIncreaseEffectPrefab, effectWidget, false, false);
		SoundManager.Instance.PlaySound(coinCountIncreaseSound, SoundGroup.UI);
	}

	public void ShowTokenIncrease()
	{
		GUIUtils.Instantiate<FXEmissionController>(tokenCountIncreaseEffectPrefab, effectWidgetToken, false, false);
		// Reuses the coin sound.
		SoundManager.Instance.PlaySound(coinCountIncreaseSound, SoundGroup.UI);
	}
	
	public void ShowOutOfTokens()
	{
		// Shares the coin sound and punch settings.
		SoundManager.Instance.PlaySound(outOfCoinsSound, SoundGroup.UI);

		outOfTokensPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfTokensPunchPivot);
		Go.to(outOfTokensPunchPivot, outOfCoinsPunchDuration, new GoTweenConfig()
			.scale(outOfCoinsPunchScale, false)
			.setEaseType(GoEaseType.Punch)
			);
	}
	
	protected override void OnShowing()
	{
		base.OnShowing();
		
		UpdateCoinCount();
		UpdateTokenCount();
		
		// Subscribed here and removed in OnHiding so each show adds one handler.
		coinButton.Clicked += OnCoinClicked;
		tokenButton.Clicked += OnTokenClicked;
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		// Dropping pending rain makes the labels show the saved totals on the next show.
		m_coinRainCurrentCount = 0;
		m_tokenRainCurrentCount = 0;
		
		outOfCoinsPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfCoinsPunchPivot);
		
		coinButton.Clicked -= OnCoinClicked;
		tokenButton.Clicked -= OnTokenClicked;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

		if(m_coinRainCurrentCount > 0)
		{
			var time = Time.realtimeSinceStartup;
			// Linear count-down, e.g. RainCoins(100, 2) after 0.5 seconds gives progress 0.75 and
			// 75 pending; past the duration it goes negative and is clamped below.
			var progress = 1f - ((time - m_rainStartTime) / m_rainDuration);
			m_coinRainCurrentCount = Mathf.RoundToInt(progress * m_coinRainStartCount);
			
			if(m_coinRainCurrentCount <= 0)
			{
				m_coinRainCurrentCount = 0;
				coinRainParticles.enableEmission = false;
				coinGlowParticles.enableEmission = false;
			}
			
			UpdateCoinCount();
		}
		else if(m_coinCount != SaveGameManager.Coins)
		{
			// With no rain pending, refresh only when the saved total changes.
			UpdateCoinCount();
		}
		
		if(m_tokenRainCurrentCount > 0)
		{
			var time = Time.realtimeSinceStartup;
			var progress = 1f - ((time - m_rainStartTime) / m_rainDuration);
			m_tokenRainCurrentCount = Mathf.RoundToInt(progress * m_tokenRainStartCount);
			
			if(m_tokenRainCurrentCount <= 0)
			{
				m_tokenRainCurrentCount = 0;
				tokenRainParticles.enableEmission = false;
				tokenGlowParticles.enableEmission = false;
			}
			
			UpdateTokenCount();
		}
		else if(m_tokenCount != SaveGameManager.Tokens)
		{
			UpdateTokenCount();
		}
	}

	private void OnCoinClicked(GUIButton button)
	{
		var shop = GUIScreen.Get<GUIScreen_HubShop>();

		// Selects the Android default pack; the event value is SHOP if the shop is already open,
		// otherwise PVP.
		shop.SelectItem(defaultCoinPackAndroid);
		Yodo1SDKManager.EventWithJson("CLICK_COIN_JUMP", shop.IsOpen?"SHOP":"PVP");

		// Transitions only when the shop isn't already open.
		if(!shop.IsOpen)
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop", false);
	}

	private void OnTokenClicked(GUIButton button)
	{
		var shop = GUIScreen.Get<GUIScreen_HubShop>();

		shop.SelectItem(defaultTokenPackAndroid);
		Yodo1SDKManager.EventWithJson("CLICK_TOKEN_JUMP", shop.IsOpen?"SHOP":"PVP");

		if(!shop.IsOpen)
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop", false);
	}
	
	private void UpdateCoinCount()
	{
		// m_coinCount caches the shown value for OnUpdate's change check.
		m_coinCount = SaveGameManager.Coins + m_coinRainCurrentCount;
		coinCountLabel.text = m_coinCount.ToString("N0");
	}
	
	private void UpdateTokenCount()
	{
		m_tokenCount = SaveGameManager.Tokens + m_tokenRainCurrentCount;
		tokenCountLabel.text = m_tokenCount.ToString("N0");
	}
}
