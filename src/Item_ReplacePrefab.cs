/*
 * An item holding an old and a new prefab and a material with old and new texture names. Its
 * enable and disable hooks only call the base.
 */
using UnityEngine;
using Prime31;

public class Item_ReplacePrefab : Item
{
	public GameObject oldPrefab;
	public GameObject newPrefab;

	public string materialName;
	public string oldTextureName;
	public string newTextureName;

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}
}
