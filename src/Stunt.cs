using UnityEngine;

/**
 * A stunt is a one-time effect triggered when wind achieves certain conditions, for example
 * Flinging the kart a certain distance or getting rolled in a bowling alley.
 */
public abstract class Stunt : MonoBehaviour
{
    /// <summary>
    /// Set by the code that owns the stunt.
    /// </summary>
    public StuntManager Manager { get; set; }

    /// <summary>
    /// Subclasses must handle enable and disable themselves.
    /// </summary>
    protected abstract void OnEnable();

    protected abstract void OnDisable();
    
    /// <summary>
    /// Does nothing by default.
    /// </summary>
    public virtual void OnReset() {}
}
