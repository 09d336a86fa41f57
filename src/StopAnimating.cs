/*
 * Each time it is enabled, stops the model's animation through a zero-delay Invoke.
 */
using UnityEngine;

public class StopAnimating : MonoBehaviour 
{
    public ModelRenderer model;
	
	private void OnEnable() { Invoke("Stop", 0f); }
	private void OnDisable() { CancelInvoke(); }

	private void Stop() { model.StopAnimating(); }
}
