/*
 * Copies the widget's alpha into the "_Alpha" float of this renderer's shared material, in edit
 * mode too, writing it only when the alpha changes.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class GUICopyWidgetAlpha : MonoBehaviour
{
	public UIWidget widget;

	private Material m_material;
	private float m_lastAlpha = -1.0f;

	private void Awake()
	{
		Renderer renderer = GetComponent<Renderer>();
		m_material = renderer.sharedMaterial;
	}

	private void OnEnable()
	{
		m_lastAlpha = -1;
	}

	private void LateUpdate()
	{
		if (m_lastAlpha != widget.alpha)
		{
			m_lastAlpha = widget.alpha;
			m_material.SetFloat("_Alpha", m_lastAlpha);
		}
	}
}
