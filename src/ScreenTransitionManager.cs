using UnityEngine;

/// <summary>
/// Covers the whole view between levels: FadeOut brings a named cover in over fadeOutDuration and
/// then calls back; FadeIn takes the cover away again. Real time, so it runs while paused.
/// </summary>
public class ScreenTransitionManager : Singleton<ScreenTransitionManager>
{
	[System.Serializable]
	public class Transition
	{
		public string name;
		// Full-screen widget faded in as the cover.
		public UIWidget cover;
	}

	// The first is used when no name is given or the name is unknown.
	public Transition[] transitions = new Transition[0];
	public float fadeOutDuration = 0.5f;
	public float fadeInDuration = 0.5f;

	private UIWidget m_cover;
	private float m_fromAlpha;
	private float m_toAlpha;
	private float m_duration;
	private float m_time;
	private System.Action m_onFadedOut;

	public bool IsRunning { get; private set; }

	public void FadeOut(System.Action onFadedOut, string transitionName = null)
	{
		Transition transition = System.Array.Find(transitions, t => t.name == transitionName);
		m_cover = (transition != null ? transition : transitions[0]).cover;
		m_cover.gameObject.SetActive(true);
		m_onFadedOut = onFadedOut;
		StartFade(m_cover.alpha, 1f, fadeOutDuration);
	}

	// A cover already gone, or already fading in, is left as it is.
	public void FadeIn()
	{
		if (m_cover && m_cover.gameObject.activeSelf && (!IsRunning || m_toAlpha > 0f))
		{
			m_onFadedOut = null;
			StartFade(m_cover.alpha, 0f, fadeInDuration);
		}
	}

	private void StartFade(float fromAlpha, float toAlpha, float duration)
	{
		m_fromAlpha = fromAlpha;
		m_toAlpha = toAlpha;
		m_duration = duration;
		m_time = 0f;
		IsRunning = true;
	}

	private void Update()
	{
		if (!IsRunning)
		{
			return;
		}

		m_time += Time.unscaledDeltaTime;
		m_cover.alpha = Mathf.Lerp(m_fromAlpha, m_toAlpha, m_duration > 0f ? m_time / m_duration : 1f);
		if (m_time < m_duration)
		{
			return;
		}

		IsRunning = false;
		if (m_toAlpha <= 0f)
		{
			m_cover.gameObject.SetActive(false);
		}
		else if (m_onFadedOut != null)
		{
			// Cleared first, so the callback may start another fade.
			System.Action onFadedOut = m_onFadedOut;
			m_onFadedOut = null;
			onFadedOut();
		}
	}
}
