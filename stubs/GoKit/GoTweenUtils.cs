// Stands in for GoKit's GoTweenUtils: the easing functions, each f(t, b, c, d) = b at t 0 and b + c at t d.
using System;

public static class GoTweenUtils
{
	public delegate float EaseFunc(float t, float b, float c, float d);

	// Overshoot of the Back curves
	const float BackOvershoot = 1.70158f;

	public static EaseFunc easeFunctionForType(GoEaseType easeType)
	{
		switch (easeType)
		{
			case GoEaseType.SineIn: return (t, b, c, d) => -c * MathF.Cos(t / d * MathF.PI * 0.5f) + c + b;
			case GoEaseType.SineOut: return (t, b, c, d) => c * MathF.Sin(t / d * MathF.PI * 0.5f) + b;
			case GoEaseType.SineInOut: return (t, b, c, d) => -c * 0.5f * (MathF.Cos(MathF.PI * t / d) - 1f) + b;
			case GoEaseType.QuadIn: return (t, b, c, d) => c * (t /= d) * t + b;
			case GoEaseType.QuadOut: return (t, b, c, d) => -c * (t /= d) * (t - 2f) + b;
			case GoEaseType.QuadInOut:
			case GoEaseType.EaseInOutQuad:
				return (t, b, c, d) => ((t /= d * 0.5f) < 1f) ? c * 0.5f * t * t + b : -c * 0.5f * ((--t) * (t - 2f) - 1f) + b;
			case GoEaseType.CubicIn: return (t, b, c, d) => c * (t /= d) * t * t + b;
			case GoEaseType.CubicOut: return (t, b, c, d) => c * ((t = t / d - 1f) * t * t + 1f) + b;
			case GoEaseType.CubicInOut:
				return (t, b, c, d) => ((t /= d * 0.5f) < 1f) ? c * 0.5f * t * t * t + b : c * 0.5f * ((t -= 2f) * t * t + 2f) + b;
			case GoEaseType.QuintIn: return (t, b, c, d) => c * (t /= d) * t * t * t * t + b;
			case GoEaseType.QuintOut: return (t, b, c, d) => c * ((t = t / d - 1f) * t * t * t * t + 1f) + b;
			case GoEaseType.ExpoOut: return (t, b, c, d) => (t >= d) ? b + c : c * (1f - MathF.Pow(2f, -10f * t / d)) + b;
			case GoEaseType.CircOut: return (t, b, c, d) => c * MathF.Sqrt(MathF.Max(0f, 1f - (t = t / d - 1f) * t)) + b;
			case GoEaseType.BackIn: return (t, b, c, d) => c * (t /= d) * t * ((BackOvershoot + 1f) * t - BackOvershoot) + b;
			case GoEaseType.BackOut: return (t, b, c, d) => c * ((t = t / d - 1f) * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f) + b;
			case GoEaseType.BounceOut: return (t, b, c, d) => c * Bounce(t / d) + b;
			case GoEaseType.Punch: return (t, b, c, d) => c * Punch(t / d) + b;
			default: return (t, b, c, d) => c * t / d + b;
		}
	}

	// Falls to 1 and bounces three times with shrinking height
	static float Bounce(float x)
	{
		if (x < 1f / 2.75f)
			return 7.5625f * x * x;
		if (x < 2f / 2.75f)
			return 7.5625f * (x -= 1.5f / 2.75f) * x + 0.75f;
		if (x < 2.5f / 2.75f)
			return 7.5625f * (x -= 2.25f / 2.75f) * x + 0.9375f;
		return 7.5625f * (x -= 2.625f / 2.75f) * x + 0.984375f;
	}

	// Kicks out to the full change, then swings back and forth, dying away to the start at the end
	static float Punch(float x)
	{
		if (x <= 0f || x >= 1f)
			return 0f;
		return MathF.Sin(x * MathF.PI * 5f) * (1f - x);
	}
}
