using UnityEngine;

/// <summary>
/// Starts its particle systems emitting when enabled. Once emission stops (after
/// emissionDuration, or when told) the object is despawned after despawnDelay, when the last
/// particles have died away.
/// </summary>
public class FXEmissionController : MonoBehaviour
{
	// 0 keeps emitting until DisableEmissionAndDespawn.
	public float emissionDuration;
	public float despawnDelay = 2f;

	private float m_emissionEndTime;
	private float m_despawnTime;
	private bool m_isDespawning;

	private void OnEnable()
	{
		m_isDespawning = false;
		m_emissionEndTime = emissionDuration > 0f ? Time.unscaledTime + emissionDuration : float.MaxValue;
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.enableEmission = true;
			particles.Play();
		}
	}

	public void DisableEmissionAndDespawn()
	{
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			particles.enableEmission = false;
		}
		m_isDespawning = true;
		m_despawnTime = Time.unscaledTime + despawnDelay;
	}

	private void Update()
	{
		if (!m_isDespawning && Time.unscaledTime >= m_emissionEndTime)
		{
			DisableEmissionAndDespawn();
		}
		else if (m_isDespawning && Time.unscaledTime >= m_despawnTime)
		{
			m_isDespawning = false;
			Pool.Despawn(gameObject);
		}
	}
}
