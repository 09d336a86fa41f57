// Stands in for GoKit's Go: starts tweens and advances every live one each frame from a hidden GameObject.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	static readonly List<AbstractGoTween> s_tweens = new List<AbstractGoTween>();
	static GoKitDriver s_driver;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (s_driver == null)
		{
			GameObject go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			s_driver = go.AddComponent<GoKitDriver>();
		}
		GoTween tween = new GoTween(target, duration, config);
		s_tweens.Add(tween);
		return tween;
	}

	public static void removeTween(AbstractGoTween tween)
	{
		tween.finish();
		s_tweens.Remove(tween);
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in s_tweens)
		{
			if (((GoTween)tween).target == target)
				tween.finish();
		}
		s_tweens.RemoveAll(t => t.isFinished);
	}

	// Runs each live tween for dt seconds; tweens started meanwhile begin next frame
	internal static void update(float dt)
	{
		foreach (AbstractGoTween tween in s_tweens.ToArray())
		{
			if (!tween.isFinished)
				tween.update(dt);
		}
		s_tweens.RemoveAll(t => t.isFinished);
	}
}

// Drives Go on the frame loop's unscaled time: screens tween while the game is paused
class GoKitDriver : MonoBehaviour
{
	void Update()
	{
		Go.update(Time.unscaledDeltaTime);
	}
}
