using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns queued prefabs on the ground at a distance from the mission start once the player comes
/// within spawnAheadDistance of it, and despawns them when they fall despawnBehindDistance behind.
/// One manager per layer, made on first use.
/// </summary>
public class SpawnManager : MonoBehaviour
{
	// How a queued object is placed; objects are put on the ground.
	public enum SpawnFlags
	{
		None
	}

	private class Entry
	{
		public GameObject prefab;
		public float distance;
		public GameObject instance;
	}

	public float spawnAheadDistance = 100;
	public float despawnBehindDistance = 100;

	private static Dictionary<SpawnLayer, SpawnManager> s_instances = new Dictionary<SpawnLayer, SpawnManager>();

	private List<Entry> m_entries = new List<Entry>();

	public static SpawnManager GetInstance(SpawnLayer layer)
	{
		SpawnManager manager;
		if (!s_instances.TryGetValue(layer, out manager) || !manager)
		{
			manager = new GameObject("SpawnManager_" + layer).AddComponent<SpawnManager>();
			s_instances[layer] = manager;
		}
		return manager;
	}

	public void QueueSpawn(GameObject prefab, SpawnFlags flags, float distance)
	{
		m_entries.Add(new Entry() { prefab = prefab, distance = distance });
	}

	/// <summary>
	/// Drops everything queued and despawns everything spawned.
	/// </summary>
	public void Clear()
	{
		foreach (Entry entry in m_entries)
		{
			if (entry.instance)
				Pool.Despawn(entry.instance);
		}
		m_entries.Clear();
	}

	void Update()
	{
		if (!Mission.Instance || !Mission.Instance.IsRunning)
			return;

		float distance = Mission.Instance.CurrentDistance;
		for (int i = 0; i < m_entries.Count; )
		{
			Entry entry = m_entries[i];
			if (entry.distance < distance - despawnBehindDistance)
			{
				// Passed: gone for this run.
				if (entry.instance)
					Pool.Despawn(entry.instance);
				m_entries.RemoveAt(i);
				continue;
			}

			if (!entry.instance && entry.distance <= distance + spawnAheadDistance)
			{
				Vector3 position = new Vector3(Mission.Instance.StartPos.x + entry.distance, 0, 0);
				Singleton<PhysicsManager>.Instance.GetGroundHeight(position.x, ref position.y);
				entry.instance = Pool.Spawn(entry.prefab, position, Quaternion.identity);
			}
			i++;
		}
	}
}
