/*
 * Each frame, copies the main camera's projection and rotation to this camera, and mirrors the
 * main camera's culling flip only while this camera renders.
 */
using UnityEngine;

public class SkyDomeCamera : MonoBehaviour 
{
	private Camera m_camera;
	
	
	
	private void OnPreRender()
	{
		GL.invertCulling = MainCamera.Instance.RevertBackfacing;
	}


	private void OnPostRender()
	{
		// GL.invertCulling is global, so resetting it stops the flip affecting cameras that render
		// later.
		GL.invertCulling = false;
	}

	private void LateUpdate()
	{
		var mainCamera = MainCamera.Instance.GetComponent<Camera>();
		m_camera.projectionMatrix = mainCamera.projectionMatrix;
		// Position is not copied, so the dome stays at this camera's own position.
		m_camera.transform.rotation = mainCamera.transform.rotation;	
	}
	
	private void Awake()
	{
		m_camera = GetComponent<Camera>();			
	}
}
