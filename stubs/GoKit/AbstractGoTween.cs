// Stands in for GoKit's AbstractGoTween: the clock of one tween (delay, duration, iterations, loop kind, callbacks).
using System;
using System.Collections;

public abstract class AbstractGoTween
{
	readonly float m_duration;
	protected readonly GoTweenConfig m_config;
	readonly GoTweenUtils.EaseFunc m_ease;
	float m_delay;
	float m_elapsed;
	bool m_started;

	protected AbstractGoTween(float duration, GoTweenConfig config)
	{
		m_duration = duration;
		m_config = config;
		m_delay = config.delay;
		m_ease = GoTweenUtils.easeFunctionForType(config.easeType);
	}

	public int completedIterations { get; private set; }

	// Set once the tween has run all its iterations or was removed
	internal bool isFinished { get; private set; }

	// Yields every frame until the tween has finished or was removed
	public IEnumerator waitForCompletion()
	{
		while (!isFinished)
			yield return null;
	}

	// Reads the start values and sets up the properties; runs once the delay is over
	protected abstract void prepare();

	// Sets the properties at the eased fraction (0 start, 1 end) of one iteration
	protected abstract void apply(float fraction);

	internal void finish()
	{
		isFinished = true;
	}

	// Advances by dt seconds: waits out the delay, then runs iterations and calls back at their starts and at the end
	internal virtual void update(float dt)
	{
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f)
				return;
			dt = -m_delay;
			m_delay = 0f;
		}
		if (!m_started)
		{
			m_started = true;
			prepare();
			if (m_config.onIterationStartHandler != null)
				m_config.onIterationStartHandler(this);
		}
		m_elapsed += dt;
		while (m_elapsed >= m_duration)
		{
			applyAt(m_duration);
			completedIterations++;
			if (m_config.iterations >= 0 && completedIterations >= m_config.iterations)
			{
				isFinished = true;
				if (m_config.onCompleteHandler != null)
					m_config.onCompleteHandler(this);
				return;
			}
			m_elapsed -= m_duration;
			if (m_config.onIterationStartHandler != null)
				m_config.onIterationStartHandler(this);
			// A zero-length tween runs one iteration a frame
			if (m_duration <= 0f)
				return;
		}
		applyAt(m_elapsed);
	}

	void applyAt(float time)
	{
		// Odd ping-pong iterations run back from the end
		if (m_config.loopType == GoLoopType.PingPong && completedIterations % 2 == 1)
			time = m_duration - time;
		apply(m_duration > 0f ? m_ease(time, 0f, 1f, m_duration) : 1f);
	}
}
