/*
 * Drives the 3D hub interior. LateUpdate shows it while a GUIWorldHubAnchor exists and the main
 * camera is drawing, and hides it otherwise. OnShow subscribes to the hub screen's Opening event,
 * news loads and save sync, starts the shop-item carousel coroutine and refreshes the GUI. Each
 * frame OnUpdate moves the root to the anchor, fades the labels and sets the map texture. OnHide
 * undoes those subscriptions and stops the carousel. UpdateGUI refreshes the photo thumbnails,
 * profile image, rank and coins, and asks for news and events to load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIWorldHub : Singleton<GUIWorldHub>
{
	/// <summary>
	/// ScreenshotId records which screenshot's thumbnail is loaded into the material. A value of 0
	/// means the slot shows its default texture.
	/// </summary>
	[System.Serializable]
	public class PhotoThumbnail
	{
		public Material material;

		public int ScreenshotId { get; set; }
	}
	
	[Header("Interior")]
	public Transform	root;
	public Vector3		rootPositonOffset;
	public Animation	interiorAnimation;
	
	[Header("Labels")]
	public UIPanel		labelPanel;
	public float		labelFadeInDuration = 0.5f;
	public float		labelFadeOutDelay = 1.0f;
	public float		labelFadeOutDuration = 0.5f;
	
	[Header("World Map")]
	public TextureResourceLoader mapTextureLoader;
	
	[Header("Profile")]
	public UILabel				rankLabel;
	public TextureResourceLoader profileTextureLoader;
	
	[Header("Arcade")]
	public TextureResourceLoader arcadeTextureLoader;
	
	
	[Header("Shop")]
	public float		shopItemBoosterChance = 0.2f;
	public float		shopItemCycleDuration = 3.0f;
	public UIPanel		shopItemContainer;
	public float		shopItemTransitionOffset = 150.0f;
	public float		shopItemTransitionDuration = 0.4f;
	public GoEaseType	shopItemTransitionEaseInType = GoEaseType.BackOut;
	public GoEaseType	shopItemTransitionEaseOutType = GoEaseType.BackIn;
	public UISprite		shopItemSprite;
	public UITexture	shopItemTexture;
	public TextureResourceLoader		shopItemTextureLoader;
	public GUITransition				shopItemNewTransition;
	public UILabel						coinCountLabel;
	
	
	[Header("Photos")]
	public PhotoThumbnail[] photos;
	
	[Header("News")]
	public UILabel			newsCountLabel;
	
	[Header("Title")]
	public Transform			titleTransform;
	public float				titleHideDuration = 0.5f;
	public GoEaseType			titleHideEaseType = GoEaseType.BackOut;
	/// <summary>
	/// Starts as true, so the first HideTitleModel call tweens the scale down to 0.
	/// </summary>
	private bool				m_titleShowing = true;
	
	private Vector3				m_shopItemInitialPos;
	private Texture[]			m_initialPhotoTextures;
	private bool				m_isShowing;
	private bool				m_shouldKeepLabelsVisible;
	private float				m_labelFadeTimer;

	#region 多平台主页

	public GameObject normalModel;//正常的主页外景
	public GameObject oppoModel;//oppo主页外景

	#endregion

	/// <summary>
	/// m_shouldKeepLabelsVisible is cleared at the end of every UpdateLabels call, so callers must
	/// call this each frame to keep the labels up.
	/// </summary>
	public void KeepLabelsVisible()
	{
		m_shouldKeepLabelsVisible = true;
	}

	/// <summary>
	/// Does nothing if the title is already showing. With snap, the running tween is killed and the
	/// scale is set to 1 at once.
	/// </summary>
	public void ShowTitleModel(bool snap = false)
	{
		if (!m_titleShowing)
		{
			m_titleShowing = true;
			Go.killAllTweensWithTarget(titleTransform);
			if (snap)
			{
				titleTransform.localScale = Vector3.one;
			}
			else
			{
				Go.to(titleTransform, titleHideDuration, new GoTweenConfig().scale(1.0f).setEaseType(titleHideEaseType));
			}
		}
	}

	public void HideTitleModel()
	{
		if (m_titleShowing)
		{
			m_titleShowing = false;
			Go.to(titleTransform, titleHideDuration, new GoTweenConfig().scale(0.0f).setEaseType(titleHideEaseType));
		}
	}

	public void UpdateGUI()
	{
		UpdatePhotos();
		UpdateNews();
		UpdateProfileImage();
		rankLabel.text = Singleton<RankManager>.Instance.CurrentRank.ToString();
		coinCountLabel.text = SaveGameManager.Coins.ToString("N0");
		// The news count label is handled separately by the NewsItemsLoaded callback.
		OnlineManager.Instance.LoadNews();  
		Singleton<MissionManager>.Instance.LoadEvents();
	}

	private void UpdatePhotos()
	{
		List<ScreenshotManager.Screenshot> screenshots = Singleton<ScreenshotManager>.Instance.Screenshots;

		// Slots are filled newest first by walking the list from its end. For example, ids [4, 7,
		// 9] across four slots give 9, 7, 4 and then 0 for the empty slot.
		int screenshotIndex = screenshots.Count - 1;
		for (int i = 0; i < photos.Length; ++i)
		{
			PhotoThumbnail photo = photos[i];

			// Get screenshot id for slot
			int screenshotId = 0;
			if (screenshotIndex >= 0)
			{
				screenshotId = screenshots[screenshotIndex--].screenshotId;
			}

			// Thumbnail needs to change
			if (screenshotId != photo.ScreenshotId)
			{
				// If already loaded, unload it
				if (photo.ScreenshotId != 0)
				{
					Singleton<ScreenshotManager>.Instance.UnloadThumbnailImage(photo.material, photo.ScreenshotId);
				}

				// If valid screenshot, load the thumbnail
				if (screenshotId != 0)
				{
					Singleton<ScreenshotManager>.Instance.LoadThumbnailImage(photo.material, screenshotId);
				}
				// Else, use a default texture
				else
				{
					photo.material.mainTexture = m_initialPhotoTextures[i];
				}

				// Finally, set new id
				photo.ScreenshotId = screenshotId;
			}
		}
	}

	private void UpdateNews()
	{
		// This method always hides the news count label.
		newsCountLabel.gameObject.SetActive(false);
	}

	private void UpdateMapImage()
	{
		// Without a mission, the map texture keeps its last name.
		if (!Mission.Instance)
		{
			return;
		}

		mapTextureLoader.TextureName = Mission.Instance.imageName;
	}

	private void UpdateProfileImage()
	{
		ItemSet costumeItemSet = ItemManager.Instance.GetItemSet("costume", "IOS");
		Item_Costume costume = costumeItemSet.EquippedItem as Item_Costume;
		// Returns early when the equipped item is not an Item_Costume, because the as cast then
		// yields null.
		if (!costume)
		{
			return;
		}

		profileTextureLoader.TextureName = costume.imageName;
	}

	private void AddItemSetItems(string itemSetName, bool lockedOnly, ref List<Item> items)
	{
		ItemSet itemSet = ItemManager.Instance.GetItemSet(itemSetName, "IOS");

		foreach (Item item in itemSet.items)
		{
			// With lockedOnly set, unlocked items are skipped. Items are appended, so several sets
			// can be pooled into one list.
			if (lockedOnly && item.Unlocked)
			{
				continue;
			}

			items.Add(item);
		}
	}

	private Item GetRandomItem(Item currentItem, bool lockedOnly)
	{
		List<Item> items = new List<Item>();

		AddItemSetItems("costume", lockedOnly, ref items);
		AddItemSetItems("equipment", lockedOnly, ref items);
		AddItemSetItems("vehicle", lockedOnly, ref items);

		// Removing the current item keeps two consecutive picks from being the same. Null is
		// returned when the pool is empty.
		items.Remove(currentItem);

		if (items.Count > 0)
		{
			return items[UnityEngine.Random.Range(0, items.Count)];
		}

		return null;
	}

	private Item GetRandomBooster(Item currentItem)
	{
		List<Item> items = new List<Item>();

		AddItemSetItems("booster", false, ref items);

		items.Remove(currentItem);

		if (items.Count > 0)
		{
			return items[UnityEngine.Random.Range(0, items.Count)];
		}

		return null;
	}

	/// <summary>
	/// Runs an endless loop that cycles the shop item. OnShow starts it by name and OnHide stops it
	/// by name, so both calls must use the same string.
	/// </summary>
	private IEnumerator AnimateShopItem()
	{
		shopItemSprite.enabled = false;
		shopItemTexture.enabled = false;
		shopItemNewTransition.SnapHide();

		Item item = null;
		Item nextItem = null;

		while(true)
		{
			// With shopItemBoosterChance at 0.2, about one cycle in five tries a booster first.
			// The other cycles try only locked items.
			if (UnityEngine.Random.value <= shopItemBoosterChance)
			{
				// Try to get a random booster
				nextItem = GetRandomBooster(item);
			}
			else
			{
				// Get a random LOCKED item
				nextItem = GetRandomItem(item, true);
			}

			// If nothing was found, just get any item
			if (nextItem == null)
			{
				nextItem = GetRandomItem(item, false);
			}

			// If not found, or is the same as the old item, skip.
			if (!nextItem || nextItem == item)
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}

			// Tween old item out
			if (item)
			{
				shopItemNewTransition.Hide(); // Must start before the sprite changes
				Go.to(shopItemContainer, shopItemTransitionDuration, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(shopItemTransitionEaseOutType));
				// The old item fades out while it slides left by the offset. The coroutine waits
				// for the slide to finish before swapping the visuals.
				GoTween hideTween = Go.to(shopItemContainer.transform, shopItemTransitionDuration, new GoTweenConfig().localPosition(m_shopItemInitialPos + new Vector3(-shopItemTransitionOffset, 0.0f)).setEaseType(shopItemTransitionEaseOutType));

				// Wait for hide to finish
				yield return StartCoroutine(hideTween.waitForCompletion());

				shopItemSprite.enabled = false;
				shopItemTexture.enabled = false;
			}
			
			// Set new item
			item = nextItem;
			shopItemTextureLoader.TextureName = item.iconName;
			// The texture is used if the loader already has it loaded. Otherwise a sprite with the
			// same icon name is shown.
			if (shopItemTextureLoader.IsLoaded)
			{
				shopItemTexture.enabled = true;
			}
			else
			{
				shopItemSprite.spriteName = item.iconName;
				shopItemSprite.enabled = true;
			}

			// Tween new item in
			Go.killAllTweensWithTarget(shopItemContainer.transform);
			Go.killAllTweensWithTarget(shopItemContainer);
			shopItemContainer.alpha = 0.0f;
			// The new item enters from the right and slides to its initial position. Together with
			// the exit to the left, this moves the carousel from right to left.
			shopItemContainer.transform.localPosition = m_shopItemInitialPos + new Vector3(shopItemTransitionOffset, 0.0f);
			Go.to(shopItemContainer, shopItemTransitionDuration, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(shopItemTransitionEaseInType));
			GoTween showTween = Go.to(shopItemContainer.transform, shopItemTransitionDuration, new GoTweenConfig().localPosition(m_shopItemInitialPos).setEaseType(shopItemTransitionEaseInType));

			// Wait for show to finish
			yield return StartCoroutine(showTween.waitForCompletion());

			// Show new item badge
			if (item.IsNew)
			{
				shopItemNewTransition.Show();
			}

			// Each item stays on show for shopItemCycleDuration seconds after its entry tween
			// ends.
			yield return new WaitForSeconds(shopItemCycleDuration);
		}
	}

	private void UpdateLabels()
	{
		// While kept visible, the timer rises to labelFadeInDuration + labelFadeOutDelay. Once
		// released, it counts down. With the defaults 0.5, 1.0 and 0.5, it caps at 1.5. After
		// release, alpha stays at 1 for 1.0 s, fades over the last 0.5 s, and the panel is
		// disabled when the timer reaches 0.
		if (m_shouldKeepLabelsVisible)
		{
			if (!labelPanel.enabled)
			{
				labelPanel.enabled = true;
				// The timer restarts at 0 whenever the panel was disabled, so the fade-in always
				// begins from transparent.
				m_labelFadeTimer = 0.0f;
			}

			m_labelFadeTimer = Mathf.Min(m_labelFadeTimer + Time.deltaTime, labelFadeInDuration + labelFadeOutDelay);

			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.QuadInOut);

			// The ease maps a time in [0, labelFadeInDuration] to [0, 1], and the Min holds it at
			// full once the fade-in is done.
			float easedTime = easeFunc(Mathf.Min(labelFadeInDuration, m_labelFadeTimer), 0, 1, labelFadeInDuration);
			labelPanel.alpha = Mathf.Lerp(0.0f, 1.0f, easedTime);
		}
		else if (m_labelFadeTimer > 0.0f)
		{
			m_labelFadeTimer -= Time.deltaTime;
			if (m_labelFadeTimer <= 0.0f)
			{
				labelPanel.enabled = false;
			}
			else if (m_labelFadeTimer < labelFadeOutDuration)
			{
				GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.QuadInOut);

				// The timer is falling here, so alpha eases from 1 down to 0 over
				// labelFadeOutDuration.
				float easedTime = easeFunc(m_labelFadeTimer, 0, 1, labelFadeOutDuration);
				labelPanel.alpha = Mathf.Lerp(0.0f, 1.0f, easedTime);
			}
			else
			{
				labelPanel.alpha = 1.0f;
			}
		}

		// Restore to default
		m_shouldKeepLabelsVisible = false;
	}

	private void OnHubScreenOpening(GUIScreen screen)
	{
		UpdateGUI();
	}

	private void OnNewsItemsChanged(OnlineClient.Result result)
	{
		UpdateNews();
	}

	private void OnSaveGameSynchronised()
	{
		UpdateGUI();
	}

	private void OnShow()
	{
		m_isShowing = true;
		root.gameObject.SetActive(true);
		
		GUIScreen.Get<GUIScreen_Hub>().Opening += OnHubScreenOpening;
		OnlineManager.Instance.NewsItemsLoaded += OnNewsItemsChanged;
		SaveGameManager.Synchronised += OnSaveGameSynchronised;
		// Labels start hidden until KeepLabelsVisible is called.
		labelPanel.enabled = false;
		StartCoroutine("AnimateShopItem");
		UpdateGUI();

	}

	private void OnUpdate()
	{
		// Update position
		Transform anchor = GUIWorldHubAnchor.Instance.transform;
		root.transform.position = anchor.position + rootPositonOffset;

		// Fading
		UpdateLabels();

		// Map
		UpdateMapImage();
	}

	private void OnHide()
	{
		m_isShowing = false;
		root.gameObject.SetActive(false);
		
		// These must match the subscriptions in OnShow exactly, or handlers stay attached after
		// the hub hides.
		GUIScreen.Get<GUIScreen_Hub>().Opening -= OnHubScreenOpening;
		OnlineManager.Instance.NewsItemsLoaded -= OnNewsItemsChanged;
		SaveGameManager.Synchronised -= OnSaveGameSynchronised;
		StopCoroutine("AnimateShopItem");
		shopItemSprite.enabled = false;
		shopItemNewTransition.SnapHide();
	}
	
	protected override void Awake()
	{
		base.Awake();

		// Store initial local transform
		m_shopItemInitialPos = shopItemContainer.transform.localPosition;

		// Store initial textures on the photos
		m_initialPhotoTextures = new Texture[photos.Length];
		for (int i = 0; i < photos.Length; ++i)
		{
			m_initialPhotoTextures[i] = photos[i].material.mainTexture;
		}
	}

	public void Start()
	{
		GameObject mode;
		// Creates exactly one exterior model, oppoModel or normalModel, depending on
		// Yodo1AndroidManager.isUseOPPO(). It is placed at the origin of the object named "Root".
		if (Yodo1AndroidManager.isUseOPPO())
		{
			mode = GameObject.Instantiate(oppoModel) as GameObject;
		}else{
			mode = GameObject.Instantiate(normalModel) as GameObject;
		}
		mode.transform.parent = GameObject.Find("Root").transform;
		mode.transform.localPosition = Vector3.zero;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void OnDisable()
	{
		// Tears down the subscriptions and coroutine if the object is disabled while showing.
		if (m_isShowing)
		{
			OnHide();
		}
	}

	private void LateUpdate()
	{
		// The hub hides whenever main camera drawing is off, for example while LauncherScene.Run
		// has disabled it.
		if (GUIWorldHubAnchor.Instance && MainCamera.Instance.IsDrawingEnabled)
		{
			if (!m_isShowing)
			{
				OnShow();
			}

			OnUpdate();
		}
		else if (m_isShowing)
		{
			OnHide();
		}
	}

	#region HubModel
	private void InitTitleModel()
	{

		// Picks the Chinese or English title model with a case-insensitive comparison. It returns
		// without changes when no language is set, and places the model under the HoverRotate
		// child.
		string address = string.Empty;

		string language = I2.Loc.LocalizationManager.CurrentLanguage;
		if (string.IsNullOrEmpty(language))
		{
			return;
		}
		if (language.ToLower().Equals("Chinese (PRC)".ToLower()))
		{
			address = "Title_Model/title_model_Main_CN";
		}
		else
		{
			address = "Title_Model/title_model_Main_EN";
		}

		Transform scaleTransform = titleTransform.GetComponentInChildren<HoverRotate>().transform;
		SetTitleModel (scaleTransform, address, GameConst.POSISSION.Title_Model_Main);
	}

	public void SetTitleModel(Transform parent, string path, Vector3 vc)
	{
		// Existing children are cleared first, so only one instance named "title_model" remains.
		clearTarget (parent);
		GameObject model = (GameObject)Instantiate (Resources.Load (path));
		model.transform.parent = parent;
		model.transform.localPosition = vc;
		model.name = "title_model";
	}

	public void clearTarget(Transform target)
	{
		if (target.childCount == 0) {
			return;
		}
		// Unity defers Destroy to the end of the frame, so the children keep their indices while
		// this loop runs.
		for (int i = target.childCount, j = 0; j < i; j++) {
			Transform child = target.GetChild (j);
			DestroyObject (child.gameObject);
		}
	}

	#endregion
}
