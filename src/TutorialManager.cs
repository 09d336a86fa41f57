using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tutorial's page sets. A set is marked viewed in the save game once it has been shown.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	[System.Serializable]
	public class Page
	{
		public string textureName;
		public string description;
		public CommentMessage[] commentMessages = new CommentMessage[0];
	}

	[System.Serializable]
	public class PageSet
	{
		// Names the set's viewed mark in the save.
		public string name;
		public Page[] pages = new Page[0];
	}

	public PageSet[] pageSets = new PageSet[0];

	public bool HasUnviewedPageSets()
	{
		return GetPageSetsToShow().Count > 0;
	}

	public List<PageSet> GetPageSetsToShow()
	{
		return new List<PageSet>(pageSets).FindAll(pageSet => !IsViewed(pageSet));
	}

	public List<PageSet> GetViewedPageSets()
	{
		return new List<PageSet>(pageSets).FindAll(IsViewed);
	}

	public void MarkPageSetViewed(PageSet pageSet)
	{
		SaveGameManager.SetProperty(ViewedKey(pageSet), 1);
	}

	private bool IsViewed(PageSet pageSet)
	{
		return SaveGameManager.GetProperty(ViewedKey(pageSet), 0) == 1;
	}

	private static string ViewedKey(PageSet pageSet)
	{
		return "tutorial_viewed_" + pageSet.name;
	}
}
