/*
 * Base class for challenges. It holds designer-set requirements, tip messages and completion
 * messages, and stores progress in SaveGameManager under the GameObject's name. Subclasses report
 * progress through CompletionRatio, BestCompletionRatio and IsComplete, and implement the OnLoad,
 * OnSave and OnComplete hooks. Complete runs OnComplete and then Save, shows the completion
 * messages, deactivates the object and raises OnChallengeComplete. While enabled, Update can show
 * a one-off tip after a delay if the player has never made progress. A challenge whose rewardStars
 * is zero or less never reports itself as new, always reports itself as finalised, and never
 * writes either flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Challenge : MonoBehaviour, IObjective
{
	/// <summary>
	/// Checked by HasBasicRequirements: the player must hold at least this rank and have every
	/// listed item equipped; if missions are listed, the current mission must be one of them.
	/// </summary>
	[Serializable]
	public class BaseRequirements
	{
		public int rank;

		public Item[] items;

		public Mission[] missions;
	}

	[Serializable]
	public class MultiplayerRequirements
	{
		public float startTime;

		public float activeDuration;

		public bool failOnComplete;
	}

	/// <summary>
	/// Filters that gate the tip in Update. An empty category list, a false isBurning or a null
	/// material places no condition. A displayAfterTime of zero or less disables the tip.
	/// </summary>
	[Serializable]
	public class TipMessages
	{
		public string[] playerCategories;

		public bool isBurning;

		public PhysicsMaterial2D lastContactMaterial;

		public float displayAfterTime;

		public List<CommentMessage> messages = new List<CommentMessage>();
	}

	public string description;

	public string iconName;

	public int rewardStars = 1;

	public BaseRequirements baseRequirements;

	public MultiplayerRequirements multiplayerRequirements;

	public List<Modifier> modifiers = new List<Modifier>();

	public List<CommentMessage> completionMessages = new List<CommentMessage>();

	public TipMessages tipMessages;

	/// <summary>
	/// Raised at the end of Complete, after the GameObject has been deactivated.
	/// </summary>
	public Action<Challenge> OnChallengeComplete;

	public Action<Challenge> OnChallengeIncrement;

	/// <summary>
	/// Armed in OnEnable and cleared the first time the tip conditions hold, whether or not any
	/// message was shown.
	/// </summary>
	private bool m_isAwaitingTip;

	/// <summary>
	/// Absolute Time.time deadline, not a duration.
	/// </summary>
	private float m_tipDisplayTime;

	public ChallengeManager Manager
	{
		get;
		set;
	}

	public string IconName
	{
		get
		{
			return iconName;
		}
	}

	public virtual string Description
	{
		get
		{
			return GUIUtils.GetTermTranslation(description);
		}
	}

	public int Score
	{
		get
		{
			return 0;
		}
	}

	public LeaderboardUnits ScoreUnits
	{
		get
		{
			return LeaderboardUnits.Point;
		}
	}

	public int RewardStars
	{
		get
		{
			return rewardStars;
		}
	}

	public Reward Reward
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// With rewardStars of zero or less the getter returns false and the setter does nothing, so no
	/// save data is touched.
	/// </summary>
	public bool IsNew
	{
		get
		{
			return (rewardStars <= 0) ? false : SaveGameManager.GetChallengeIsNew(base.name);
		}
		set
		{
			if (rewardStars > 0)
			{
				SaveGameManager.SetChallengeIsNew(base.name, value);
			}
		}
	}

	/// <summary>
	/// The opposite default to IsNew: a challenge with no reward stars reads as already finalised.
	/// </summary>
	public bool IsFinalised
	{
		get
		{
			return (rewardStars <= 0) ? true : SaveGameManager.GetChallengeIsFinalised(base.name);
		}
		set
		{
			if (rewardStars > 0)
			{
				SaveGameManager.SetChallengeIsFinalised(base.name, value);
			}
		}
	}

	/// <summary>
	/// The GameObject name is the key for all of this challenge's save data, so renaming the object
	/// separates it from its stored progress.
	/// </summary>
	public string UniqueId
	{
		get
		{
			return base.name;
		}
	}

	public abstract float CompletionRatio
	{
		get;
	}

	public abstract float BestCompletionRatio
	{
		get;
	}

	public abstract bool IsComplete
	{
		get;
	}

	/// <summary>
	/// An empty items or missions array skips that check.
	/// </summary>
	public virtual bool HasBasicRequirements
	{
		get
		{
			if (RankManager.Instance.CurrentRank < baseRequirements.rank)
			{
				return false;
			}
			if (baseRequirements.items.Length > 0)
			{
				Item[] items = baseRequirements.items;
				foreach (Item item in items)
				{
					if (!ItemManager.Instance.IsItemEquipped(item))
					{
						return false;
					}
				}
			}
			if (baseRequirements.missions.Length > 0)
			{
				Mission[] missions = baseRequirements.missions;
				foreach (Mission mission in missions)
				{
					// The mission check is the last one, so returning on the first matching
					// MissionId is correct only because rank and items have already passed.
					if (Mission.Instance.MissionId == mission.MissionId)
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
	}

	protected Challenge()
	{
	}

	public void DeleteSaveGameState()
	{
		SaveGameManager.DeleteProperty(base.name);
	}

	public void Load()
	{
		OnLoad();
	}

	public void Save()
	{
		// Saving clears the new flag, so any recorded progress marks the challenge as seen.
		IsNew = false;
		OnSave();
	}

	protected abstract void OnComplete();

	protected abstract void OnLoad();

	protected abstract void OnSave();

	/// <summary>
	/// OnComplete must run before Save so that the full progress values are written. Deactivating
	/// the object triggers OnDisable, which unsubscribes subclass handlers before
	/// OnChallengeComplete fires.
	/// </summary>
	public virtual void Complete()
	{
		OnComplete();
		Save();
		completionMessages.ForEach(delegate(CommentMessage m)
		{
			CommentManager.Instance.ShowMessage(m, 0f);
		});
		if (base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(false);
		}
		if (OnChallengeComplete != null)
		{
			OnChallengeComplete(this);
		}
		// Sends the untranslated description term as a "CHALLENGE" analytics event.
		Yodo1SDKManager.EventWithJson("CHALLENGE", description);
	}

	/// <summary>
	/// Instantiates each modifier under this challenge's transform, so the modifiers follow the
	/// challenge's active state.
	/// </summary>
	protected virtual void Awake()
	{
		foreach (Modifier modifier in modifiers)
		{
			TransformUtils.Instantiate(modifier, base.transform, true, false);
		}
	}

	/// <summary>
	/// The tip is re-armed on every enable. For example, displayAfterTime 5 enabled at Time.time 12
	/// allows the tip from 17 onward.
	/// </summary>
	protected virtual void OnEnable()
	{
		m_isAwaitingTip = tipMessages.displayAfterTime > 0f;
		if (m_isAwaitingTip)
		{
			m_tipDisplayTime = Time.time + tipMessages.displayAfterTime;
		}
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void Update()
	{
		// Requires the deadline to have passed, a player to exist, and the player to match the
		// listed category, burning state and last ground contact material wherever those filters
		// are set.
		if (m_isAwaitingTip && Time.time >= m_tipDisplayTime && (bool)Player.Instance && (tipMessages.playerCategories.Length <= 0 || ListUtils.Contains(tipMessages.playerCategories, Player.Instance.category)) && (!tipMessages.isBurning || Player.Instance.Actor.IsBurning) && (tipMessages.lastContactMaterial == null || tipMessages.lastContactMaterial == Player.Instance.Actor.LastGroundContactMaterial))
		{
			// Messages appear only if no progress was ever made. The flag is cleared either way,
			// so the check succeeds at most once per enable.
			if (BestCompletionRatio <= 0f)
			{
				tipMessages.messages.ForEach(delegate(CommentMessage m)
				{
					CommentManager.Instance.ShowMessage(m, 0f);
				});
			}
			m_isAwaitingTip = false;
		}
	}

	/// <summary>
	/// These helpers treat a null or empty requirement as matching anything.
	/// </summary>
	protected static bool CheckPlayerCategory(Player player, string requiredMountCategory)
	{
		if (string.IsNullOrEmpty(requiredMountCategory))
		{
			return true;
		}
		return player.Category == requiredMountCategory;
	}

	protected static bool CheckPlayerCategory(PlayerSkierMountTrigger mountTrigger, string requiredMountCategory)
	{
		if (string.IsNullOrEmpty(requiredMountCategory))
		{
			return true;
		}
		return mountTrigger.mountCategory == requiredMountCategory;
	}

	protected static bool CheckAttachmentCategory(Player player, string requiredAttachmentCategory)
	{
		if (string.IsNullOrEmpty(requiredAttachmentCategory))
		{
			return true;
		}
		return player.HasAttachment(requiredAttachmentCategory);
	}

	public override string ToString()
	{
		return Description;
	}
}
