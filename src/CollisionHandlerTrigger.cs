using UnityEngine;

/// <summary>
/// Marks a trigger collider made by CollisionHandler.CreateTrigger; actors entering or leaving it
/// report to the handler.
/// </summary>
public class CollisionHandlerTrigger : MonoBehaviour
{
	public CollisionHandler handler;
}
