using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The active instances of one prefab under one parent, in spawn order. Despawned instances are
/// deactivated and reused by later spawns; init runs once on each newly created instance.
/// </summary>
public class PoolList<T> : List<T> where T : Component
{
	private T m_prefab;
	private Transform m_parent;
	private int m_maxCount;
	private Action<T> m_init;
	private Stack<T> m_free = new Stack<T>();

	public PoolList(T prefab, Transform parent, int maxCount, Action<T> init)
	{
		m_prefab = prefab;
		m_parent = parent;
		m_maxCount = maxCount;
		m_init = init;
	}

	/// <summary>
	/// True once maxCount instances are active; Spawn still creates more beyond it.
	/// </summary>
	public bool IsFull
	{
		get { return Count >= m_maxCount; }
	}

	public T Spawn()
	{
		T instance;
		if (m_free.Count > 0)
		{
			instance = m_free.Pop();
		}
		else
		{
			instance = (T)UnityEngine.Object.Instantiate(m_prefab);
			instance.transform.parent = m_parent;
			if (m_init != null)
			{
				m_init(instance);
			}
		}
		instance.gameObject.SetActive(true);
		Add(instance);
		return instance;
	}

	public void Despawn(T instance)
	{
		if (Remove(instance))
		{
			instance.gameObject.SetActive(false);
			m_free.Push(instance);
		}
	}

	public void DespawnAll()
	{
		while (Count > 0)
		{
			Despawn(this[Count - 1]);
		}
	}
}
