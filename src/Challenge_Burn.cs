/*
 * Counts burn events for the listed player categories; an empty list accepts any category. In
 * chain mode, a landing starts a timer, and if no burn follows within breakChainOnGroundTime
 * seconds, the count is reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Challenge_Burn : Challenge_Count
{
	[Serializable]
	public class BurnRequirements
	{
		public bool chain;

		public float breakChainOnGroundTime = 0.5f;

		public List<string> playerCategories = new List<string>();
	}

	public BurnRequirements burnRequirements;

	/// <summary>
	/// Only cleared by a burn or by OnEnable, so after the deadline FixedUpdate resets the count on
	/// every step until the next burn. Example: a landing at 10 with 0.5 resets the count from 10.5
	/// onward.
	/// </summary>
	private bool m_hasRecentlyLanded;

	private float m_landedTime;

	private void OnLanded(Player player)
	{
		m_hasRecentlyLanded = true;
		m_landedTime = Time.time;
	}

	protected void OnBurned(Player player)
	{
		if (burnRequirements.playerCategories.Count <= 0 || burnRequirements.playerCategories.Contains(player.Category))
		{
			// A burn cancels the pending landing timer, which keeps the chain alive.
			m_hasRecentlyLanded = false;
			m_landedTime = 0f;
			IncrementCount(1);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_hasRecentlyLanded = false;
		m_landedTime = 0f;
		Player.Burned += OnBurned;
		Player.Landed += OnLanded;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.Burned -= OnBurned;
		Player.Landed -= OnLanded;
	}

	protected void FixedUpdate()
	{
		if (!IsComplete && m_hasRecentlyLanded && burnRequirements.chain && Time.time >= m_landedTime + burnRequirements.breakChainOnGroundTime)
		{
			ResetCount();
		}
	}
}
