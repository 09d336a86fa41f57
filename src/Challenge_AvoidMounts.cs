/*
 * Adds frame time while a player with desiredCategory exists; otherwise it calls ResetTime every
 * frame.
 */
using UnityEngine;

public class Challenge_AvoidMounts : Challenge_Time
{
	public string desiredCategory = "skier";

	protected override void Update()
	{
		base.Update();
		if ((bool)Player.Instance && Player.Instance.Category == desiredCategory)
		{
			Increment(Time.deltaTime);
		}
		else
		{
			ResetTime();
		}
	}
}
