/*
 * Publishes itself through the static Instance while enabled and clears it when disabled. It also
 * names a default player resource and a model flag.
 */
using UnityEngine;
using Prime31;

public class Item_Equipment : Item
{
	public static Item_Equipment Instance;

	[Tooltip("The resource found in Resources/Common/Players/ that gives the default player when not mounted")]
	public string playerReferenceName;
	public string modelBooleanName = "ski";

	protected override void OnEnable()
	{
		base.OnEnable();
		Instance = this;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Instance = null;
	}
}
