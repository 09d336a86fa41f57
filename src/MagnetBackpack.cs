using UnityEngine;

/// <summary>
/// Rides on the player's back and pulls coins within radius towards the player, faster as they
/// come closer.
/// </summary>
public class MagnetBackpack : MonoBehaviour
{
	private const float CoinSearchInterval = 0.25f;

	public Vector3 offset = new Vector3(-0.5f, 1f, 0f);
	public float radius = 15f;
	public float pullSpeed = 40f;

	private Collectable_Coin[] m_coins = new Collectable_Coin[0];
	private float m_nextCoinSearchTime;

	private void OnEnable()
	{
		m_nextCoinSearchTime = 0f;
	}

	private void LateUpdate()
	{
		Player player = Player.Instance;
		if (!player)
		{
			return;
		}

		transform.position = player.transform.TransformPoint(offset);
		transform.rotation = player.transform.rotation;

		if (Time.time >= m_nextCoinSearchTime)
		{
			m_coins = FindObjectsOfType<Collectable_Coin>();
			m_nextCoinSearchTime = Time.time + CoinSearchInterval;
		}

		Vector3 target = player.transform.position;
		foreach (Collectable_Coin coin in m_coins)
		{
			if (!coin || !coin.gameObject.activeInHierarchy)
			{
				continue;
			}

			// At the edge of the radius a coin moves at a tenth of pullSpeed, at the player at full speed.
			float distance = Vector3.Distance(coin.transform.position, target);
			if (distance <= radius)
			{
				float speed = pullSpeed * Mathf.Lerp(1f, 0.1f, distance / radius);
				coin.transform.position = Vector3.MoveTowards(coin.transform.position, target, speed * Time.deltaTime);
			}
		}
	}
}
