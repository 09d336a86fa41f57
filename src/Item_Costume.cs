/*
 * An item that carries a costume image name.
 */
using UnityEngine;

public class Item_Costume : Item
{
	[Header("Costume")]
	public string imageName = string.Empty;
}
