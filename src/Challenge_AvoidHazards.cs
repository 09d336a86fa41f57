/*
 * Time challenge that adds each frame's delta time as progress while enabled. It calls ResetTime
 * when the player takes damage from a hazard whose category is listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Challenge_AvoidHazards : Challenge_Time
{
	public List<string> hazardCategories = new List<string>();

	private void OnHitHazard(Player player, Hazard hazard, bool wasDamageDone, bool wasPerformingTrick)
	{
		// Hits that deal no damage do not reset the time.
		if (wasDamageDone && hazardCategories.Contains(hazard.category))
		{
			ResetTime();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.HitHazard += OnHitHazard;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.HitHazard -= OnHitHazard;
	}

	protected override void Update()
	{
		base.Update();
		Increment(Time.deltaTime);
	}
}
