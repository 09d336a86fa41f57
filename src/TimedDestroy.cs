/*
 * Each time it is enabled, returns its GameObject to Pool after duration seconds; disabling
 * cancels the pending return.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour 
{
    public float duration = 1f;
	
	private void OnDurationElapsed() { Pool.Despawn(gameObject); }
	
	private void OnEnable() { Invoke("OnDurationElapsed", duration); }
	private void OnDisable() { CancelInvoke("OnDurationElapsed"); }
}
