using UnityEngine;
using System;
using System.Collections;
#if UNITY_IPHONE
using FabourYodoSDK;
#else
using Yodo1Tas;
#endif
using Soomla.Store;
public class GUIShopItemPedestal : MonoBehaviour
{
	private enum State
	{
		Closed,
		ReadyToLoadItem,
		LoadingItem,
		ShowingItem,
		ItemVisible,
		BuyingItem,
		HidingItem
	}

	[HeaderAttribute("Name")]
	public GUITransition nameTransition;
	public UILabel nameLabel;

	[HeaderAttribute("Model")]
	public Transform modelNode;
	public UIWidget modelEffectsWidget;
	public GameObject modelShowEffect;
	public Transform modelRotationNode;
	public GUIDragProxy modelDragProxy;
	public ModelMesh.ModelEvent shopEvent;
	public ModelMesh.ModelEvent lockedEvent;
	public ModelMesh.ModelEvent unlockedEvent;
	public GameObject lockedObject;
	public ParticleSystem lockedParticles;
	public Renderer iceCubeRenderer;
	public float modelScale = 1f;
	public float modelLoadTimeout = 0.5f;
	public float modelShowDuration = 0.5f;
	public float modelHideDuration = 0.5f;
	public Vector3 modelEnterPosition = new Vector3(0f, 2000f);
	public Vector3 modelExitPosition = new Vector3(0f, -2000f);
	public float modelRotationFilter = 30f;
	public float modelRotationSpeedFilter = 5f;
	public float modelRotationCumulativeDecay = 100f;
	public float modelRotationCumulativeDizzyhreshold = 360f;
	public float modelDragSensitivity = 360f;
	public Transform modelExtrasScaleNode;
	public Transform shadowScaleNode;
	public SpriteRenderer shadowSprite;
	public Color shadowShowColour = new Color(0f, 0f, 0f);
	public Color shadowHideColour = new Color(0f, 0f, 0f, 0f);
	public FXEmissionController modelUnlockedEffectsPrefab;
	public FXEmissionController modelSelectedEffectsPrefab;
	public GameObject buyEffect;

	[HeaderAttribute("Audio")]
	public AudioSourceSettings audioSourceSettings;
	public Sound coinRainLoop;
	public Sound coinRainCompleteSound;
	public Sound[] iceHitSounds;

	[HeaderAttribute("Description")]
	public GUITransition descriptionTransition;
	public UILabel descriptionLabel;
	public UIWidget descriptionBackground;
	public GameObject buyContainer;
	public UILabel costLabel;
	public GUIButton buyButton;
	public GUIButtonTheme buyButtonEnabledTheme;
	public GUIButtonTheme buyButtonDisabledTheme;
	public GameObject selectContainer;
	public GUIButton selectButton;
	public GameObject selectedContainer;
	public GameObject lockedContainer;
	public GUIButton lockedButton;
	public GameObject lockedDefaultContainer;
	public GameObject lockedRankContainer;
	public UILabel lockedRankLabel;
	public GameObject lockedItemContainer;
	public UISprite lockedItemSprite;

	[HeaderAttribute("Products")]
	public GameObject buyProductContainer;
	public GUIButton buyProductButton;
	public GameObject buyProductDefaultContainer;
	public GameObject buyProductCostContainer;
	public UILabel buyProductCostLabel;
	public UILabel buyProductCurrencyLabel;
	public GameObject productUnlockedContainer;

	[HeaderAttribute("Coins")]
	public GameObject tokenBuyContainer;
	public GUIButton tokenBuyButton;
	public UILabel tokenBuyCostLabel;

	[HeaderAttribute("Buy Animation")]
	public FloatRange buyCoinRainCountRange = new FloatRange(200f, 10000f);
	public FloatRange buyCoinRainDurationRange = new FloatRange(2f, 6f);
	public FloatRange buyModelScaleIncreaseRange = new FloatRange(1.1f, 1.2f);
	public Vector3Range buyModelShakeRange = new Vector3Range(-3f, -3f, -3f, 3f, 3f, 3f);
	public FloatRange buyIceCubeCutoffRange = new FloatRange(1f, 0.1f);
	public FloatRange iceHitSoundVolume = new FloatRange(0.6f, 1f);
	public FloatRange iceHitSoundInterval = new FloatRange(0.15f, 0.25f);

	[HeaderAttribute("Boosters")]
	public UIWidget boosterCountContainer;
	public GUIElementList boosterCountList;
	public UILabel boosterCountMaxLabel;
	public GameObject boosterFullContainer;
	public UILabel boosterCountLabel;
	public int descriptionBackgroundHeight = 454;
	public int boosterCountContainerHeight = 140;
	public int boosterCountPadding = 105;
	public Color boosterCountMaxActiveColour = new Color(0f, 1f, 0f);
	public Color boosterCountMaxInactiveColour = new Color(0.17f, 0.17f, 0.17f);

	[HeaderAttribute("More Info")]
	public GUIButton infoButton;
	public GUIButtonTheme infoButtonEnabledTheme;
	public GUIButtonTheme infoButtonDisabledTheme;
	public GUITransition infoTransition;
	public UIWidget infoWindow;
	public GameObject starCountContainer;
	public PrefabReference starRef;
	public GameObject lockedDetailsContainer;
	public UILabel lockedDetailsLabel;
	public GameObject statDetailsContainer;
	public GUIElementList statDetailsList;
	public GameObject flavourTextContainer;
	public UILabel flavourTextLabel;
	public int infoWindowMaxHeight = 900;
	public int infoWindowTopPadding = 20;
	public int infoWindowBottomPadding = 40;
	public int infoWindowElementPadding = 10;
	public int starCountHeight = 120;
	public int lockedDetailsHeight = 300;
	public int minFlavourTextHeight = 200;

	public Action<Item> ItemPurchased;
	public Action<Item, Item> ItemEquipped;
	public Action UserInteracted;
	private State m_state;
	private float m_stateStartTime;
	private Item m_currentItem;
	private Item m_queuedItem;
	private GUIModel m_currentItemModelInstance;
	private Bounds m_currentItemModelBounds;
	private FXEmissionController m_currentModelEffects;
	private bool m_isDraggingModel;
	private float m_modelRotation;
	private float m_modelRotationTarget;
	private float m_modelRotationSpeed;
	private float m_modelRotationCumulative;
    private AudioSource m_audio;

    public bool LockUserInput
    {
        get
        {
            return m_state == State.BuyingItem;
        }
    }

	public void OnShopOpened()
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseProductSucceeded;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnPurchaseProductFailed;
		SetState(State.ReadyToLoadItem);
		ProcessItemQueue();
	}

	public void OnShopClosing()
	{
		Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseProductSucceeded;
		Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurchaseProductFailed;
		if (m_currentModelEffects)
		{
			m_currentModelEffects.DisableEmissionAndDespawn();
			m_currentModelEffects = null;
		}
		SetState(State.Closed);
	}

	public void SelectItem(Item item)
	{
		if (item != m_currentItem || m_state == State.HidingItem)
		{
			m_queuedItem = item;
			ProcessItemQueue();
			if (UserInteracted != null)
			{
				UserInteracted();
			}
		}
	}

	private void ProcessItemQueue()
	{
		if (!m_queuedItem) return;
		if (m_currentItem == m_queuedItem && m_state != State.HidingItem)
		{
			m_queuedItem = null;
		}
		else if (m_state == State.ReadyToLoadItem)
		{
			LoadQueuedItem();
		}
		else if (m_state == State.ItemVisible)
		{
			HideCurrentItem();
		}
	}

	private void HideCurrentItem()
	{
		descriptionTransition.Hide();
		infoTransition.Hide();
		Go.killAllTweensWithTarget(modelNode);
		Go.killAllTweensWithTarget(shadowSprite);
		Go.to(modelNode, modelHideDuration,
			new GoTweenConfig()
			.scale(Vector3.zero, false)
			.localPosition(modelExitPosition, false)
			.setEaseType(GoEaseType.QuintOut));
		Go.to(shadowSprite, modelHideDuration,
			new GoTweenConfig()
			.colorProp("color", shadowHideColour, false)
			.setEaseType(GoEaseType.QuintOut));
		nameTransition.Hide();
		if (lockedObject.activeSelf)
		{
			lockedParticles.Clear(true);
			lockedParticles.Stop(true);
		}
		if (m_currentModelEffects)
		{
			m_currentModelEffects.DisableEmissionAndDespawn();
			m_currentModelEffects = null;
		}
		SetState(State.HidingItem);
	}

	private void UnloadCurrentItem()
	{
		if (m_currentItemModelInstance)
		{
			Destroy(m_currentItemModelInstance.gameObject);
			m_currentItemModelInstance = null;
		}
		if (m_currentItem)
		{
			BundleManager.Instance.RemoveReference(m_currentItem.previewBundles, this, true);
			m_currentItem = null;
		}
	}

	private void LoadQueuedItem()
	{
		m_currentItem = m_queuedItem;
		m_queuedItem = null;
		BundleManager.Instance.AddReference(m_currentItem.previewBundles, this, true);
		SetupItemModel();
		SetupItemDetails();
		modelNode.localPosition = modelEnterPosition;
		Go.killAllTweensWithTarget(modelNode);
		SetState(State.LoadingItem);
	}

	private void SetupItemModel()
	{
		if (m_currentItem.model)
		{
			m_currentItemModelInstance = TransformUtils.Instantiate(m_currentItem.model, modelNode, true, false);
			m_currentItemModelInstance.transform.localScale = Vector3.one * modelScale;
			if (m_currentItem.name.Equals("Item_Booster_PocketRocket", StringComparison.OrdinalIgnoreCase))
			{
				m_currentItemModelInstance.transform.localPosition = new Vector3(0f, 100f, 0f);
			}
			m_currentItemModelBounds = m_currentItemModelInstance.localBounds;
		}
	}

	private void SetupItemDetails()
	{
		Item item = m_currentItem;
		nameLabel.SetTerm(item.displayName);
		descriptionLabel.text = item.Description;
		bool displayLockContainer = false;
		bool itemEquipped = false;
		bool displaySelectContainer = false;
		bool displayCoinBuyContainer = false;
		bool displayProductBuyContainer = false;
		bool displayTokenBuyContainer = false;
		bool displayNonCoinProductContainer = false;
		bool displayBoosterCountContainer = false;
		bool displayBoosterContainerFull = false;
		int descriptionBackgroundHeight = this.descriptionBackgroundHeight;
		if (item is Item_Booster)
		{
			Item_Booster booster = item as Item_Booster;
			displayBoosterCountContainer = true;
			descriptionBackgroundHeight += boosterCountContainerHeight;
			int boosterMaxCount = booster.maxCount;
			int boosterCurrentCount = booster.CurrentCount;
			displayCoinBuyContainer = boosterCurrentCount < boosterMaxCount;
			boosterCountLabel.text = boosterCurrentCount.ToString();
			if (displayCoinBuyContainer)
			{
				boosterCountMaxLabel.text = boosterCurrentCount.ToString();
			}
			else
			{
				boosterCountMaxLabel.text = GUIUtils.GetTermTranslation("BOOSTER_COUNT_MAX");
            }
            displayBoosterContainerFull = boosterCurrentCount >= boosterMaxCount;
		}
		else if (item is Item_ConsumableProduct)
		{
			displayNonCoinProductContainer = true;
			displayProductBuyContainer = true;
			displayLockContainer = false;
		}
		else if (item is Item_NonConsumableProduct)
		{
			Item_NonConsumableProduct product = item as Item_NonConsumableProduct;
			displayNonCoinProductContainer = true;
			displayLockContainer = !product.Unlocked;
			displayProductBuyContainer = displayLockContainer && Singleton<StoreManager>.Instance.CanPurchaseProduct(product);
		}
		else
		{
			ItemSet itemSet = ItemManager.Instance.GetItemSet(item);
			itemEquipped = itemSet.EquippedItem == item;
			if (item.Unlocked)
			{
				displayCoinBuyContainer = false;
                displayTokenBuyContainer = false;
				displaySelectContainer = itemSet.canEquipItems;
			}
			else
			{
				displayCoinBuyContainer = item.CurrentCost > 0;
				displayTokenBuyContainer = item.tokenCost > 0;
				displayLockContainer = true;
			}
		}
		descriptionBackground.height = descriptionBackgroundHeight;
		boosterCountContainer.gameObject.SetActive(displayBoosterCountContainer);
		boosterFullContainer.SetActive(displayBoosterContainerFull);
		lockedContainer.SetActive(displayLockContainer && !displayCoinBuyContainer && !displayNonCoinProductContainer && !displayTokenBuyContainer);
        if (lockedContainer.activeSelf)
		{
			//需要解锁的物品
			bool unlockReqMetRank = Singleton<RankManager>.Instance.CurrentRank >= item.requirements.rank;
			bool unlockReqMetItem = !item.requirements.item || item.requirements.item.Unlocked;
			lockedDefaultContainer.SetActive(unlockReqMetRank && unlockReqMetItem);
			lockedRankContainer.SetActive(!unlockReqMetRank);
			lockedItemContainer.SetActive(unlockReqMetRank && !unlockReqMetItem);
			if (item.requirements.rank > 0)
			{
				lockedRankLabel.text = item.requirements.rank.ToString();
			}
			if (item.requirements.item)
			{
				lockedItemSprite.spriteName = item.requirements.item.iconName;
			}
		}
		lockedObject.SetActive(displayLockContainer);
		if (displayLockContainer)
		{
			lockedParticles.Play(true);
		}
		modelExtrasScaleNode.localScale = m_currentItemModelBounds.extents;
		shadowScaleNode.localScale = m_currentItemModelBounds.extents;
		m_currentItemModelInstance.SetEffectsEnabled(!displayLockContainer);
		m_currentItemModelInstance.SetLookAtEnabled(!displayLockContainer);
		m_currentItemModelInstance.SetInteger("idle", (displayLockContainer ? 0 : 1));
		if (displayLockContainer)
        {
            m_currentItemModelInstance.SendEvents(lockedEvent);
		}
		else
		{
			m_currentItemModelInstance.SendEvents(unlockedEvent);
        }

        selectedContainer.SetActive(itemEquipped);
		selectContainer.SetActive(!itemEquipped && displaySelectContainer);
		buyContainer.SetActive(displayCoinBuyContainer);
		if (displayCoinBuyContainer)
		{
			costLabel.text = item.CurrentCost.ToString("N0");
		}
		buyProductContainer.SetActive(displayNonCoinProductContainer && displayProductBuyContainer);
		productUnlockedContainer.SetActive(displayNonCoinProductContainer && !displayProductBuyContainer);

		tokenBuyContainer.SetActive(displayTokenBuyContainer);
		if (displayTokenBuyContainer)
		{
			tokenBuyCostLabel.text = item.tokenCost.ToString("N0");
        }
        //iap productid cost currency
        if (buyProductContainer.activeSelf)
		{
			Item_Product product = item as Item_Product;
			string cost = string.Empty;
			string currency = string.Empty;
			if (Singleton<StoreManager>.Instance.GetProductFormattedCost(product, ref cost, ref currency))
			{
				buyProductDefaultContainer.SetActive(false);
				buyProductCostContainer.SetActive(true);
				buyProductCostLabel.text = cost;
				buyProductCurrencyLabel.text = currency;
			}
			else
			{
				buyProductDefaultContainer.SetActive(true);
				buyProductCostContainer.SetActive(false);
			}
		}

		if (m_currentModelEffects)
		{
			m_currentModelEffects.DisableEmissionAndDespawn();
			m_currentModelEffects = null;
		}
		if (itemEquipped)
		{
			m_currentModelEffects = TransformUtils.Instantiate(modelSelectedEffectsPrefab, modelEffectsWidget.transform, true, true);
			m_currentModelEffects.transform.localScale = Vector3.one;
		}
		else if (!displayLockContainer)
		{
			m_currentModelEffects = TransformUtils.Instantiate(modelUnlockedEffectsPrefab, modelEffectsWidget.transform, true, true);
			m_currentModelEffects.transform.localScale = Vector3.one;
		}
		else
		{
			m_currentModelEffects = null;
		}
		SetupItemInfo();
	}

	private void SetupItemInfo()
	{
		Item item = m_currentItem;
		int buttonCount = 0;
		float starsHeight = 0f;
		float lockedDetailsHeight = 0f;
		float flavourTextHeight = 0f;
		float detailsHeight = 0f;

		if (item.challenges.Count > 0)
		{
			int currentStars = item.CurrentStars;
			int maxStars = item.MaxStars;
			starCountContainer.SetActive(true);
			starRef.GetInstance<GUIElement_CommonStar>().Setup(currentStars, maxStars);
			starsHeight = starCountHeight;
			buttonCount++;
		}
		else
		{
			starCountContainer.SetActive(false);
		}

        lockedDetailsContainer.SetActive(false);
		if (!string.IsNullOrEmpty(item.flavourText))
		{
			flavourTextContainer.SetActive(true);
            flavourTextLabel.text = string.Empty;
			flavourTextLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
			flavourTextLabel.SetTerm(item.flavourText);
			flavourTextHeight = flavourTextLabel.printedSize.y + infoWindowElementPadding;
			buttonCount++;
		}
		else
		{
			flavourTextContainer.SetActive(false);
		}
		if (item.statLines.Length > 0)
		{
			statDetailsContainer.SetActive(true);
			statDetailsList.ClearElements();
			foreach (string statLine in item.statLines)
			{
				GUIElement_ShopItemStat statElement = statDetailsList.AddElement<GUIElement_ShopItemStat>();
				statElement.descriptionLabel.SetTerm(statLine);
				statElement.iconSprite.spriteName = statElement.positiveIconSpriteName;
				statElement.descriptionLabel.ApplyTheme(statElement.positiveLabelTheme);
			}
			string[] negativeStatLines = item.negativeStatLines;
			foreach (string negativeStatLine in negativeStatLines)
			{
				GUIElement_ShopItemStat negativeStatElement = statDetailsList.AddElement<GUIElement_ShopItemStat>();
				negativeStatElement.descriptionLabel.SetTerm(negativeStatLine);
				negativeStatElement.iconSprite.spriteName = negativeStatElement.negativeIconSpriteName;
				negativeStatElement.descriptionLabel.ApplyTheme(negativeStatElement.negativeLabelTheme);
			}
			statDetailsList.UpdateElementPositions();
			detailsHeight = statDetailsContainer.transform.CalculateHeight() + infoWindowElementPadding;
			buttonCount++;
		}
		else
		{
			statDetailsContainer.SetActive(false);
		}

		if (buttonCount > 0)
		{
			float infoWindowHeight = (float)infoWindowBottomPadding + starsHeight + lockedDetailsHeight + flavourTextHeight + detailsHeight + (float)infoWindowTopPadding;
			if (infoWindowHeight > (float)infoWindowMaxHeight)
			{
				if (flavourTextHeight > 0f)
				{
					flavourTextHeight -= infoWindowHeight - (float)infoWindowMaxHeight;
					int flavourTextPadding = infoWindowElementPadding - (int)flavourTextLabel.transform.localPosition.y;
					if (flavourTextHeight > (float)(flavourTextPadding + minFlavourTextHeight))
					{
						flavourTextLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
						flavourTextLabel.height = (int)flavourTextHeight - flavourTextPadding;
					}
					else
					{
						flavourTextHeight = 0f;
						flavourTextContainer.SetActive(false);
					}
				}
				infoWindowHeight = infoWindowMaxHeight;
			}
			infoWindow.height = (int)infoWindowHeight;
			Vector3 localPosition = new Vector3((float)(-infoWindow.width) * 0.5f, infoWindowHeight - (float)infoWindowTopPadding);
			if (starsHeight > 0f)
			{
				starCountContainer.transform.localPosition = localPosition;
				localPosition.y -= starsHeight;
			}
			if (lockedDetailsHeight > 0f)
			{
				lockedDetailsContainer.transform.localPosition = localPosition;
				localPosition.y -= lockedDetailsHeight;
			}
			if (flavourTextHeight > 0f)
			{
				flavourTextContainer.transform.localPosition = localPosition;
				localPosition.y -= flavourTextHeight;
			}
			if (detailsHeight > 0f)
			{
				statDetailsContainer.transform.localPosition = localPosition;
				localPosition.y -= detailsHeight;
			}
			infoButton.Theme = infoButtonEnabledTheme;
			infoButton.toggleMode = GUIButton.ToggleMode.Toggle;
		}
		else
		{
			infoButton.Theme = infoButtonDisabledTheme;
			infoButton.toggleMode = GUIButton.ToggleMode.None;
		}
		infoButton.IsSelected = false;
	}

	private void UpdateState()
	{
		float stateElapsedTime = Time.realtimeSinceStartup - m_stateStartTime;
		switch (m_state)
		{
		case State.Closed:
			break;

		case State.LoadingItem:
			if (stateElapsedTime > modelLoadTimeout || (stateElapsedTime > 0.25f && BundleManager.Instance.IsLoaded(m_currentItem.previewBundles)))
			{
				descriptionTransition.Show();
				Go.killAllTweensWithTarget(modelNode);
				Go.killAllTweensWithTarget(shadowSprite);
				Go.to(modelNode, modelShowDuration,
					new GoTweenConfig()
					.scale(Vector3.one, false)
					.localPosition(Vector3.zero, false)
					.setEaseType(GoEaseType.QuintOut));
				Go.to(shadowSprite, modelHideDuration,
					new GoTweenConfig()
					.colorProp("color", shadowShowColour, false)
					.setEaseType(GoEaseType.QuintOut));
				GUIUtils.Instantiate(modelShowEffect, modelEffectsWidget, true, true);
				nameTransition.Show();
				m_modelRotationTarget = 0f;
				SetState(State.ShowingItem);
			}
			break;

		case State.ShowingItem:
			if (stateElapsedTime >= modelShowDuration)
			{
				SetState(State.ItemVisible);
				ProcessItemQueue();
			}
			break;

		case State.ItemVisible:
			if (!lockedObject.activeSelf)
			{
				if (m_modelRotationCumulative > modelRotationCumulativeDizzyhreshold)
				{
					m_currentItemModelInstance.SetInteger("idle", 4);
				}
				else
				{
					m_currentItemModelInstance.SetInteger("idle", UnityEngine.Random.Range(1, 4));
				}
			}
			break;

		case State.HidingItem:
			if (stateElapsedTime >= modelHideDuration)
			{
				modelNode.localScale = Vector3.zero;
				UnloadCurrentItem();
				SetState(State.ReadyToLoadItem);
				ProcessItemQueue();
			}
			break;
		}
	}

	private void UpdateModelRotation()
	{
		if (!m_isDraggingModel)
		{
			m_modelRotationSpeed = Mathf.Lerp(m_modelRotationSpeed, 0f, modelRotationSpeedFilter * Time.deltaTime);
			m_modelRotationTarget += m_modelRotationSpeed * Time.deltaTime;
		}
		m_modelRotationCumulative += Mathf.Abs(m_modelRotationSpeed) * Time.deltaTime;
		m_modelRotationCumulative = Mathf.Max(0f, m_modelRotationCumulative - modelRotationCumulativeDecay * Time.deltaTime);
		m_modelRotation = Mathf.LerpAngle(m_modelRotation, m_modelRotationTarget, modelRotationFilter * Time.deltaTime);
		modelRotationNode.localRotation = Quaternion.AngleAxis(m_modelRotation, Vector3.up);
	}

	private void OnInfoButtonClicked(GUIButton button)
	{
		if (m_state == State.ItemVisible)
		{
			infoTransition.SetVisible(button.IsSelected);
			if (UserInteracted != null)
			{
				UserInteracted();
			}
		}
		else
		{
			button.IsSelected = false;
		}
	}

	private void OnBuyClick(GUIButton button)
	{
		if (m_state != State.ItemVisible)
		{
			return;
		}
        if (SaveGameManager.Coins < m_currentItem.CurrentCost)
		{
			Item_CoinPack coinPack = ItemManager.Instance.FindProduct("product_coin_1") as Item_CoinPack;
			if (m_currentItem.CurrentCost + SaveGameManager.Coins <= coinPack.coinCount)
			{
				Singleton<StoreManager>.Instance.PurchaseProduct(coinPack, true, "COIN_NOT_ENOUGH");
			}
			else
			{
				Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_coin_2"), true, "COIN_NOT_ENOUGH");
			}
			return;
		}
		Item item = m_currentItem;
		SaveGameManager.BuyItem(item.CurrentCost, item.name, 1);
		SaveGameManager.Save();
		Yodo1SDKManager.EventWithJson("COST_COIN_ITEM",item.name);
		if (item is Item_Booster)
		{
			AnalyticsManager.SendEvent("buy_booster", "item", item.name);
			SetupItemDetails();
			if (ItemPurchased != null)
			{
				ItemPurchased(item);
			}
			if (UserInteracted != null)
			{
				UserInteracted();
			}
		}
		else
		{
			AnalyticsManager.SendEvent("buy_item", "item", item.name);
			StartCoroutine(AnimateBuyItem(item));
		}
	}

	private void GoToCoinsItem()
	{
		GUIScreen_HubShop.GoToItem("Item_Product_CoinPack2");
	}

	private void CancelCoinsItem()
	{
		GUIPiece.Get<GUIPiece_HubCoinCount>().ShowOutOfCoins();
	}

	private void GoToTokenItem()
	{
		GUIScreen_HubShop.GoToItem("Item_Product_TokenPack1");
	}

	private void CancelTokenItem()
	{
		GUIPiece.Get<GUIPiece_HubCoinCount>().ShowOutOfTokens();
	}

	private IEnumerator AnimateBuyItem(Item item)
	{
		SetState(State.BuyingItem);

		// Start sounds
		SoundManager.Instance.StopMusic();
		m_audio.Stop();
		m_audio.clip = coinRainLoop.clip;
		m_audio.volume = 1;
		m_audio.Play();

        bool useTokens = item.tokenCost > 0;
		float coinCountRatio = buyCoinRainCountRange.GetNormalisedValue(useTokens ? item.tokenCost : item.CurrentCost);
		float coinRainDuration = buyCoinRainDurationRange.GetValue(coinCountRatio);
		GUIPiece_HubCoinCount countPiece = GUIPiece.Get<GUIPiece_HubCoinCount>();
		if (useTokens)
		{
			countPiece.RainTokens(item.tokenCost, coinRainDuration);
		}
		else
		{
			countPiece.RainCoins(item.CurrentCost, coinRainDuration);
		}

		yield return new WaitForSeconds(countPiece.coinRainTravelTime);

		// Icecube: start model-shake crack effect on the loaded icecube rendered on the model
		iceCubeRenderer.material.SetFloat("_OverlayAlpha", 1f);

		// Icecube: prepare model-shake parameters
		float minScale = 1f;
		float maxScale = buyModelScaleIncreaseRange.GetValue(coinCountRatio);
		float shakeTimer = 0;

		// Ice Cube hit sound timer
		float iceHitSoundTimer = 0;

		while(shakeTimer < coinRainDuration)
		{
			float ratio = shakeTimer / coinRainDuration;

			// Icecube: Update model shake
			modelNode.localEulerAngles = buyModelShakeRange.GetRandomValue();
			modelNode.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, ratio);

			// Icecube: update alpha cut-off
			iceCubeRenderer.material.SetFloat("_OverlayCutoff", buyIceCubeCutoffRange.GetValue(ratio));

            //sound
            if (iceHitSoundTimer <= 0f)
            {
                m_audio.PlayOneShot(iceHitSounds[UnityEngine.Random.Range(0, iceHitSounds.Length)].clip, iceHitSoundVolume.GetRandomValue());
                iceHitSoundTimer += iceHitSoundInterval.GetRandomValue();
            }

			yield return null;
			shakeTimer += Time.unscaledDeltaTime;
			iceHitSoundTimer -= Time.unscaledDeltaTime;
		}

		// Icecube: reset model scale
		modelNode.localEulerAngles = Vector3.zero;
		modelNode.localScale = Vector3.one;
		iceCubeRenderer.material.SetFloat("_OverlayAlpha", 0f);

		// The stroke of a magic wand
		GUIUtils.Instantiate(buyEffect, modelEffectsWidget, true, true);
		m_audio.Stop();
		m_audio.PlayOneShot(coinRainCompleteSound.clip,1);

		ItemSet itemSet = ItemManager.Instance.GetItemSet(item);
		Item lastEquippedItem = itemSet.EquippedItem;
		itemSet = ItemManager.Instance.GetItemSet(item);
		if (itemSet.canEquipItems)
		{
			ItemManager.Instance.EquipItem(item, true);
		}
		SetupItemDetails();
		if (ItemPurchased != null)
		{
			ItemPurchased(item);
		}
		if (itemSet.canEquipItems && ItemEquipped != null)
		{
			ItemEquipped(item, lastEquippedItem);
		}
		if (UserInteracted != null)
		{
			UserInteracted();
		}
        foreach (ItemSet m_itemSet in ItemManager.Instance.itemSets)
        {
            if (m_itemSet.canEquipItems)
            {
                foreach (Item m_item in m_itemSet.items)
                {
                    if (m_item.requirements.item == item && m_item.Unlocked)
                    {
                        Item lastItem = ItemManager.Instance.GetItemSet(m_item).EquippedItem;
                        ItemManager.Instance.EquipItem(m_item, equipSets: false);
                        if (ItemEquipped != null)
                        {
                            ItemEquipped(m_item, lastItem);
                        }
                    }
                }
            }
        }
		SoundManager.Instance.PlayMusic(GUIScreen.Get<GUIScreen_HubShop>().music);
		SetState(State.ItemVisible);
	}

	private void BuyTokenPackFromLack()
	{
	}

	private void OnTokenBuyClick(GUIButton button)
	{
		if (m_state == State.ItemVisible)
		{
			if (SaveGameManager.Tokens < m_currentItem.tokenCost)
			{
				Item_TokenPack tokenPack = ItemManager.Instance.FindProduct("product_token_1") as Item_TokenPack;
				if (SaveGameManager.Tokens + m_currentItem.tokenCost <= tokenPack.tokenCount)
				{
					Singleton<StoreManager>.Instance.PurchaseProduct(tokenPack, true, "COIN2_NOT_ENOUGH");
				}
				else
				{
					Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_token_2"), true, "COIN2_NOT_ENOUGH");
				}
                return;
			}
			Yodo1SDKManager.EventWithJson("COST_TOKEN_ITEM", m_currentItem.name);
			if (m_currentItem is Item_CoinPack)
			{
				Item_Product item_Product = m_currentItem as Item_Product;
				if (item_Product != null)
				{
					SetState(State.BuyingItem);
					SaveGameManager.RemoveTokens(m_currentItem.tokenCost);
					string productId = item_Product.productId;
					BuyCoins(productId);
				}
			}
			else
			{
				Item item = m_currentItem;
				SaveGameManager.BuyTokenItem(item.tokenCost, item.name, 1);
				SaveGameManager.Save();
				if (item is Item_Booster)
				{
					AnalyticsManager.SendEvent("buy_booster", "item", item.name);
					SetupItemDetails();
					if (ItemPurchased != null)
					{
						ItemPurchased(item);
					}
					if (UserInteracted != null)
					{
						UserInteracted();
					}
				}
				else
				{
					AnalyticsManager.SendEvent("buy_item", "item", item.name);
					StartCoroutine(AnimateBuyItem(item));
				}
			}
		}
	}

	private void OnBuyProductClick(GUIButton button)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GameTools.PopWindows("TITLE_CANNOT_BUY", "DES_CANNOT_BUY");
		}
		else if (m_state == State.ItemVisible)
		{
			Item_Product item_Product = m_currentItem as Item_Product;
			if (item_Product != null)
			{
                GUIPiece.Get<GUIPiece_Yodo1Loading>().Show();
				SetState(State.BuyingItem);
				Singleton<StoreManager>.Instance.PurchaseProduct(item_Product, false, string.Empty);
			}
		}
	}

	private void BuyCoins(string productId)
	{
		Item_Product item_Product = ItemManager.Instance.FindProduct(productId);
		if (item_Product != null)
		{
			item_Product.OnPurchase();
			if (item_Product is Item_CoinPack)
			{
				GUIPiece.Get<GUIPiece_HubCoinCount>().ShowCoinIncrease();
			}
			SetupItemDetails();
			if (ItemPurchased != null)
			{
				ItemPurchased(item_Product);
			}
			SetState(State.ItemVisible);
			ProcessItemQueue();
		}
	}

    private void OnPurchaseProductSucceeded(string productId)
    {
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        Item_Product item_Product = ItemManager.Instance.FindProduct(productId);
        if (item_Product != null)
        {
            if (item_Product is Item_CoinPack)
            {
                GUIPiece.Get<GUIPiece_HubCoinCount>().ShowCoinIncrease();
            }
            if (item_Product is Item_TokenPack)
            {
                GUIPiece.Get<GUIPiece_HubCoinCount>().ShowTokenIncrease();
            }
            SetupItemDetails();
            if (ItemPurchased != null)
            {
                ItemPurchased(item_Product);
            }
            SetState(State.ItemVisible);
            ProcessItemQueue();
        }
    }

    private void OnPurchaseProductFailed(string reason)
    {
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        SetState(State.ItemVisible);
        ProcessItemQueue();
    }

	private void OnSelectClick(GUIButton button)
	{
		Item selectSource = ItemManager.Instance.GetItemSet(m_currentItem).EquippedItem;
		ItemManager.Instance.EquipItem(m_currentItem, false);
		Sound selectSound = null;
		ModelRenderer[] modelRenderers = m_currentItemModelInstance.ModelRenderers;
		foreach (ModelRenderer modelRenderer in modelRenderers)
		{
			if (modelRenderer.Mesh && modelRenderer.Mesh.VO)
			{
				VOSource.VOEventData voEventData = modelRenderer.Mesh.VO.voEvents.GetVOEventData(VOEvent.Select);
				if (voEventData != null && voEventData.sounds.Length > 0)
				{
					selectSound = voEventData.sounds[UnityEngine.Random.Range(0, voEventData.sounds.Length)];
					break;
				}
			}
		}
		if (selectSound)
		{
			SoundManager.Instance.PlaySound(selectSound, SoundGroup.UI, 1f);
		}

        if (m_currentModelEffects)
        {
            m_currentModelEffects.DisableEmissionAndDespawn();
            m_currentModelEffects = null;
        }
        SetupItemDetails();
		if (ItemEquipped != null)
		{
			ItemEquipped(m_currentItem, selectSource);
		}
		if (UserInteracted != null)
		{
			UserInteracted();
		}
	}

    bool SetPlayerAvatar(string strName)
	{
		Item itemForName = null;
		ItemSet set = ItemManager.Instance.GetItemSet("avatar","IOS");
		foreach (Item item in set.items)
		{
			if (item.name == strName)
			{
				itemForName = item;
				return true;
			}
		}
		if (!itemForName)
		{
			String[] strArray = strName.Split(new Char[] { '_' });
			String strTry = strArray[0] + "_Avatar";
			for (Int32 i = 2; i < strArray.Length; ++i)
				strTry += '_' + strArray[i];

			if( strTry != strName && SetPlayerAvatar(strTry) )
				OnlineManager.Instance.PlayerAvatar = strTry;
			else
			{
				itemForName = set.items[set.defaultIndex];
				OnlineManager.Instance.PlayerAvatar = itemForName.name;
			}
		}
		return false;
	}

	private void OnLockedClicked(GUIButton button)
	{
		if (lockedRankContainer.activeSelf)
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubProfile>(), "profile");
		}
		else if (lockedItemContainer.activeSelf)
		{
			if (m_currentItem.requirements.item is Mission)
			{
				GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubMainMissions>(), "map");
			}
			else
			{
				GUIScreen.Get<GUIScreen_HubShop>().SelectItem(m_currentItem.requirements.item);
			}
		}
	}

	private void OnModelDragged(Vector2 delta)
	{
		float ratioX = delta.x / (float)Screen.width;
		float change = (0f - ratioX) * modelDragSensitivity;
		m_modelRotationTarget += change;
		if (Time.deltaTime > float.Epsilon)
		{
			m_modelRotationSpeed = change / Time.deltaTime;
		}
		else
		{
			m_modelRotationSpeed = 0f;
		}
	}

	private void OnModelPressed(bool pressed)
	{
		m_isDraggingModel = pressed;
	}

	private void SetState(State state)
	{
		m_state = state;
		m_stateStartTime = Time.realtimeSinceStartup;
	}

	private void Awake()
	{
		infoButton.Clicked += OnInfoButtonClicked;
		buyButton.Clicked += OnBuyClick;
		tokenBuyButton.Clicked += OnTokenBuyClick;
		buyProductButton.Clicked += OnBuyProductClick;
		selectButton.Clicked += OnSelectClick;
		lockedButton.Clicked += OnLockedClicked;
		modelDragProxy.Dragged += OnModelDragged;
		modelDragProxy.Pressed += OnModelPressed;
		m_audio = audioSourceSettings.CreateSource(base.gameObject);
	}

	private void OnEnable()
	{
		modelNode.localScale = Vector3.zero;
		modelNode.localPosition = modelEnterPosition;
		shadowSprite.color = shadowHideColour;
		m_modelRotationTarget = 0f;
		m_modelRotation = 0f;
		m_isDraggingModel = false;
		boosterCountContainer.gameObject.SetActive(false);
		starCountContainer.SetActive(false);
	}

	private void OnDisable()
	{
		UnloadCurrentItem();
		m_state = State.Closed;
		m_currentItem = null;
		m_queuedItem = null;
		m_audio.Stop();
	}

	private void Update()
	{
		UpdateState();
		UpdateModelRotation();
	}
}
