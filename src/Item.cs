using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of everything the player can unlock, buy or equip. Saved state is keyed by the object's
/// name.
/// </summary>
public class Item : MonoBehaviour
{
	[Serializable]
	public class Requirements
	{
		public int rank;
		public Item item;
	}

	[Header("Item")]
	public string displayName;
	public string categoryDisplayName;
	public string description;
	public string flavourText;
	public string iconName;
	public string[] statLines = new string[0];
	public string[] negativeStatLines = new string[0];
	public bool hidden;
	public int coinCost;
	public int tokenCost;
	public Requirements requirements = new Requirements();
	public GUIModel model;
	public Sound selectSound;
	public List<Bundle> bundles = new List<Bundle>();
	public List<Bundle> previewBundles = new List<Bundle>();
	public List<Challenge> challenges = new List<Challenge>();
	public List<CommentMessage> comments = new List<CommentMessage>();

	int m_currentCost;

	public int CurrentCost { get { return m_currentCost; } }

	/// <summary>
	/// Owned items are unlocked. Free items also unlock once the rank and the required item are
	/// reached; items with a cost must be bought.
	/// </summary>
	public virtual bool Unlocked
	{
		get
		{
			if (SaveGameManager.GetItem(name).Count > 0)
				return true;
			return coinCost <= 0 && tokenCost <= 0
				&& RankManager.Instance.CurrentRank >= requirements.rank
				&& (!requirements.item || requirements.item.Unlocked);
		}
	}

	public virtual string Description
	{
		get { return GUIUtils.GetTermTranslation(description); }
	}

	/// <summary>
	/// New until viewed, and again whenever more challenges appear than were last seen.
	/// </summary>
	public bool IsNew
	{
		get
		{
			SaveGameItem saveItem = SaveGameManager.GetItem(name);
			return !saveItem.HasBeenViewed || saveItem.ChallengesViewedCount < challenges.Count;
		}
		set
		{
			SaveGameItem saveItem = SaveGameManager.GetItem(name);
			if (saveItem.HasBeenViewed != !value || saveItem.ChallengesViewedCount != challenges.Count)
			{
				saveItem.HasBeenViewed = !value;
				saveItem.ChallengesViewedCount = value ? 0 : challenges.Count;
				SaveGameManager.AddExternalModification();
			}
		}
	}

	public virtual int MaxStars
	{
		get
		{
			int stars = 0;
			foreach (Challenge challenge in challenges)
				stars += challenge.RewardStars;
			return stars;
		}
	}

	public virtual int CurrentStars
	{
		get
		{
			int stars = 0;
			foreach (Challenge challenge in challenges)
			{
				if (challenge.IsFinalised)
					stars += challenge.RewardStars;
			}
			return stars;
		}
	}

	// Stars of challenges completed but not yet shown to the player
	public virtual int PendingStars
	{
		get
		{
			int stars = 0;
			foreach (Challenge challenge in challenges)
			{
				if (challenge.IsComplete && !challenge.IsFinalised)
					stars += challenge.RewardStars;
			}
			return stars;
		}
	}

	public virtual void GetAllUnfinalisedObjectives(List<IObjective> objectives)
	{
		foreach (Challenge challenge in challenges)
		{
			if (challenge.IsComplete && !challenge.IsFinalised)
				objectives.Add(challenge);
		}
	}

	// Owned items cost nothing more; boosters are used up, so they keep their price.
	public void RefreshCurrentCost()
	{
		m_currentCost = SaveGameManager.GetItem(name).Count > 0 && !(this is Item_Booster) ? 0 : coinCost;
	}

	// Called for every item when the item manager loads
	public virtual void Init()
	{
		RefreshCurrentCost();
	}

	// Called on a copy made at run time, once it is placed
	public virtual void OnInstantiated()
	{
		Init();
	}

	public virtual void LoadAssets()
	{
		BundleManager.Instance.AddReference(bundles, this);
	}

	public virtual void UnloadAssets()
	{
		BundleManager.Instance.RemoveReference(bundles, this);
	}

	// Subclasses apply their effect while enabled.
	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}
