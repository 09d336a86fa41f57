using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the mission's collectable chains along the run: a random chain every chainSpacing metres
/// from firstChainDistance on, queued in the game spawn layer as the player nears it.
/// </summary>
public class CollectableManager : Singleton<CollectableManager>
{
	public float firstChainDistance = 100;
	public FloatRange chainSpacing = new FloatRange(150, 300);
	public float queueAheadDistance = 200;

	private List<CollectableChain> m_chainPrefabs = new List<CollectableChain>();
	private float m_nextChainDistance;

	public void Clear()
	{
		m_chainPrefabs.Clear();
	}

	public void AddChainPrefabs(List<CollectableChain> chainPrefabs)
	{
		m_chainPrefabs.AddRange(chainPrefabs);
	}

	private void OnMissionStarted(Mission mission)
	{
		m_nextChainDistance = firstChainDistance;
	}

	protected override void Awake()
	{
		base.Awake();
		Mission.MissionStarted += OnMissionStarted;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Mission.MissionStarted -= OnMissionStarted;
	}

	void Update()
	{
		if (!Mission.Instance || !Mission.Instance.IsRunning || m_chainPrefabs.Count == 0)
			return;

		if (Mission.Instance.CurrentDistance + queueAheadDistance >= m_nextChainDistance)
		{
			CollectableChain chain = m_chainPrefabs[Random.Range(0, m_chainPrefabs.Count)];
			SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(chain.gameObject, SpawnManager.SpawnFlags.None, m_nextChainDistance);
			m_nextChainDistance += chainSpacing.GetRandomValue();
		}
	}
}
