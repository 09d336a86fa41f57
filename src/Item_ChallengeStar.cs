/*
 * A challenge star item with an index that is never unlocked.
 */
using UnityEngine;
using Prime31;

public class Item_ChallengeStar : Item
{
	public int index;

	public override bool Unlocked
	{
		get
		{
			return false;
		}
	}
}
