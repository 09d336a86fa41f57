using System;

/// <summary>
/// A coin pickup worth count coins.
/// </summary>
public class Collectable_Coin : Collectable
{
	public static Action<Collectable_Coin> Collected;

	public int count = 1;

	public override void Collect(Player player)
	{
		base.Collect(player);
		if (Collected != null)
			Collected(this);
	}
}
