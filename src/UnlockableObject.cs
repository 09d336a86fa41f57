/*
 * On each enable, shows the unlocked object only if the required item is equipped, the object sits
 * at positive world x and a fresh random roll is within chance; otherwise shows any locked object.
 */
using UnityEngine;

public class UnlockableObject : MonoBehaviour
{
	#region Serialized Data
	public Item requiredItem;
	public GameObject unlockedObject;
	public GameObject lockedObject;
	public float chance = 0.5f;
	#endregion


	#region Private Methods
	private void Refresh()
	{
		bool unlocked = ItemManager.Instance && 
			        ItemManager.Instance.IsItemEquipped(requiredItem) && 
			        transform.position.x > 0f && // Mix in some locked objects! 
			        Random.value <= chance;

		unlockedObject.SetActive(unlocked);
		if(lockedObject)
			lockedObject.SetActive(unlocked == false);
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void OnDisable()
	{
	}
	#endregion
}
