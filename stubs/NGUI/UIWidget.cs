// Stands in for NGUI's UIWidget: the base of every drawn UI element (colour, size, depth, visibility).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	// The panel that draws this widget, looked up again after a reparent
	UIPanel m_panel;
	bool m_panelFound;
	// Visibility as of the last Invalidate
	bool m_isVisible;

	// The colour's alpha
	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// Local rectangle (left, bottom, right, top) around the centre
	public Vector4 drawingDimensions
	{
		get { return new Vector4(-width * 0.5f, -height * 0.5f, width * 0.5f, height * 0.5f); }
	}

	public bool isVisible
	{
		get { return m_isVisible; }
	}

	public void ParentHasChanged()
	{
		m_panelFound = false;
	}

	// Works out visibility now: enabled, active and not faded out with its panel
	public void Invalidate(bool includeChildren)
	{
		if (!m_panelFound)
		{
			m_panel = null;
			for (Transform t = transform; t != null && m_panel == null; t = t.parent)
				m_panel = t.GetComponent<UIPanel>();
			m_panelFound = true;
		}
		float finalAlpha = (m_panel != null) ? alpha * m_panel.alpha : alpha;
		m_isVisible = enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f;
		if (includeChildren)
		{
			foreach (UIWidget child in GetComponentsInChildren<UIWidget>())
			{
				if (child != this)
					child.Invalidate(false);
			}
		}
	}

	void Update()
	{
		Invalidate(false);
	}
}
