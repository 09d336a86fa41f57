using System;
using UnityEngine;

/// <summary>
/// The spawned mesh of a Model. ModelRenderer instantiates it as a child and drives its Animator.
/// </summary>
public class ModelMesh : MonoBehaviour
{
	/// <summary>
	/// A named event sent through ModelRenderer.SendEvents to every OnModelEvent receiver.
	/// </summary>
	[Serializable]
	public class ModelEvent
	{
		public string name;
	}

	private VOSource m_vo;
	private Animator m_animator;
	private ModelAnimEventHandler m_animEventHandler;

	public VOSource VO
	{
		get { return m_vo; }
	}

	public Animator Animator
	{
		get { return m_animator; }
	}

	/// <summary>
	/// Added on the Animator's object, since animation events are delivered there.
	/// </summary>
	public ModelAnimEventHandler AnimEventHandler
	{
		get { return m_animEventHandler; }
	}

	/// <summary>
	/// Finds a node by exact name below the mesh root; without recursive only direct children are
	/// searched. Returns null when nothing matches.
	/// </summary>
	public Transform FindNode(string nodeName, bool recursive = true)
	{
		return FindNode(transform, nodeName, recursive);
	}

	private static Transform FindNode(Transform parent, string nodeName, bool recursive)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == nodeName)
			{
				return child;
			}
			Transform found = recursive ? FindNode(child, nodeName, true) : null;
			if (found)
			{
				return found;
			}
		}
		return null;
	}

	private void Awake()
	{
		m_vo = GetComponentInChildren<VOSource>();
		m_animator = GetComponentInChildren<Animator>();

		GameObject eventObject = m_animator ? m_animator.gameObject : gameObject;
		m_animEventHandler = eventObject.GetComponent<ModelAnimEventHandler>();
		if (!m_animEventHandler)
		{
			m_animEventHandler = eventObject.AddComponent<ModelAnimEventHandler>();
		}
	}
}
