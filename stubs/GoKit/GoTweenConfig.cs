// Stands in for GoKit's GoTweenConfig: what a tween changes (Transform values or named members) and how (ease, delay, iterations, callbacks).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
	// Each property takes the target, reads its start value and returns the setter for an eased fraction
	internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal float delay;
	internal int iterations = 1;
	internal GoLoopType loopType;
	internal Action<AbstractGoTween> onCompleteHandler;
	internal Action<AbstractGoTween> onIterationStartHandler;

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return addVector(t => ((Transform)t).position, (t, v) => ((Transform)t).position = v, endValue, isRelative);
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return addVector(t => ((Transform)t).localPosition, (t, v) => ((Transform)t).localPosition = v, endValue, isRelative);
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(Vector3.one * endValue, isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return addVector(t => ((Transform)t).localScale, (t, v) => ((Transform)t).localScale = v, endValue, isRelative);
	}

	// Euler angles, turned the short way round to an absolute end
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(target =>
		{
			Transform transform = (Transform)target;
			Vector3 start = transform.localEulerAngles;
			Vector3 change = isRelative ? endValue : new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
			return f => transform.localEulerAngles = start + change * f;
		});
		return this;
	}

	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false)
	{
		return addRotation(t => ((Transform)t).localRotation, (t, q) => ((Transform)t).localRotation = q, endValue, isRelative);
	}

	public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false)
	{
		return addRotation(t => ((Transform)t).rotation, (t, q) => ((Transform)t).rotation = q, endValue, isRelative);
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return addMember(propertyName, start =>
		{
			float s = Convert.ToSingle(start), change = isRelative ? endValue : endValue - s;
			return f => s + change * f;
		});
	}

	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
	{
		return addMember(propertyName, start =>
		{
			int s = Convert.ToInt32(start), change = isRelative ? endValue : endValue - s;
			return f => s + Mathf.RoundToInt(change * f);
		});
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return addMember(propertyName, start =>
		{
			Color s = (Color)start;
			Color e = isRelative ? new Color(s.r + endValue.r, s.g + endValue.g, s.b + endValue.b, s.a + endValue.a) : endValue;
			return f => new Color(s.r + (e.r - s.r) * f, s.g + (e.g - s.g) * f, s.b + (e.b - s.b) * f, s.a + (e.a - s.a) * f);
		});
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	// A count of -1 loops for ever
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	public GoTweenConfig onIterationStart(Action<AbstractGoTween> onIterationStart)
	{
		onIterationStartHandler = onIterationStart;
		return this;
	}

	GoTweenConfig addVector(Func<object, Vector3> get, Action<object, Vector3> set, Vector3 endValue, bool isRelative)
	{
		properties.Add(target =>
		{
			Vector3 start = get(target);
			Vector3 change = isRelative ? endValue : endValue - start;
			return f => set(target, start + change * f);
		});
		return this;
	}

	GoTweenConfig addRotation(Func<object, Quaternion> get, Action<object, Quaternion> set, Quaternion endValue, bool isRelative)
	{
		properties.Add(target =>
		{
			Quaternion start = get(target);
			Quaternion end = isRelative ? start * endValue : endValue;
			return f => set(target, Quaternion.Slerp(start, end, f));
		});
		return this;
	}

	// A property, or else a field, of that name on the target; lerp takes its start value and gives the value at a fraction
	GoTweenConfig addMember(string name, Func<object, Func<float, object>> lerp)
	{
		properties.Add(target =>
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			PropertyInfo property = target.GetType().GetProperty(name, flags);
			FieldInfo field = (property == null) ? target.GetType().GetField(name, flags) : null;
			Func<float, object> at = lerp(property != null ? property.GetValue(target) : field.GetValue(target));
			if (property != null)
				return f => property.SetValue(target, at(f));
			return f => field.SetValue(target, at(f));
		});
		return this;
	}
}
