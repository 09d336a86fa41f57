using UnityEngine;

/// <summary>
/// Stands in a scene for a prefab, which is instantiated under it the first time it is asked for.
/// </summary>
public class PrefabReference : MonoBehaviour
{
	public GameObject prefab;

	private GameObject m_instance;

	/// <summary>
	/// The component T of the instance, created at this node's origin on its layer.
	/// </summary>
	public T GetInstance<T>() where T : Component
	{
		if (!m_instance)
		{
			m_instance = TransformUtils.Instantiate(prefab, transform);
			m_instance.transform.localScale = Vector3.one;
			TransformUtils.SetLayerRecursively(m_instance.transform, gameObject.layer);
		}
		return m_instance.GetComponent<T>();
	}
}
