using System;

/// <summary>
/// A versus point pickup.
/// </summary>
public class Collectable_Point : Collectable
{
	public static Action<Collectable_Point> OnCollectPoint;

	public override void Collect(Player player)
	{
		base.Collect(player);
		if (OnCollectPoint != null)
			OnCollectPoint(this);
	}
}
