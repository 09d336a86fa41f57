using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a Model by spawning its mesh as a child. The mesh is swapped whenever model or its mesh
/// changes (a mesh arrives when its bundle links), and the animator parameters, look-at and
/// animating state set before are applied again to the new mesh.
/// </summary>
public class ModelRenderer : MonoBehaviour
{
	public Model model;

	public Action PreMeshChange;
	public Action PostMeshChange;

	private ModelMesh m_mesh;
	private ModelMesh m_meshPrefab;
	private bool m_isAnimating = true;
	private bool m_isLookAtEnabled = true;
	private Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
	private Dictionary<string, float> m_floats = new Dictionary<string, float>();
	private Dictionary<string, int> m_integers = new Dictionary<string, int>();

	public ModelMesh Mesh
	{
		get { return m_mesh; }
	}

	/// <summary>
	/// World bounds of every renderer in the mesh; a point at the pivot when there is no mesh.
	/// </summary>
	public Bounds Bounds
	{
		get
		{
			Bounds bounds = new Bounds(transform.position, Vector3.zero);
			if (m_mesh)
			{
				foreach (Renderer meshRenderer in m_mesh.GetComponentsInChildren<Renderer>())
				{
					bounds.Encapsulate(meshRenderer.bounds);
				}
			}
			return bounds;
		}
	}

	private Animator MeshAnimator
	{
		get { return m_mesh ? m_mesh.Animator : null; }
	}

	public Transform FindNode(string nodeName, bool recursive = true)
	{
		return m_mesh ? m_mesh.FindNode(nodeName, recursive) : null;
	}

	public void SetBool(string parameter, bool value)
	{
		m_bools[parameter] = value;
		if (MeshAnimator)
		{
			MeshAnimator.SetBool(parameter, value);
		}
	}

	public void SetFloat(string parameter, float value)
	{
		m_floats[parameter] = value;
		if (MeshAnimator)
		{
			MeshAnimator.SetFloat(parameter, value);
		}
	}

	public void SetInteger(string parameter, int value)
	{
		m_integers[parameter] = value;
		if (MeshAnimator)
		{
			MeshAnimator.SetInteger(parameter, value);
		}
	}

	public void StopAnimating()
	{
		m_isAnimating = false;
		ApplyState();
	}

	public void ResumeAnimating()
	{
		m_isAnimating = true;
		ApplyState();
	}

	public void SetLookAtEnabled(bool value)
	{
		m_isLookAtEnabled = value;
		ApplyState();
	}

	/// <summary>
	/// Each event goes to every OnModelEvent receiver on this object and below, mesh included.
	/// </summary>
	public void SendEvents(params ModelMesh.ModelEvent[] modelEvents)
	{
		foreach (ModelMesh.ModelEvent modelEvent in modelEvents)
		{
			BroadcastMessage("OnModelEvent", modelEvent, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void ApplyState()
	{
		if (!m_mesh)
		{
			return;
		}

		if (MeshAnimator)
		{
			MeshAnimator.enabled = m_isAnimating;
		}

		foreach (ModelLookNode lookNode in m_mesh.GetComponentsInChildren<ModelLookNode>(true))
		{
			lookNode.IsLookAtEnabled = m_isLookAtEnabled;
		}
	}

	private void UpdateMesh()
	{
		ModelMesh meshPrefab = model ? model.mesh : null;
		if (meshPrefab == m_meshPrefab)
		{
			return;
		}

		if (PreMeshChange != null)
		{
			PreMeshChange();
		}

		if (m_mesh)
		{
			Destroy(m_mesh.gameObject);
			m_mesh = null;
		}

		m_meshPrefab = meshPrefab;
		if (meshPrefab)
		{
			m_mesh = TransformUtils.Instantiate(meshPrefab, transform);
			TransformUtils.SetLayerRecursively(m_mesh.transform, gameObject.layer);
			m_mesh.transform.localScale = Vector3.one;

			// A new Animator starts from its defaults, so every parameter set so far is replayed.
			if (MeshAnimator)
			{
				foreach (KeyValuePair<string, bool> pair in m_bools) MeshAnimator.SetBool(pair.Key, pair.Value);
				foreach (KeyValuePair<string, float> pair in m_floats) MeshAnimator.SetFloat(pair.Key, pair.Value);
				foreach (KeyValuePair<string, int> pair in m_integers) MeshAnimator.SetInteger(pair.Key, pair.Value);
			}
			ApplyState();
		}

		if (PostMeshChange != null)
		{
			PostMeshChange();
		}
	}

	private void Awake()
	{
		UpdateMesh();
	}

	private void Update()
	{
		UpdateMesh();
	}
}
