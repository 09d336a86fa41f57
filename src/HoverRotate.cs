using UnityEngine;

/// <summary>
/// Sways its object's rotation about the one it had when enabled; MagnitudeScale scales the sway.
/// </summary>
public class HoverRotate : MonoBehaviour
{
	// Largest turn each way, in degrees.
	public Vector3 angles = new Vector3(0f, 0f, 3f);
	public float period = 3f;

	private float m_magnitudeScale = 1f;
	private Quaternion m_baseRotation;
	private float m_time;

	public float MagnitudeScale
	{
		get { return m_magnitudeScale; }
		set { m_magnitudeScale = value; }
	}

	private void OnEnable()
	{
		m_baseRotation = transform.localRotation;
		m_time = 0f;
	}

	private void Update()
	{
		m_time += Time.unscaledDeltaTime;
		transform.localRotation = m_baseRotation * Quaternion.Euler(angles * (m_magnitudeScale * Mathf.Sin(m_time * 2f * Mathf.PI / period)));
	}
}
