// Stands in for GoKit's GoTween: a tween of the properties of one target object.
using System;
using System.Collections.Generic;

public class GoTween : AbstractGoTween
{
	readonly List<Action<float>> m_appliers = new List<Action<float>>();

	public GoTween(object target, float duration, GoTweenConfig config) : base(duration, config)
	{
		this.target = target;
	}

	internal object target { get; private set; }

	protected override void prepare()
	{
		foreach (Func<object, Action<float>> property in m_config.properties)
			m_appliers.Add(property(target));
	}

	protected override void apply(float fraction)
	{
		foreach (Action<float> applier in m_appliers)
			applier(fraction);
	}

	internal override void update(float dt)
	{
		// A destroyed Unity object ends its tweens without a callback
		UnityEngine.Object unityObject = target as UnityEngine.Object;
		if (!ReferenceEquals(unityObject, null) && unityObject == null)
			finish();
		else
			base.update(dt);
	}
}
