using UnityEngine;

/// <summary>
/// Hooks a particle system to a model event
/// </summary>
public class ModelEffectSpawner : MonoBehaviour
{
    /// <summary>
    /// Which particle prefab to spawn
    /// </summary>
    public GameObject effectPrefab;

    /// <summary>
    /// Name of the event to catch
    /// </summary>
    public string eventName = string.Empty;

    /// <summary>
    /// Spawns the effect at this object's position and rotation when the event name matches;
    /// nothing spawns without a prefab.
    /// </summary>
    void OnModelEvent (ModelMesh.ModelEvent ev)
    {
        if (ev.name == eventName && effectPrefab)
        {
            Pool.Spawn(effectPrefab, transform.position, transform.rotation);
        }
    }
}
