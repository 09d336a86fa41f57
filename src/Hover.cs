using UnityEngine;

/// <summary>
/// Bobs its object about where it was when enabled, and puts it back when disabled.
/// </summary>
public class Hover : MonoBehaviour
{
	public Vector3 amplitude = new Vector3(0f, 10f, 0f);
	public float period = 2f;

	private Vector3 m_basePosition;
	private float m_time;

	private void OnEnable()
	{
		m_basePosition = transform.localPosition;
		m_time = 0f;
	}

	private void OnDisable()
	{
		transform.localPosition = m_basePosition;
	}

	private void Update()
	{
		m_time += Time.unscaledDeltaTime;
		transform.localPosition = m_basePosition + amplitude * Mathf.Sin(m_time * 2f * Mathf.PI / period);
	}
}
