// Stand-in for Unity's player loop and UnityEngine.Time: frames are driven by the host or tests, never by the wall clock
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class EngineLoop
	{
		class InvokeEntry { public MonoBehaviour owner; public string method; public float time, repeat; }

		// unscaled seconds per frame
		public static float FrameTime = 1f / 30f;

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static List<Object> s_destroyNow = new List<Object>();
		static List<KeyValuePair<Object, float>> s_destroyLater = new List<KeyValuePair<Object, float>>();
		static Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static float s_fixedTime;

		// every live object in the scene, roots and children
		public static IEnumerable<GameObject> AllGameObjects { get { return s_objects.FindAll(g => g); } }

		// one frame, in Unity's order
		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.unscaledTime += FrameTime;
			Time.realtimeSinceStartup = Time.unscaledTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b && !b.m_started && b.isActiveAndEnabled) { b.m_started = true; Send(b, "Start"); }

			float dt = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			while (s_fixedTime + Time.fixedDeltaTime <= Time.time) {
				s_fixedTime += Time.fixedDeltaTime;
				Message("FixedUpdate");
				Physics2D.Step(s_objects.ToArray(), Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;

			Message("Update");
			foreach (InvokeEntry e in s_invokes.ToArray()) {
				if (!e.owner) s_invokes.Remove(e);
				else if (Time.time >= e.time) {
					if (e.repeat > 0f) e.time += e.repeat; else s_invokes.Remove(e);
					Call(e.owner, e.method, null);
				}
			}
			ResumeCoroutines(false);
			Message("LateUpdate");
			ResumeCoroutines(true);

			foreach (var d in s_destroyLater.ToArray())
				if (Time.time >= d.Value) { s_destroyLater.Remove(d); QueueDestroy(d.Key, 0f); }
			while (s_destroyNow.Count > 0) {
				Object[] now = s_destroyNow.ToArray();
				s_destroyNow.Clear();
				foreach (Object o in now) DestroyNow(o);
			}
		}

		// frames until that much unscaled time has passed
		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - FrameTime * 0.5f; t += FrameTime) Frame();
		}

		// destroys every object at once and starts time again
		public static void Reset()
		{
			while (s_objects.Count > 0)
				foreach (GameObject g in s_objects.ToArray()) DestroyNow(g);
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyNow.Clear();
			s_destroyLater.Clear();
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = s_fixedTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Resources.s_loaded.Clear();
			PlayerPrefs.Load();
		}

		static void Message(string name)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b && b.m_started && b.isActiveAndEnabled) Send(b, name);
		}

		// the most derived method of that name, any visibility
		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (s_methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			return s_methods[key] = m;
		}

		// calls the method by name; an exception is logged as Unity does, and the game goes on
		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) { Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " which does not exist"); return null; }
			try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return null; }
		}

		// a lifecycle message: only if the script has it
		internal static void Send(MonoBehaviour b, string name)
		{
			if (FindMethod(b.GetType(), name) != null) Call(b, name, null);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); return null; }
			var c = new Coroutine { m_owner = owner, m_methodName = methodName };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines) if (c.m_owner == (object)owner && match(c)) c.m_done = true;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) {
				if (c.m_done || !c.m_owner || (c.m_wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (!endOfFrame && (c.m_yieldFrame >= Time.frameCount || (c.m_wait is WaitForSeconds && Time.time < c.m_resumeTime)
					|| (c.m_wait is Coroutine && !((Coroutine)c.m_wait).m_done))) continue;
				c.Step();
			}
			s_coroutines.RemoveAll(c => c.m_done || !c.m_owner);
		}

		// coroutines that yielded this one go on as soon as it ends
		internal static void ResumeWaiters(Coroutine done)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) if (c.m_wait == done && !c.m_done) c.Step();
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (delay > 0f) s_destroyLater.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			else if (!s_destroyNow.Contains(obj)) s_destroyNow.Add(obj);
		}

		// OnDisable and OnDestroy, then the object is gone
		static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				List<GameObject> all = go.Hierarchy();
				if (go.activeInHierarchy) go.Propagate(false);
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray()) DestroyComponent(c);
				foreach (GameObject g in all) {
					foreach (Component c in g.m_components) c.m_destroyed = true;
					g.m_destroyed = true;
					g.m_registered = false;
					s_objects.Remove(g);
				}
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) return;
			if (comp != null) { DestroyComponent(comp); comp.gameObject.m_components.Remove(comp); }
			obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				b.Deactivate();
				if (b.m_awoken) Send(b, "OnDestroy");
				CancelInvoke(b, null);
				s_behaviours.Remove(b);
			}
		}
	}
}
