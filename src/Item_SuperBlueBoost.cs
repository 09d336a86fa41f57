/*
 * When created, ignites the player at the SuperBlue level. It is usable only before any distance
 * is covered, and its progress is the flame ratio while that level lasts.
 */
using UnityEngine;

public class Item_SuperBlueBoost : Item_Booster
{
	public override bool CanUse
	{
		get
		{
			return base.CanUse && !(Mission.Instance.CurrentDistance > 0);
		}
	}

	public override float CurrentProgress
	{
		get
		{
			if (Player.Instance && Player.Instance.IgnitionLevel == FlamePowerup.Level.SuperBlue)
			{
				return Player.Instance.FlamePowerup.FlameRatio;
			}
			else
			{
				return 0.0f;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Player.Instance.Ignite(FlamePowerup.Level.SuperBlue);
	}
}
