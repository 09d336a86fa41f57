/*
 * Runs the hub shop screen. A row of tab buttons maps each tab to one or more item sets, a
 * scrollable list shows the selected tab's items, and a pedestal shows, buys and equips the chosen
 * item. A small state machine plays the screen transitions on open and then builds the tab's list;
 * switching tabs hides the list and rebuilds it once the hide time has passed. Each Tab keeps its
 * LastItem, and m_lastTabIndex keeps the tab across closes, so callers can preselect an item
 * before the screen opens. Two gift buttons open gift popups for the current tab, and idle time
 * triggers spoken comments.
 */
using System;
using System.Linq;
using UnityEngine;

public class GUIScreen_HubShop : GUIScreen
{
	public string titleText = "Shop";
	public GUITransition[] transitions;
	public GUIElementList tabList;
	public GUITransition itemListTransition;
	public GUIElementList itemSetList;
	public UIScrollView itemListScrollView;
	public GUIShopItemPedestal itemPedestal;
	/// <summary>
	/// Subtracted from the vertical scroll move in ShowTab after the list is moved onto the
	/// selected item.
	/// </summary>
	public float scrollToSelectedItemOffset = 800f;
	public float tabShowDuration = .5f;
	public float tabHideDuration = .5f;
	public Tab[] tabs;
	/// <summary>
	/// Seconds without pedestal interaction, or since the last comment, before OnUpdate makes
	/// commentBag speak; both timers reset together when it speaks.
	/// </summary>
	public float noInteractionCommentTime = 15;
	public float generalCommentTime = 45;
	public CommentMessageBag commentBag;

	public override bool ShouldLookAtUICamera
	{
		get { return true; }
	}

	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.SineInOut;
	public float cameraEaseDuration = 0.5f;

	[HeaderAttribute("gift")]
	public GameObject m_richPos ;
	public GameObject m_mapPos  ;

	private GiftShopButton m_richButton  ;
	private GiftShopButton m_mapButton   ;
	
	/// <summary>
	/// Each frame the target starts from the initial one, moves to the mission start position, then
	/// eases toward cameraTargetSettings. The duration is clamped so a zero or negative setting
	/// still gives a 0.1 s ease.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}

	/// <summary>
	/// Finds the first tab listing itemSetName and targets that set's equipped item. While closed
	/// it only records tab and item for OnOpened. While open on another tab it stores the item as
	/// that tab's LastItem and switches, so ShowTab highlights it. On the current tab it selects
	/// the item's element only when a different item was last chosen. Names in no tab are ignored.
	/// </summary>
	public void SelectItemSet(string itemSetName)
	{
		int tabIndex = -1;
		Item item = null;
		for (int i = 0; i < tabs.Length; i++)
		{
			if (ListUtils.Contains(tabs[i].itemSetNames, itemSetName))
			{
				tabIndex = i;
				item = ItemManager.Instance.GetItemSet(itemSetName, "IOS").EquippedItem;
				break;
			}
		}

		if (tabIndex == -1)
			return;

		if (!IsOpen)
		{
			SetLastTabAndItem(tabIndex, item);
		}
		else if (tabIndex != m_selectedTabIndex)
		{
			tabs[tabIndex].LastItem = item;
			SelectTab(tabIndex);
		}
		else if (item)
		{
			Tab currentTab = tabs[m_selectedTabIndex];
			if (currentTab.LastItem && currentTab.LastItem != item)
			{
				GUIElement_ShopItem itemElement = FindItemElement(item);
				if (itemElement)
					SelectItem(itemElement);
			}
		}
	}

	/// <summary>
	/// Same routing as SelectItemSet, but it starts from a concrete item whose set locates the tab.
	/// It does nothing while the pedestal locks input, or when the item has no set or the set is in
	/// no tab.
	/// </summary>
	public void SelectItem(Item item)
	{
		if (itemPedestal.LockUserInput)
			return;

		ItemSet itemSet = ItemManager.Instance.GetItemSet(item);
		if (itemSet == null)
			return;

		int tabIndex = -1;
		for (int i = 0; i < tabs.Length; i++)
		{
			if (ListUtils.Contains(tabs[i].itemSetNames, itemSet.name))
			{
				tabIndex = i;
				break;
			}
		}

		if (tabIndex == -1)
			return;

		if (!IsOpen)
		{
			SetLastTabAndItem(tabIndex, item);
		}
		else if (tabIndex != m_selectedTabIndex)
		{
			tabs[tabIndex].LastItem = item;
			SelectTab(tabIndex);
		}
		else if (item)
		{
			Tab currentTab = tabs[m_selectedTabIndex];
			if (currentTab.LastItem && currentTab.LastItem != item)
			{
				GUIElement_ShopItem itemElement = FindItemElement(item);
				if (itemElement)
					SelectItem(itemElement);
			}
		}
	}

	/// <summary>
	/// Searches every item-set element in the current list. It returns null for a null item or for
	/// an item not on the shown tab, so callers null-check the result.
	/// </summary>
	private GUIElement_ShopItem FindItemElement(Item item)
	{
		if (!item)
			return null;

		for (int i = 0; i < itemSetList.ElementCount; i++)
		{
			GUIElement_ShopItemSet element = itemSetList.GetElementAt<GUIElement_ShopItemSet>(i);
			GUIElement_ShopItem itemElement = element.FindItemElement(item);
			if (itemElement)
				return itemElement;
		}
		return null;
	}

	/// <summary>
	/// Used while closed: OnOpened calls SelectTab(m_lastTabIndex), which then shows this LastItem.
	/// </summary>
	private void SetLastTabAndItem(int tabIndex, Item item)
	{
		m_lastTabIndex = tabIndex;
		tabs[tabIndex].LastItem = item;
	}

	/// <summary>
	/// Clicking the element that is already selected does nothing. Otherwise the element of the
	/// tab's previous LastItem is unhighlighted before the new one is highlighted and recorded,
	/// keeping a single selection in the list, and the pedestal shows the new item.
	/// </summary>
	private void SelectItem(GUIElement_ShopItem itemElement)
	{
		if (itemElement == m_currentItemElement)
			return;

		Tab tab = tabs[m_selectedTabIndex];

		GUIElement_ShopItem lastItemElement = FindItemElement(tab.LastItem);
		if (lastItemElement)
			lastItemElement.IsSelected = false;
		
		m_currentItemElement = itemElement;
		m_currentItemElement.IsSelected = true;
		tab.LastItem = m_currentItemElement.Item;
		
		itemPedestal.SelectItem(m_currentItemElement.Item);
	}

	/// <summary>
	/// Returns early on the current index, which is why OnOpened first sets m_selectedTabIndex to
	/// -1. It updates tab highlights, then sends the pedestal the tab's LastItem, else the first
	/// set's equipped item, else that set's first item.
	/// </summary>
	private void SelectTab(int tabIndex)
	{
		if (tabIndex == m_selectedTabIndex)
		{
			return;
		}

		m_selectedTabIndex = tabIndex;
		m_lastTabIndex = tabIndex;
		m_currentItemElement = null;
		for (int i = 0; i < tabs.Length; i++)
		{
			GUIElement_ShopTab tabElement = tabList.GetElementAt<GUIElement_ShopTab>(i);
			tabElement.IsSelected = (i == m_selectedTabIndex);
		}

		
		Tab tab = tabs[m_selectedTabIndex];
		// Reports the selected tab's icon name as an event.
		Yodo1SDKManager.EventWithJson ("SHOW_ITEM",tab.iconName); 
		Item item = tab.LastItem;
		if (!item)
		{
			ItemSet itemSet = ItemManager.Instance.GetItemSet(tab.itemSetNames[0], "ANDROID");
			item = itemSet.EquippedItem;
			if (!item)
				item = itemSet.items[0];
			tabs[m_selectedTabIndex].LastItem = item;
		}
		itemPedestal.SelectItem(item);

		// If the list is showing or shown it is hidden first, and OnStateUpdated calls ShowTab
		// after tabHideDuration. During ShowingTransitions nothing is done here, because the end
		// of the transitions calls ShowTab.
		if (m_stateMachine.State == State.TabVisible || m_stateMachine.State == State.ShowingTab)
		{
			HideTab();
		}
	}

	[Serializable]
	public class Tab
	{
		public string iconName;
		public string[] itemSetNames;

		public Item LastItem { get; set; }
	}

	/// <summary>
	/// Closed goes to ShowingTransitions on open, then to ShowingTab and TabVisible. Tab changes
	/// pass through HidingTab and back to ShowingTab via ShowTab, and OnClosing sets Closing.
	/// </summary>
	private enum State
	{
		Closed,
		ShowingTransitions,
		ShowingTab,
		TabVisible,
		HidingTab,
		Closing
	}

	private SimpleStateMachine<State> m_stateMachine;
	/// <summary>
	/// Longest Show() duration among the transitions, measured in OnOpened; ShowingTransitions
	/// waits this long in game time.
	/// </summary>
	private float m_transitionDuration;
	private int m_selectedTabIndex;
	/// <summary>
	/// Tab to open on the next OnOpened; kept across closes and written by SelectTab and
	/// SetLastTabAndItem.
	/// </summary>
	private int m_lastTabIndex;
	private GUIElement_ShopItem m_currentItemElement;
	private float m_lastInteractTime;
	private float m_lastCommentTime;

	private void HideTab()
	{
		itemListTransition.Hide();
		m_stateMachine.SetState(State.HidingTab);
	}

	/// <summary>
	/// Rebuilds the list from scratch for the selected tab, one element per item set, with clicks
	/// routed to SelectItem. It then highlights the LastItem element and scrolls to it before
	/// playing the list transition.
	/// </summary>
	private void ShowTab()
	{
		// Clear old element.
		itemSetList.ClearElements();

		if (itemListScrollView.panel)
			itemListScrollView.ResetPosition();

		Tab tab = tabs[m_selectedTabIndex];
		foreach (string itemSetName in tab.itemSetNames)
		{
			ItemSet itemSet = ItemManager.Instance.GetItemSet(itemSetName, "ANDROID");
			GUIElement_ShopItemSet itemSetElement = itemSetList.AddElement<GUIElement_ShopItemSet>();
			itemSetElement.Setup(itemSet, SelectItem);
		}

		itemSetList.UpdateElementPositions();

		Vector3 offset = Vector3.zero;
		GUIElement_ShopItem itemElement = FindItemElement(tab.LastItem);
		if (itemElement)
		{
			m_currentItemElement = itemElement;
			m_currentItemElement.IsSelected = true;
			// Position of the selected item in the list's local space, used below to scroll it
			// into view; it stays zero when the item is not in this tab.
			offset = itemSetList.transform.InverseTransformPoint(itemElement.transform.position);
		}

		itemListTransition.Show();

		if (itemListScrollView.panel)
		{
			// Negating the local offset moves the content onto the item, and x and z are zeroed so
			// only vertical movement applies. Bounds are refreshed and reset first so the move
			// starts from the rebuilt content, and RestrictWithinBounds clamps it at the ends.
			// With the item at y -1200 and an offset of 800, the move is 1200 - 800 = 400.
			Vector3 pos = -offset;
			pos.y -= scrollToSelectedItemOffset;
			pos.x = 0;
			pos.z = 0;
			itemListScrollView.InvalidateBounds();
			itemListScrollView.ResetPosition();
			itemListScrollView.MoveRelative(pos);
			itemListScrollView.RestrictWithinBounds(true);
		}

		m_stateMachine.SetState(State.ShowingTab);
	}

	/// <summary>
	/// Called every frame through m_stateMachine.UpdateState in OnUpdate. ShowingTransitions uses
	/// game time and the tab states use real time; Closed, TabVisible and Closing have no timed
	/// exit.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.Closed:
				break;
			case State.ShowingTransitions:
				if (stateGameTime >= m_transitionDuration)
				{
					// When the screen transitions finish, the pedestal is told the shop opened and
					// the first tab list is built.
					itemPedestal.OnShopOpened();
					ShowTab();
				}
				break;

			case State.ShowingTab:
				if (stateRealTime > tabShowDuration)
				{
					m_stateMachine.SetState(State.TabVisible);
				}
				break;

			case State.HidingTab:
				if (stateRealTime > tabHideDuration)
				{
					ShowTab();
				}
				break;
		}
	}

	/// <summary>
	/// Close requests are ignored while the opening transitions are still playing.
	/// </summary>
	private void Close()
	{
		if (m_stateMachine.State != State.ShowingTransitions)
			GUIScreenManager.PopScreen();
	}

	/// <summary>
	/// While the pedestal locks input, the click is refused and a different clicked tab button is
	/// set unselected, so the highlight stays on the current tab.
	/// </summary>
	private void OnTabClick(GUIButton button)
	{
		int tabIndex = tabList.FindElementIndex<GUIElement_ShopTab>(e => e.button == button);

		if (itemPedestal.LockUserInput)
		{
			if (tabIndex != m_selectedTabIndex)
			{
				button.IsSelected = false;
			}
			return;
		}

		SelectTab(tabIndex);
	}

	/// <summary>
	/// Refreshes the selected element, the one the pedestal shows, after a purchase.
	/// </summary>
	private void OnItemPurchased(Item item)
	{
		if (m_currentItemElement)
			m_currentItemElement.UpdateAfterPurchase();
	}

	/// <summary>
	/// Moves the equipped marker from the previous item's element to the new one. Either element
	/// may be absent from the shown list and is then skipped.
	/// </summary>
	private void OnItemEquipped(Item item, Item lastItem)
	{
		GUIElement_ShopItem lastItemElement = FindItemElement(lastItem);
		if (lastItemElement)
			lastItemElement.IsEquipped = false;
		GUIElement_ShopItem itemElement = FindItemElement(item);
		if (itemElement)
			itemElement.IsEquipped = true;
	}

	/// <summary>
	/// Resets the state to Closed, blanks the shared hub title and enables model look-at. Tab
	/// buttons are created only when tabList is empty, since the list keeps its elements between
	/// openings.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();

		m_stateMachine.SetState(State.Closed);

		GUIPiece_HubScreenTitle screenTitle = GUIPiece.Get<GUIPiece_HubScreenTitle>();
		screenTitle.titleLabel.text = string.Empty;

		MainCamera.Instance.EnableModelLookAt = true;

		if (tabList.ElementCount == 0)
		{
			foreach (Tab tab in tabs)
			{
				GUIElement_ShopTab tabElement = tabList.AddElement<GUIElement_ShopTab>();
				tabElement.iconSprite.spriteName = tab.iconName;
				// The hot marker shows only on tabs whose icon name contains "product".
				tabElement.hotSprite.gameObject.SetActive(tab.iconName.Contains("product")); ;
				tabElement.button.Clicked = OnTabClick;
			}
			tabList.UpdateElementPositions();
		}
	}

	/// <summary>
	/// Starts all screen transitions and records the longest duration. m_selectedTabIndex is forced
	/// to -1 so SelectTab does not skip the remembered tab. Both idle timers start at open time,
	/// and the gift buttons are checked and initialized on each open.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();

		AnalyticsManager.SendEvent("open_shop");

		m_stateMachine.SetState(State.ShowingTransitions);

		m_transitionDuration = 0f;
		foreach (GUITransition transition in transitions)
		{
			m_transitionDuration = Mathf.Max(m_transitionDuration, transition.Show());
		}

		m_selectedTabIndex = -1;
		SelectTab(m_lastTabIndex);
		
		m_lastInteractTime = TimeSinceOpen;
		m_lastCommentTime = TimeSinceOpen;
        CheckGiftState();
		m_richButton.Init(GiftShopButton.GiftType.RICHGIFT);
		m_mapButton.Init(GiftShopButton.GiftType.MAPGIFT);
	}

	/// <summary>
	/// Turns model look-at off again, moves to Closing so no timed step runs, and tells the
	/// pedestal the shop is closing.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();

		MainCamera.Instance.EnableModelLookAt = false;

		m_stateMachine.SetState(State.Closing);
		itemPedestal.OnShopClosing();
		m_mapButton.ResetRenderQueue();
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override bool OnBack()
	{
		if (itemPedestal.LockUserInput)
			return false;

		Close();
		return true;
	}
	
	/// <summary>
	/// A comment is spoken when either limit is exceeded. With 15 and 45, 16 s without interaction
	/// triggers one, and steady interaction still triggers one every 45 s, because only speaking
	/// resets m_lastCommentTime.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();

		m_stateMachine.UpdateState();

		if (TimeSinceOpen - m_lastInteractTime > noInteractionCommentTime || TimeSinceOpen - m_lastCommentTime > generalCommentTime)
		{
			commentBag.Speak();
			m_lastInteractTime = TimeSinceOpen;
			m_lastCommentTime = TimeSinceOpen;
		}
	}

	/// <summary>
	/// Creates the state machine and subscribes to pedestal events once for the object's lifetime.
	/// Both gift buttons are instantiated from a prefab resource, parented under their anchors at
	/// local (1,1,1), and wired to open the gift popups.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_stateMachine = new SimpleStateMachine<State>();
		m_stateMachine.StateUpdated += OnStateUpdated;
		
		itemPedestal.ItemPurchased += OnItemPurchased;
		itemPedestal.ItemEquipped += OnItemEquipped;
		itemPedestal.UserInteracted += OnUserInteracted;

        m_mapButton = UnityEngine.Object.Instantiate(Resources.Load<GiftShopButton>("Yodo1Extend/MapGiftButton")) as GiftShopButton;
        m_richButton = UnityEngine.Object.Instantiate(Resources.Load<GiftShopButton>("Yodo1Extend/MapGiftButton")) as GiftShopButton; ;
		m_mapButton.transform.parent = m_mapPos.transform;
		m_mapButton.transform.localPosition =new Vector3(1,1,1);
		m_richButton.transform.parent = m_richPos.transform;
		m_richButton.transform.localPosition = new Vector3(1,1,1);

		m_mapButton.m_button.Clicked += MapGiftPressDelegate;
		m_richButton.m_button.Clicked += RichGiftPressDelegate;
	}

	private void OnUserInteracted()
	{
		m_lastInteractTime = TimeSinceOpen;
	}

    /// <summary>
    /// Static entry point that finds the named item in the "product" set and preselects it through
    /// SelectItem, which records it for the next open when the shop is closed. It then starts the
    /// hub transition to the shop; an unknown name or a missing set does nothing.
    /// </summary>
    public static void GoToItem(string _name)
    {
        ItemSet itemSet = ItemManager.Instance.GetItemSet("product", "IOS");
        if (itemSet == null) return;

        Item item =  null;
        foreach(Item currItem in itemSet.items)
        {
            if(currItem.name.Equals(_name))
            {
                item = currItem;
                break;
            }
        }
        if (null == item)
        {
            return;
        }

        GUIScreen_HubShop shop = GUIScreen.Get<GUIScreen_HubShop>();
        shop.SelectItem(item);

        GUIScreen_HubScreenTransition transition = GUIScreen.Get<GUIScreen_HubScreenTransition>();
        transition.TransitionTo(shop, "shop");
    }

	#region 礼包
	/// <summary>
	/// Opens the map gift popup in shop mode, passing the current tab's icon name as context.
	/// </summary>
	private void MapGiftPressDelegate(GUIButton button)
	{
		Tab tab = tabs[m_selectedTabIndex];
		GUIPiece_MapGift mapGift = GUIPiece.Get<GUIPiece_MapGift>();
		if(mapGift != null)
		{
			mapGift.SetCurrentScreen(tab.iconName,GUIPiece_MapGift.MapGiftShowType.SHOP);
			mapGift.UpdateGiftState();
            mapGift.Show();
		}
	}

	/// <summary>
	/// Sends an event tagged with this screen's name plus the current tab icon, forwards the same
	/// tag to the nobility gift popup, then shows it.
	/// </summary>
	private void RichGiftPressDelegate(GUIButton button)
	{
		Tab tab = tabs[m_selectedTabIndex];
		string eventString = "GUIScreen_HubShop" + tab.iconName;
		Yodo1SDKManager.EventWithJson ("OPEN_NOBILITYGIFT",eventString); 
		GUIPiece.Get<GUIPiece_NobilityGift>().EventWithJson(eventString);
		GUIPiece.Get<GUIPiece_NobilityGift>().Show();
	}
	/// <summary>
	/// Disables the map button when the save reports no map gift state, and the rich button when
	/// SaveGameManager.IsNobilityGift is set.
	/// </summary>
	private void CheckGiftState()
	{
		if(! SaveGameManager.GetMapGiftState())
		{
			m_mapButton.SetButtonUnable();
		}
		if (SaveGameManager.IsNobilityGift)
		{
            m_richButton.SetButtonUnable();
		}
	}
	/// <summary>
	/// Re-reads the gift state and rebuilds the current tab's list, which also puts the state
	/// machine in ShowingTab.
	/// </summary>
	public void updateGiftState()
	{
		CheckGiftState();
		ShowTab();
	}
	#endregion
}
