/*
 * Shows the hub's news list and tracks which news items the player has seen. On opening, it stores
 * the first item's Id as seen, subscribes to the online manager's load event and requests news.
 * Each load result rebuilds the element list to match the online list, then shows the news, empty
 * or error state. The stored Id is what HasNewNews and NewNewsCount compare against, and the
 * subscription lasts from OnOpened to OnClosing.
 */
using UnityEngine;

public class GUIScreen_HubNews : GUIScreen
{
	/// <summary>
	/// Save key holding the Id of the first news item at the time the list was last marked as seen.
	/// </summary>
	private const string LastNewsItemIdKey = "last_news_item";

	public GUITransition newsTransition;
	public GUIElementList newsItemList;
	public UIScrollView scrollView;
	
	[Header("Loading/Error Information")]
	public GUITransition loadingTransition;
	public GUITransition errorTransition;
	public UILabel errorReasonLabel;
	public GUITransition noNewsTransition;

	[Header("News")]
	public string titleText = "News";
	public string errorLabelText = "ERROR_CODE";
	
	public override bool UpdateCameraTarget (float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// Camera movement is handed to the settings screen, so both screens frame the same target.
		return GUIScreen.Get<GUIScreen_HubSettings>().UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
	}
	
	public bool HasNewNews
	{
		get
		{
			// With this flag set, nothing is ever reported as new, whatever the list holds.
			if (Yodo1SDKManager.VALDEDOR_CHINA)
			{
				return false;
			}

			if (OnlineManager.Instance.NewsItems.Count > 0)
			{
				return SaveGameManager.GetString(LastNewsItemIdKey) != OnlineManager.Instance.NewsItems[0].Id;
			}
			
			return false;
		}
	}

	public int NewNewsCount
	{
		get
		{
			if (OnlineManager.Instance.NewsItems.Count > 0)
			{
				var lastNewsItemId = SaveGameManager.GetString(LastNewsItemIdKey);
				var lastNewsItemIndex = OnlineManager.Instance.NewsItems.FindIndex(n => n.Id == lastNewsItemId);
				// The found index is the number of items ahead of the stored Id. For example, a
				// match at index 3 returns 3, and a match at index 0 falls through to 0. If the Id
				// is not found (-1), every item counts, so five items return 5.
				if (lastNewsItemIndex > 0)
				{
					return lastNewsItemIndex;
				}
				else if (lastNewsItemIndex < 0)
				{
					return OnlineManager.Instance.NewsItems.Count;
				}
			}

			return 0;
		}
	}
	
	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnOpening ()
	{
		base.OnOpening();

		// Set the title
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// Track
		AnalyticsManager.SendEvent("open_news");
	
		// Start loading
		loadingTransition.Show();

		// Mark as seen
		if (OnlineManager.Instance.NewsItems.Count > 0)
		{
			// Marking uses the list already held, before the load below finishes, so the counts
			// read zero while the screen is open.
			SaveGameManager.SetString(LastNewsItemIdKey, OnlineManager.Instance.NewsItems[0].Id);
		}
		
		// Listen for updates
		OnlineManager.Instance.NewsItemsLoaded += OnNewsItemsLoaded;
		
		// Attempt to load news from the cache first
		OnlineManager.Instance.LoadNews();
	}
	
	public override void OnClosing()
	{
		base.OnClosing();
		OnlineManager.Instance.NewsItemsLoaded -= OnNewsItemsLoaded;
	}
	
	private void UpdateNewsItems(OnlineClient.Result result)
	{
		loadingTransition.SnapHide();
		if (result == OnlineClient.Result.Success)
		{
			errorTransition.Hide();
			var newsItems = OnlineManager.Instance.NewsItems;
			foreach (var newsItem in newsItems)
			{
				if (newsItem.IsValid)
				{
					// Reusing the element matched by Id lets repeated loads update entries in
					// place instead of duplicating them.
					var guiNewsItem = newsItemList.FindElement<GUIElement_HubNewsItem>(n => n.NewsItem.Id == newsItem.Id);
					if (!guiNewsItem)
					{
						guiNewsItem = newsItemList.AddElement<GUIElement_HubNewsItem>();
					}
					guiNewsItem.Setup(newsItem);
				}
			}
			// Drops elements whose item has left the list or turned invalid; invalid items never
			// get a new element above.
			newsItemList.RemoveAllElements<GUIElement_HubNewsItem>(CheckIfInvalid);
			// Orders elements by their item's position in the online list.
			newsItemList.SortElements<GUIElement_HubNewsItem>((a, b) => newsItems.FindIndex(n => n.Id == a.NewsItem.Id).CompareTo(newsItems.FindIndex(m => m.Id == b.NewsItem.Id)));
			newsItemList.UpdateElementPositions();
			
			if (newsItems.Count > 0)
			{
				// Read before Show, so the scroll reset only happens when the list was already
				// visible.
				var isShowing = newsTransition.IsShowing;

				SaveGameManager.SetString(LastNewsItemIdKey, newsItems[0].Id);
				newsTransition.Show();
				noNewsTransition.SnapHide();
				
				// Restrict scroll view to within bounds after visiting again
				if (isShowing)
				{
					scrollView.ResetPosition();
				}
			}
			else
			{
				noNewsTransition.Show();
				newsTransition.SnapHide();
			}
		}
		else
		{
			newsTransition.SnapHide();
			noNewsTransition.SnapHide();
			errorTransition.Show();
			// The result is mapped to a message term, translated, then inserted into the label
			// through the errorLabelText term.
			var errorMessage = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(result));
			GUIUtils.SetTerm(errorReasonLabel, errorLabelText, errorMessage);
		}
	}
	
	private bool CheckIfInvalid(GUIElement_HubNewsItem guiNewsItem)
	{
		// An element counts as invalid if its Id is missing from the current list or its item
		// fails IsValid.
		var newsItem = OnlineManager.Instance.NewsItems.Find(n => n.Id == guiNewsItem.NewsItem.Id);
		if (newsItem == null)
		{
			return true;
		}
		else
		{
			return !newsItem.IsValid;
		}
	}
	
	private void OnNewsItemsLoaded(OnlineClient.Result result)
	{
		// If the screen is active
		if (gameObject.activeInHierarchy)
		{
			UpdateNewsItems(result);
			
			// Restrict scroll view to within bounds (if load happened after becoming visible)
			if (newsTransition.IsShowing && scrollView.gameObject.activeInHierarchy)
			{
				scrollView.RestrictWithinBounds(true);
			}
		}
	}
}
