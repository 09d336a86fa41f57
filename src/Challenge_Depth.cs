/*
 * Each physics step, reads the player's last water depth while the player passes the category,
 * attachment and frozen filters; otherwise the current depth is zeroed. A new best depth either
 * completes the challenge once it reaches the required depth or is saved, floored to an integer.
 * With resetOnMount set, mounting also zeroes the current depth.
 */
using System;
using UnityEngine;

public class Challenge_Depth : Challenge
{
	[Serializable]
	public class DepthRequirements
	{
		public int depth = 10;

		public string playerCategory;

		public string attachmentCategory;

		public bool frozen;

		public bool resetOnMount;
	}

	public DepthRequirements depthRequirements;

	private float m_currentDepth;

	private float m_bestDepth;

	public override string Description
	{
		get
		{
			string termTranslation = base.Description;
			// Formats the required depth in only when the translated text contains a placeholder.
			if (termTranslation.Contains("{0}"))
			{
				return string.Format(termTranslation, depthRequirements.depth);
			}
			return termTranslation;
		}
	}

	public override float CompletionRatio
	{
		get
		{
			return m_currentDepth / (float)depthRequirements.depth;
		}
	}

	public override float BestCompletionRatio
	{
		get
		{
			return m_bestDepth / (float)depthRequirements.depth;
		}
	}

	public override bool IsComplete
	{
		get
		{
			// The saved value is floored, so a best of 9.7 is stored as 9 and counts toward a
			// depth of 10 only once 10 is reached.
			return SaveGameManager.GetProperty(base.name) >= depthRequirements.depth;
		}
	}

	protected override void OnComplete()
	{
		m_currentDepth = depthRequirements.depth;
	}

	protected override void OnLoad()
	{
		m_bestDepth = SaveGameManager.GetProperty(base.name);
		// The current depth starts at the saved best, so CompletionRatio shows the best value
		// until the next physics step.
		m_currentDepth = m_bestDepth;
	}

	protected override void OnSave()
	{
		SaveGameManager.SetProperty(base.name, Mathf.FloorToInt(m_bestDepth));
	}

	private void OnMount(Player previousPlayer, Player mountedPlayer, Actor sourceActor, bool wasDamageDone)
	{
		m_currentDepth = 0f;
	}

	private void UpdateDepth()
	{
		m_currentDepth = Player.Instance.Actor.LastWaterDepth;
		// Only a new best triggers Save or Complete; shallower readings change the current depth
		// alone.
		if (m_currentDepth > m_bestDepth)
		{
			m_bestDepth = m_currentDepth;
			if (m_bestDepth >= (float)depthRequirements.depth)
			{
				Complete();
			}
			else
			{
				Save();
			}
		}
	}

	protected virtual void FixedUpdate()
	{
		Player instance = Player.Instance;
		// The frozen filter requires the player object to be a Player_Frozen.
		if ((bool)instance && Challenge.CheckPlayerCategory(instance, depthRequirements.playerCategory) && Challenge.CheckAttachmentCategory(instance, depthRequirements.attachmentCategory) && (!depthRequirements.frozen || instance is Player_Frozen))
		{
			UpdateDepth();
		}
		else
		{
			m_currentDepth = 0f;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Subscribed only when resetOnMount is set, matching the condition in OnDisable.
		if (depthRequirements.resetOnMount)
		{
			Player.Mounted += OnMount;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (depthRequirements.resetOnMount)
		{
			Player.Mounted -= OnMount;
		}
	}
}
