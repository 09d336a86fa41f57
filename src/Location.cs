using System;
using UnityEngine;

/// <summary>
/// A level's world, loaded by name from Locations/ and live one at a time in Instance. Holds the
/// level's spawn and camera settings, spawns its threat and names the prefab that replaces a
/// caught player.
/// </summary>
public class Location : MonoBehaviour
{
	[Serializable]
	public class SpawnSettings
	{
		public float playerSpawnHeightOffset;
		public GameObject bestDistanceSign;
	}

	[Serializable]
	public class EnvironmentSettings
	{
		public CameraSettings cameraSettings = new CameraSettings();
	}

	public static Location Instance;

	public SpawnSettings spawnSettings = new SpawnSettings();
	public EnvironmentSettings environmentSettings = new EnvironmentSettings();
	public Threat threatPrefab;
	public Player deadPlayerPrefab;

	private string m_locationName;
	private Threat m_threat;

	/// <summary>
	/// Replaces the current location at once, so Instance is the new one when this returns. The
	/// location already loaded under that name is kept.
	/// </summary>
	public static void Load(string locationName)
	{
		if (Instance && Instance.m_locationName == locationName)
			return;

		if (Instance)
			Instance.Unload();

		Location prefab = AssetManager.LoadAsset<Location>("Locations/" + locationName, true);
		Instance = Instantiate(prefab);
		Instance.m_locationName = locationName;
		AssetManager.UnloadAsset(prefab);
	}

	/// <summary>
	/// Builds the location again from its prefab for a fresh run: caught and spawned objects come
	/// back, and the threat and queued spawns of the last run go.
	/// </summary>
	public void Reload()
	{
		string locationName = m_locationName;
		Unload();
		SpawnManager.GetInstance(SpawnLayer.Game).Clear();
		Load(locationName);
	}

	/// <summary>
	/// Puts the threat on the ground at posX; an earlier threat of this location is removed first.
	/// </summary>
	public void SpawnThreat(float posX)
	{
		DespawnThreat();

		Vector3 position = new Vector3(posX, 0, 0);
		Singleton<PhysicsManager>.Instance.GetGroundHeight(posX, ref position.y);
		m_threat = Pool.Spawn<Threat>(threatPrefab, position, Quaternion.identity);
	}

	public Player GetDeadPlayerPrefab()
	{
		return deadPlayerPrefab;
	}

	private void DespawnThreat()
	{
		if (m_threat)
		{
			Pool.Despawn(m_threat.gameObject);
			m_threat = null;
		}
	}

	private void Unload()
	{
		DespawnThreat();
		if (Instance == this)
			Instance = null;
		Destroy(gameObject);
	}

	void Awake()
	{
		Instance = this;
	}
}
