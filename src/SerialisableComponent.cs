using UnityEngine;

/**
 * Provides a marker that should be attached to an enabled component that should be serialised.
 * Handles registration with the serialisation manager.
 */
public class SerialisableComponent : MonoBehaviour
{
    /// <summary>
    /// Stays false until Awake has run. Unity does not run Awake on an inactive object, such as one
    /// Deserialise creates.
    /// </summary>
    public bool IsInScene { get; set; }

    #region Lifecycle
    
    protected virtual void Awake()
    {
        IsInScene = true;
    }

    #endregion
}
