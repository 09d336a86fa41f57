// Stands in for NGUI's UITweener: a component that plays a value from 0 to 1 over duration real seconds, once, looped or back and forth.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Style style;
	public float duration = 1f;

	float m_factor;
	float m_direction = 1f;

	// Gets or adds the tweener on go and plays it from the start
	public static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.m_factor = 0f;
		tween.m_direction = 1f;
		tween.enabled = true;
		return tween;
	}

	// Shows the tween at factor (0 start, 1 end)
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	void Update()
	{
		m_factor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * m_direction;
		if (style == Style.Once && m_factor >= 1f)
		{
			Sample(1f, true);
			enabled = false;
			return;
		}
		if (style == Style.Loop && m_factor > 1f)
			m_factor -= Mathf.Floor(m_factor);
		else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
		{
			// Bounces off the end it ran past
			m_factor = (m_factor > 1f) ? 2f - m_factor : -m_factor;
			m_factor = Mathf.Clamp01(m_factor);
			m_direction = -m_direction;
		}
		Sample(m_factor, false);
	}
}
