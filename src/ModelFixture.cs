using UnityEngine;

/// <summary>
/// Toggles the active state of objects based on model events enable/disable events
/// </summary>
[ExecuteInEditMode]
public class ModelFixture : MonoBehaviour
{
    /// <summary>
    /// The objects to toggle. All objects toggle at once when an event occurs.
    /// </summary>
    public GameObject[] objects;

    /// <summary>
    /// Name of the event to catch to enable the objects
    /// </summary>
    public string enableEventName = "coal_enable";

    /// <summary>
    /// Name of the event to catch to disable the objects
    /// </summary>
    public string disableEventName = "coal_disable";

    /// <summary>
    /// The enabled state of the objects upon creation.
    /// </summary>
    public bool startEnabled;

    /// <summary>
    /// Names are compared exactly; one event cannot both enable and disable, and enable is checked
    /// first.
    /// </summary>
    void OnModelEvent (ModelMesh.ModelEvent ev)
    {
        if (ev.name == enableEventName)
        {
            ListUtils.ForEach(objects, o => o.SetActive(true));
        }
        else if (ev.name == disableEventName)
        {
            ListUtils.ForEach(objects, o => o.SetActive(false));
        }
    }

    void OnEnable ()
    {
        // Each enable resets every object to startEnabled, whatever state earlier events left them
        // in.
        ListUtils.ForEach(objects, o => o.SetActive(startEnabled));
    }
}
