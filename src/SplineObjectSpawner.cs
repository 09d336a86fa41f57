using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles drawing object along a spline.
/// </summary>
[RequireComponent(typeof(Spline))]
public class SplineObjectSpawner : MonoBehaviour
{
	/// <summary>
	/// Floors every gap, so a zero or negative random separation cannot stall the placement loop.
	/// </summary>
	private const float MinSeparation = 1f;


	#region Serialized Data
	public SplineObject[] objects;
	public int previewRandomSeed = 0;

	/// <summary>A range between which to select the first object between this x position and 0.</summary>
	public FloatRange initialSpawnX;
	#endregion

	private List<SplineObject> m_instances = new List<SplineObject>();

	#region Public Methods
	/// <summary>
	/// Populates the spline with objects.
	/// </summary>
	public void SpawnObjects()
	{
		// Clears earlier instances first, so repeated calls replace the layout instead of stacking
		// it.
		DespawnObjects();

		if(objects.Length == 0)
			return;

		// Calculate the total number that will appear in the cycle.
		int totalNumberOfObjects = 0;
		foreach(SplineObject obj in objects)
		{
			totalNumberOfObjects += obj.occurances;
		}

		// Initialize the bag with all the possibilities
		List<SplineObject> bag = new List<SplineObject>(totalNumberOfObjects);
		// Bag draw: within each cycle every object appears exactly its occurances times, in
		// shuffled order.
		PopulateBag(bag);

		// Instantiate them.
		Spline s = GetComponent<Spline>();

		float xPos = 0;
		float maxXPos = s.Length;

		// Move onto the first object.
		xPos += Mathf.Max(MinSeparation, initialSpawnX.GetRandomValue());
		// Ends because each step adds at least MinSeparation. An object can land exactly at
		// Length.
		while(xPos <= maxXPos)
		{
			// Notice that we're getting at least a position slightly to the left-- this is so we can calculate a normal.
			Vector3 currentPos = s.GetWorldPos(xPos);
			Quaternion rotation = Quaternion.identity;

			// If this object wants to match rotation to the spline, calculate the normal.
			if(bag[0].matchSplineRotation)
			{
				Vector3 normal;

				GeometryUtils.CalculateNormal(s.GetWorldPos(Mathf.Max(0f, xPos - 1f)), currentPos, out normal);

				rotation = GeometryUtils.QuaternionFromUp(normal);
			}

			// Spawn
			SplineObject go = Pool.Spawn<SplineObject>(bag[0], currentPos, rotation);
			// An instance despawned by anything else removes itself from m_instances through this
			// handler.
			go.Despawned += OnInstanceDespawned;
			m_instances.Add(go);

			// Remove this entry from the bag.
			bag.RemoveAt(0);

			// Replenish bag if it's empty.
			if(bag.Count == 0)
				PopulateBag(bag);

			// Setup position for next instantiation.
			xPos += Mathf.Max(MinSeparation, bag[0].separation.GetRandomValue());
		}
	}

	/// <summary>
	/// Removes all objects spawned along this spline.
	/// </summary>
	public void DespawnObjects()
	{
		// Unsubscribes before despawning, so the handler cannot remove items from m_instances
		// while this loop enumerates it.
		foreach(SplineObject obj in m_instances)
		{
			obj.Despawned -= OnInstanceDespawned;
			Pool.Despawn<SplineObject>(obj);
		}
		m_instances.Clear();
	}
	#endregion


	#region Private Methods
	private void OnInstanceDespawned(SplineObject instance)
	{
		instance.Despawned -= OnInstanceDespawned;
		m_instances.Remove(instance);
	}

	/// <summary>
	/// Instantiates/populates the bag with things to draw.
	/// </summary>
	private void PopulateBag(List<SplineObject> bag)
	{
		foreach(SplineObject obj in objects)
		{
			for(int i = 0; i < obj.occurances; ++i)
			{
				bag.Add(obj);
			}
		}

		// Randomize the bag.
		ListUtils.Shuffle<SplineObject>(bag);
	}

	/// <summary>
	/// Every enable rebuilds the layout with fresh random gaps and order.
	/// </summary>
	private void OnEnable()
	{
		SpawnObjects();
	}

	private void OnDisable()
	{
		DespawnObjects();
	}
	#endregion
}
