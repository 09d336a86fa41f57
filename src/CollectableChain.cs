using System;
using UnityEngine;

/// <summary>
/// A group of pickups laid out under one object. Collecting the last of them raises
/// ChainCollected with the last pickup's category and the chain's.
/// </summary>
public class CollectableChain : MonoBehaviour
{
	public static Action<Player, string, string> ChainCollected;

	public string category;

	private int m_remaining;

	public void OnCollected(Player player, Collectable collectable)
	{
		m_remaining--;
		if (m_remaining == 0 && ChainCollected != null)
			ChainCollected(player, collectable.category, category);
	}

	void OnEnable()
	{
		// Every spawn brings the whole chain back.
		Collectable[] collectables = GetComponentsInChildren<Collectable>(true);
		foreach (Collectable collectable in collectables)
		{
			collectable.Chain = this;
			collectable.gameObject.SetActive(true);
		}
		m_remaining = collectables.Length;
	}
}
