/*
 * Runs the tutorial screen as a state machine stepped once per OnUpdate. After an opening delay it
 * gathers page sets and walks them page by page through LoadingPage, ShowingPage and HidingPage,
 * moving forward or back on button clicks and swipes. Past the last page it marks the sets viewed.
 * On a first run the player picks a language before the pages, then a costume and equipment
 * afterwards, with preview bundles referenced while each choice is shown; later runs go straight
 * back. ReturningToTitle eases the camera toward the title screen, then either starts the mission
 * (first run) or pops the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIScreen_Tutorials : GUIScreen
{
	/// <summary>
	/// OnStateUpdated has cases only for states that poll. ChoosingLanguage, ChoosingEquipment,
	/// HidingPage and StartingMission wait for a click, a tween callback or an external change.
	/// </summary>
	private enum State
	{
		Opening,
		LoadingPage,
		ShowingPage,
		HidingPage,
		ChoosingLanguage,
		LoadingEquipment,
		ChoosingEquipment,
		HidingEquipment,
		LoadingCostumes,
		ChoosingCostume,
		HidingCostumes,
		ReturningToTitle,
		StartingMission
	}

	/// <summary>
	/// Save-game property holding 1 once the first-run flow has finished; HasShownIntro reads and
	/// writes it as 0/1.
	/// </summary>
	public const string HasShownIntroKey = "has_shown_intro";

	[Header("Page")]
	public Transform pagePivot;

	public GUITouchInteraction pageTouchInteraction;

	public TextureResourceLoader pageTextureLoader;

	public GameObject pageDescriptionObject;

	public UILabel pageDescriptionLabel;

	public Hover pageHover;

	public Transform pageEnterNode;

	public Transform pageShowNode;

	public Transform pageExitNode;

	[Header("Buttons")]
	public GUITransition nextButtonTransition;

	public GUIButton nextButton;

	public GUITransition prevButtonTransition;

	public GUIButton prevButton;

	public GUITransition continueButtonTransition;

	public GUIButton continueButton;

	public GUITransition hubButtonTransition;

	public GUIButton hubButton;

	public UILabel hubButtonLabel;

	[Header("Choose language")]
	public CommentMessage[] chooseLanguageComments;

	public GUITransition chooseLanguageTransition;

	public GUIButton_Language[] languageButtons;

	[Header("Choose equipment")]
	public CommentMessage[] chooseEquipmentComments;

	public GUITransition chooseEquipmentTransition;

	public GUIButton snowboardButton;

	public Item defaultSnowboard;

	public GUIButton skisButton;

	public Item defaultSkis;

	[Header("Choose costume")]
	public CommentMessage[] chooseCostumeComments;

	public GUITransition chooseCostumeTransition;

	public GUIButton maleButton;

	public Item maleCostume;

	public Item maleAvatar;

	public ModelRenderer maleModel;

	public GUIButton femaleButton;

	public Item femaleCostume;

	public Item femaleAvatar;

	public ModelRenderer femaleModel;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;

	/// <summary>
	/// Summed in ShowPageSets and zeroed only in OnClosing, so it grows if page sets are shown more
	/// than once while the screen is open.
	/// </summary>
	private int m_totalPageCount;

	/// <summary>
	/// Cursor into m_pageSets. A value equal to m_pageSets.Count means the walk has gone past the
	/// last set.
	/// </summary>
	private int m_pageSetIndex;

	/// <summary>
	/// Starts at -1 so the first ShowNextPage increments it to 0.
	/// </summary>
	private int m_pageIndex;

	private TutorialManager.Page m_currentPage;

	/// <summary>
	/// Set true in advance by LoadPage when going backwards, so revisited pages don't replay their
	/// commentary.
	/// </summary>
	private bool m_hasShownPageCommentary;

	private int m_loadFrameCount;

	public float firstPageShowDelay = 1f;

	public float pageCommentaryDelay = 1f;

	public float pageEnterScale = 0.8f;

	public float pageEnterDuration = 0.35f;

	public GoEaseType pageEnterEaseType = GoEaseType.QuintOut;

	public float pageExitScale = 0.1f;

	public float pageExitDuration = 0.35f;

	public GoEaseType pageExitEaseType = GoEaseType.QuintIn;

	public GoEaseType pageSwipeExitEaseType = GoEaseType.QuintOut;

	public float pageChangeDistance = 600f;

	public float pageChangeSpeed = 2000f;

	[Header("Return to title")]
	public float returnToTitleDuration = 1f;

	public GoEaseType returnToTitleCameraEaseType = GoEaseType.CubicInOut;

	public GoEaseType cameraEaseType = GoEaseType.QuintOut;

	public float cameraEaseDuration = 0.5f;

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

	private List<TutorialManager.PageSet> m_pageSets = new List<TutorialManager.PageSet>();

	public bool HasNewTutorials
	{
		get
		{
			return Singleton<TutorialManager>.Instance.HasUnviewedPageSets() || !HasShownIntro;
		}
	}

	public bool HasShownIntro
	{
		get
		{
			return SaveGameManager.GetProperty("has_shown_intro") == 1;
		}
		set
		{
			SaveGameManager.SetProperty("has_shown_intro", (!value) ? 0 : 1);
		}
	}

	public override bool ShouldLookAtUICamera
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Returns false once the mission has covered any distance, leaving the camera alone. Otherwise
	/// it anchors the camera at the mission start and eases toward this screen's settings; the 0.1
	/// floor keeps that duration positive. In ReturningToTitle a second ease toward the title
	/// screen's settings follows and takes effect over the first.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if (Mission.Instance.CurrentDistance > 0)
		{
			return false;
		}
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		if (m_stateMachine.State == State.ReturningToTitle)
		{
			currentTarget.EaseToSettings(GUIScreen.Get<GUIScreen_Title>().cameraTargetSettings, returnToTitleCameraEaseType, m_stateMachine.StateRealTime, returnToTitleDuration);
		}
		return true;
	}

	/// <summary>
	/// Resets the cursor to set 0, page -1, so the next ShowNextPage shows the first page of the
	/// first set.
	/// </summary>
	private void ShowPageSets(List<TutorialManager.PageSet> pageSets)
	{
		m_pageSets.Clear();
		m_pageSetIndex = 0;
		m_pageIndex = -1;
		m_pageSets.AddRange(pageSets);
		pageSets.ForEach(delegate(TutorialManager.PageSet pageSet)
		{
			m_totalPageCount += pageSet.pages.Length;
		});
	}

	/// <summary>
	/// Advances one page, rolling into the next set at a set's end. E.g. with sets of 2 and 3
	/// pages, (0,1) becomes (0,2), which is past set 0, so the cursor moves to (1,0). (1,2) becomes
	/// (1,3), which moves the set index to 2 and leaves m_currentPage null. A set with no pages
	/// reached this way also leaves it null and ends the walk.
	/// </summary>
	private void ShowNextPage()
	{
		m_currentPage = null;
		m_pageIndex++;
		if (m_pageSetIndex < m_pageSets.Count)
		{
			if (m_pageIndex < m_pageSets[m_pageSetIndex].pages.Length)
			{
				m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
			}
			else if (++m_pageSetIndex < m_pageSets.Count)
			{
				m_pageIndex = 0;
				if (m_pageIndex < m_pageSets[m_pageSetIndex].pages.Length)
				{
					m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
				}
			}
		}
		if (m_currentPage != null)
		{
			LoadPage(pageEnterNode.position, pageEnterScale, false);
			return;
		}
		// Every set passed in is marked viewed when the walk ends, including the case where the
		// list was empty.
		foreach (TutorialManager.PageSet pageSet in m_pageSets)
		{
			Singleton<TutorialManager>.Instance.MarkPageSetViewed(pageSet);
		}
		if (!HasShownIntro)
		{
			LoadCostumes();
		}
		else
		{
			m_stateMachine.SetState(State.ReturningToTitle);
		}
	}

	/// <summary>
	/// Does nothing on the very first page. From past the end (set index == Count) it goes to the
	/// last page of the last set. Otherwise it steps back one page, dropping to the previous set's
	/// last page when the index goes below zero. The page enters from the exit node, the side the
	/// previous page left toward.
	/// </summary>
	private void ShowPreviousPage()
	{
		if (m_pageSetIndex == 0 && m_pageIndex == 0)
		{
			return;
		}
		m_currentPage = null;
		if (m_pageSetIndex >= m_pageSets.Count)
		{
			m_pageSetIndex--;
			m_pageIndex = m_pageSets[m_pageSetIndex].pages.Length - 1;
		}
		else
		{
			m_pageIndex--;
		}
		if (m_pageIndex >= 0)
		{
			m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
		}
		else
		{
			m_pageSetIndex--;
			m_pageIndex = m_pageSets[m_pageSetIndex].pages.Length - 1;
			m_currentPage = m_pageSets[m_pageSetIndex].pages[m_pageIndex];
		}
		LoadPage(pageExitNode.position, pageExitScale, true);
	}

	/// <summary>
	/// Prepares the page off to one side at the given scale and hands over to LoadingPage, which
	/// starts the slide-in.
	/// </summary>
	private void LoadPage(Vector3 position, float scale, bool skipPageCommentary)
	{
		pageTextureLoader.TextureName = m_currentPage.textureName;
		if (!string.IsNullOrEmpty(m_currentPage.description))
		{
			GUIUtils.SetTerm(pageDescriptionLabel, m_currentPage.description);
			pageDescriptionObject.SetActive(true);
		}
		else
		{
			pageDescriptionObject.SetActive(false);
		}
		pagePivot.gameObject.SetActive(true);
		pagePivot.position = position;
		pagePivot.localScale = Vector3.one * scale;
		m_hasShownPageCommentary = skipPageCommentary;
		m_loadFrameCount = 0;
		m_stateMachine.SetState(State.LoadingPage);
	}

	private void UpdateLoadingPage()
	{
		// The first update after LoadPage only counts, so the enter tween starts no earlier than
		// the second frame after TextureName is set.
		if (++m_loadFrameCount > 1)
		{
			Go.killAllTweensWithTarget(pagePivot);
			Go.to(pagePivot, pageEnterDuration, new GoTweenConfig().position(pageShowNode.position, false).scale(1f, false).setEaseType(pageEnterEaseType).onComplete(OnShowPageComplete));
			// On the final page of the final set the continue button replaces next; with sets of 2
			// and 3 pages that is cursor (1,2).
			if (m_pageSetIndex >= m_pageSets.Count - 1 && m_pageIndex >= m_pageSets[m_pageSetIndex].pages.Length - 1)
			{
				continueButtonTransition.Show();
			}
			else
			{
				nextButtonTransition.Show();
			}
			// Going back is offered only after the first page, and never during a first run.
			if ((m_pageIndex > 0 || m_pageSetIndex > 0) && HasShownIntro)
			{
				prevButtonTransition.Show();
			}
			m_stateMachine.SetState(State.ShowingPage);
		}
	}

	private void OnShowPageComplete(AbstractGoTween tween)
	{
		pageTouchInteraction.Reset();
	}

	/// <summary>
	/// Commentary appears once, pageCommentaryDelay seconds into the state. Dragging is applied
	/// only after pageEnterDuration so it doesn't fight the enter tween, and the hover is paused
	/// while the page is held.
	/// </summary>
	private void UpdateShowingPage(float time)
	{
		if (!m_hasShownPageCommentary && time >= pageCommentaryDelay)
		{
			m_hasShownPageCommentary = true;
			CommentManager.Instance.ShowMessages(m_currentPage.commentMessages, true);
		}
		if (!(time >= pageEnterDuration))
		{
			return;
		}
		pageHover.enabled = !pageTouchInteraction.IsPressed;
		pagePivot.transform.localPosition = pageShowNode.localPosition + new Vector3((float)pageTouchInteraction.DragX, (float)pageTouchInteraction.DragY);
		pagePivot.transform.localScale = pageShowNode.localScale * (float)pageTouchInteraction.zoom;
		// With the default distance of 600, dragging past -600 pages forward, and so does
		// releasing while moving left faster than pageChangeSpeed. Mirrored conditions page back,
		// but only when not on the first page.
		if ((float)pageTouchInteraction.DragX < (0f - pageChangeDistance) || (!pageTouchInteraction.IsPressed && pageTouchInteraction.DragX.Speed < (0f - pageChangeSpeed)))
		{
			HideAndShowNextPage(pageSwipeExitEaseType);
		}
		else if ((m_pageSetIndex > 0 || m_pageIndex > 0) && ((float)pageTouchInteraction.DragX > pageChangeDistance || (!pageTouchInteraction.IsPressed && pageTouchInteraction.DragX.Speed > pageChangeSpeed)))
		{
			HideAndShowPreviousPage(pageSwipeExitEaseType);
		}
	}

	/// <summary>
	/// Clicks outside ShowingPage are ignored, so taps during a hide or load can't start a second
	/// transition.
	/// </summary>
	private void OnNextButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.ShowingPage)
		{
			HideAndShowNextPage(pageExitEaseType);
		}
	}

	private void OnPrevButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.ShowingPage)
		{
			HideAndShowPreviousPage(pageExitEaseType);
		}
	}

	/// <summary>
	/// Continue advances like next; on the last page that advance ends the walk in ShowNextPage.
	/// </summary>
	private void OnContinueButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.ShowingPage)
		{
			HideAndShowNextPage(pageExitEaseType);
		}
	}

	/// <summary>
	/// Running tweens on the page are killed first so the exit tween alone moves it. HidingPage has
	/// no update, so control returns only through the onComplete callback.
	/// </summary>
	private void HideAndShowPreviousPage(GoEaseType easeType)
	{
		continueButtonTransition.Hide();
		nextButtonTransition.Hide();
		prevButtonTransition.Hide();
		Go.killAllTweensWithTarget(pagePivot);
		Go.to(pagePivot, pageExitDuration, new GoTweenConfig().position(pageEnterNode.position, false).scale(pageEnterScale, false).setEaseType(easeType).onComplete(delegate
		{
			OnFinishedHiding(false);
		}));
		m_stateMachine.SetState(State.HidingPage);
	}

	/// <summary>
	/// Only forward moves report an event, tagged with the page's texture name, before the page
	/// leaves.
	/// </summary>
	private void HideAndShowNextPage(GoEaseType easeType)
	{
		Yodo1SDKManager.EventWithJson("TUTORIAL_PAGE", m_currentPage.textureName);
		continueButtonTransition.Hide();
		nextButtonTransition.Hide();
		prevButtonTransition.Hide();
		Go.killAllTweensWithTarget(pagePivot);
		Go.to(pagePivot, pageExitDuration, new GoTweenConfig().position(pageExitNode.position, false).scale(pageExitScale, false).setEaseType(easeType).onComplete(delegate
		{
			OnFinishedHiding(true);
		}));
		m_stateMachine.SetState(State.HidingPage);
	}

	/// <summary>
	/// Runs when the exit tween completes. It clears the commentary and hides the page before the
	/// next or previous page is loaded.
	/// </summary>
	private void OnFinishedHiding(bool showNextPage)
	{
		CommentManager.Instance.Hide();
		pagePivot.gameObject.SetActive(false);
		if (showNextPage)
		{
			ShowNextPage();
		}
		else
		{
			ShowPreviousPage();
		}
	}

	private void ChooseLanguage()
	{
		chooseLanguageTransition.Show();
		CommentManager.Instance.ShowMessages(chooseLanguageComments, true);
		m_stateMachine.SetState(State.ChoosingLanguage);
	}

	/// <summary>
	/// Attached only to languageButtons, so the cast holds. With the cursor still at set 0, page
	/// -1, ShowNextPage then brings in the first page.
	/// </summary>
	private void OnLanguageClicked(GUIButton button)
	{
		GUIButton_Language languageButton = button as GUIButton_Language;
		AnalyticsManager.SendEvent("language_init", "language", languageButton.languageName);
		CommentManager.Instance.Hide();
		chooseLanguageTransition.Hide();
		ShowNextPage();
	}

	/// <summary>
	/// References are tagged per choice inside a scope named after this object;
	/// UpdateHidingCostumes removes them with the same tags once the choice is off screen.
	/// </summary>
	private void LoadCostumes()
	{
		BundleManager.Instance.BeginReferenceScope(base.name);
		BundleManager.Instance.AddReference(maleCostume.previewBundles, "choose_male_costume");
		BundleManager.Instance.AddReference(femaleCostume.previewBundles, "choose_female_costume");
		BundleManager.Instance.EndReferenceScope(base.name);
		MainCamera.Instance.EnableModelLookAt = true;
		m_stateMachine.SetState(State.LoadingCostumes);
	}

	private void UpdateLoadingCostumes()
	{
		// Polls each frame until both previews are loaded before the choice appears.
		if (BundleManager.Instance.IsLoaded(maleCostume.previewBundles) && BundleManager.Instance.IsLoaded(femaleCostume.previewBundles))
		{
			BundleManager.Instance.ForceLink(maleCostume.previewBundles);
			chooseCostumeTransition.Show();
			CommentManager.Instance.ShowMessages(chooseCostumeComments, true);
			MainCamera.Instance.EnableModelLookAt = true;
			m_stateMachine.SetState(State.ChoosingCostume);
		}
	}

	private void UpdateChoosingCostume()
	{
	}

	/// <summary>
	/// Any button other than maleButton counts as the female choice. The chosen costume and avatar
	/// are equipped, and the player name is set to the costume's translated display name.
	/// </summary>
	private void OnCostumeButtonClicked(GUIButton button)
	{
		ItemSet costumeSet = ItemManager.Instance.GetItemSet("costume", "IOS");
		ItemSet avatarSet = ItemManager.Instance.GetItemSet("avatar", "IOS");
		if (button == maleButton)
		{
			costumeSet.EquipItem(maleCostume.name, true);
			avatarSet.EquipItem(maleAvatar.name, false);
			SaveGameManager.LocalPlayerName = GUIUtils.GetTermTranslation(maleCostume.displayName);
			SaveGameManager.LocalPlayerAvatar = maleAvatar;
		}
		else
		{
			costumeSet.EquipItem(femaleCostume.name, true);
			avatarSet.EquipItem(femaleAvatar.name, false);
			SaveGameManager.LocalPlayerName = GUIUtils.GetTermTranslation(femaleCostume.displayName);
			SaveGameManager.LocalPlayerAvatar = femaleAvatar;
		}
		chooseCostumeTransition.Hide();
		CommentManager.Instance.Hide();
		MainCamera.Instance.EnableModelLookAt = false;
		m_stateMachine.SetState(State.HidingCostumes);
	}

	/// <summary>
	/// Bundles are released only after the transition is fully hidden, so the previews stay loaded
	/// while still visible. The flow then moves on to equipment.
	/// </summary>
	private void UpdateHidingCostumes()
	{
		if (chooseCostumeTransition.IsHidden)
		{
			BundleManager.Instance.BeginReferenceScope(base.name);
			BundleManager.Instance.RemoveReference(maleCostume.previewBundles, "choose_male_costume");
			BundleManager.Instance.RemoveReference(femaleCostume.previewBundles, "choose_female_costume");
			BundleManager.Instance.EndReferenceScope(base.name);
			MainCamera.Instance.EnableModelLookAt = false;
			LoadEquipment();
		}
	}

	private void LoadEquipment()
	{
		BundleManager.Instance.BeginReferenceScope(base.name);
		BundleManager.Instance.AddReference(defaultSkis.previewBundles, base.name);
		BundleManager.Instance.AddReference(defaultSnowboard.previewBundles, base.name);
		BundleManager.Instance.EndReferenceScope(base.name);
		m_stateMachine.SetState(State.LoadingEquipment);
	}

	private void UpdateLoadingEquipment()
	{
		if (BundleManager.Instance.IsLoaded(defaultSkis.previewBundles) && BundleManager.Instance.IsLoaded(defaultSnowboard.previewBundles))
		{
			chooseEquipmentTransition.Show();
			CommentManager.Instance.ShowMessages(chooseEquipmentComments, true);
			m_stateMachine.SetState(State.ChoosingEquipment);
		}
	}

	/// <summary>
	/// Any button other than skisButton equips the snowboard.
	/// </summary>
	private void OnEquipmentButtonClicked(GUIButton button)
	{
		ItemSet itemSet = ItemManager.Instance.GetItemSet("equipment", "IOS");
		if (button == skisButton)
		{
			itemSet.EquipItem(defaultSkis.name, true);
		}
		else
		{
			itemSet.EquipItem(defaultSnowboard.name, true);
		}
		chooseEquipmentTransition.Hide();
		m_stateMachine.SetState(State.HidingEquipment);
	}

	/// <summary>
	/// As with costumes, references tagged with this object's name are dropped only once the choice
	/// is hidden, then the screen heads back to the title.
	/// </summary>
	private void UpdateHidingEquipment()
	{
		if (chooseEquipmentTransition.IsHidden)
		{
			BundleManager.Instance.BeginReferenceScope(base.name);
			BundleManager.Instance.RemoveReference(defaultSkis.previewBundles, base.name);
			BundleManager.Instance.RemoveReference(defaultSnowboard.previewBundles, base.name);
			BundleManager.Instance.EndReferenceScope(base.name);
			m_stateMachine.SetState(State.ReturningToTitle);
		}
	}

	/// <summary>
	/// Waits returnToTitleDuration, the same time the camera ease in UpdateCameraTarget takes. On a
	/// first run it saves the intro flag, begins the mission and parks in StartingMission, which
	/// has no update; otherwise it pops this screen.
	/// </summary>
	private void UpdateReturningToTitle(float time)
	{
		if (!(time > returnToTitleDuration))
		{
			return;
		}
		Singleton<GUIWorldHub>.Instance.ShowTitleModel(false);
		if (!HasShownIntro)
		{
			HasShownIntro = true;
			SaveGameManager.Save();
			Mission.Instance.Begin();
			m_stateMachine.SetState(State.StartingMission);
		}
		else
		{
			GUIScreenManager.PopScreen();
		}
	}

	/// <summary>
	/// Receives, through the StateUpdated subscription made in Awake, the current state and the
	/// real and game time passed by the state machine, and routes each polling state to its update
	/// method.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.Opening:
			if (stateRealTime >= firstPageShowDelay)
			{
				// When nothing new is waiting, already-viewed sets are shown again. If that list
				// is empty too, ShowNextPage ends the walk at once.
				List<TutorialManager.PageSet> pageSetsToShow = Singleton<TutorialManager>.Instance.GetPageSetsToShow();
				if (pageSetsToShow == null || pageSetsToShow.Count == 0)
				{
					pageSetsToShow = Singleton<TutorialManager>.Instance.GetViewedPageSets();
				}
				ShowPageSets(pageSetsToShow);
				// A first start offers the languages before the pages
				if (!HasShownIntro)
				{
					ChooseLanguage();
				}
				else
				{
					ShowNextPage();
				}
			}
			break;
		case State.LoadingPage:
			UpdateLoadingPage();
			break;
		case State.ShowingPage:
			UpdateShowingPage(stateRealTime);
			break;
		case State.LoadingEquipment:
			UpdateLoadingEquipment();
			break;
		case State.HidingEquipment:
			UpdateHidingEquipment();
			break;
		case State.LoadingCostumes:
			UpdateLoadingCostumes();
			break;
		case State.ChoosingCostume:
			UpdateChoosingCostume();
			break;
		case State.HidingCostumes:
			UpdateHidingCostumes();
			break;
		case State.ReturningToTitle:
			UpdateReturningToTitle(stateRealTime);
			break;
		}
	}

	public override bool OnBack()
	{
		return false;
	}

	/// <summary>
	/// Handlers attached here are detached in OnClosing. Restarting in Opening replays the delay,
	/// and the page stays hidden until LoadPage. The title model hidden here is shown again in
	/// UpdateReturningToTitle.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();
		nextButton.Clicked += OnNextButtonClicked;
		prevButton.Clicked += OnPrevButtonClicked;
		continueButton.Clicked += OnContinueButtonClicked;
		ListUtils.ForEach(languageButtons, delegate(GUIButton_Language b)
		{
			b.Clicked += OnLanguageClicked;
		});
		skisButton.Clicked += OnEquipmentButtonClicked;
		snowboardButton.Clicked += OnEquipmentButtonClicked;
		maleButton.Clicked += OnCostumeButtonClicked;
		femaleButton.Clicked += OnCostumeButtonClicked;
		m_stateMachine.SetState(State.Opening);
		pagePivot.gameObject.SetActive(false);
		Singleton<GUIWorldHub>.Instance.HideTitleModel();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		AnalyticsManager.SendEvent("open_tutorials");
	}

	/// <summary>
	/// Mirrors the subscriptions made in OnOpening so reopening the screen doesn't attach handlers
	/// twice.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();
		nextButton.Clicked -= OnNextButtonClicked;
		prevButton.Clicked -= OnPrevButtonClicked;
		continueButton.Clicked -= OnContinueButtonClicked;
		ListUtils.ForEach(languageButtons, delegate(GUIButton_Language b)
		{
			b.Clicked -= OnLanguageClicked;
		});
		skisButton.Clicked -= OnEquipmentButtonClicked;
		snowboardButton.Clicked -= OnEquipmentButtonClicked;
		maleButton.Clicked -= OnCostumeButtonClicked;
		femaleButton.Clicked -= OnCostumeButtonClicked;
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		m_totalPageCount = 0;
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	/// <summary>
	/// Each call steps the state machine, which reaches OnStateUpdated through the subscription
	/// made in Awake.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		m_stateMachine.UpdateState();
	}

	/// <summary>
	/// Subscribed once for the object's lifetime, unlike the button handlers, which follow opening
	/// and closing.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_stateMachine.StateUpdated += OnStateUpdated;
	}
}
