using System;

/// <summary>
/// A token pickup worth count tokens.
/// </summary>
public class Collectable_Token : Collectable
{
	public static Action<Collectable_Token> Collected;

	public int count = 1;

	public override void Collect(Player player)
	{
		base.Collect(player);
		if (Collected != null)
			Collected(this);
	}
}
