// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the message lifecycle, coroutines, Invoke
using System;
using System.Collections;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Collider collider { get { return m_gameObject.GetComponent<Collider>(); } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(methodName, value, options); }

		// this object and its active children
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			GameObject.Deliver(m_gameObject.GetComponentsInChildren<Component>(), methodName, value, options);
		}

		// this object or the nearest active ancestor with one
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_parent)
				if (t.gameObject.activeInHierarchy && t.GetComponent<T>() != null) return t.GetComponent<T>();
			return default(T);
		}

		// what Instantiate copies besides the serialised fields
		internal virtual void CopyEngineState(Component original) { }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled {
			get { return m_enabled; }
			set { if (m_enabled != value) { m_enabled = value; EnabledChanged(); } }
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
		internal virtual void EnabledChanged() { }
		internal override void CopyEngineState(Component original) { m_enabled = ((Behaviour)original).m_enabled; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;

		// the object became active in the hierarchy (or the script was added to an active one)
		internal void Activate()
		{
			if (!m_awoken) { m_awoken = true; EngineLoop.Send(this, "Awake"); }
			if (m_enabled && !m_onEnabled && !m_destroyed && m_gameObject.activeInHierarchy) { m_onEnabled = true; EngineLoop.Send(this, "OnEnable"); }
		}

		// the object left the active hierarchy: its coroutines end with it
		internal void Deactivate()
		{
			if (m_onEnabled) { m_onEnabled = false; EngineLoop.Send(this, "OnDisable"); }
			StopAllCoroutines();
		}

		internal override void EnabledChanged()
		{
			if (m_enabled) { if (m_awoken) Activate(); }
			else if (m_onEnabled) { m_onEnabled = false; EngineLoop.Send(this, "OnDisable"); }
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return EngineLoop.StartCoroutine(this, (IEnumerator)EngineLoop.Call(this, methodName, value), methodName);
		}

		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.m_methodName == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
	}

	public class YieldInstruction { }

	// a running coroutine: a stack of enumerators (nested ones on top) and what it waits on
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal System.Collections.Generic.Stack<IEnumerator> m_stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object m_wait;
		internal float m_resumeTime;
		internal int m_yieldFrame;
		internal bool m_done;

		// runs until the next yield that waits, or to the end
		internal void Step()
		{
			while (m_stack.Count > 0 && !m_done) {
				IEnumerator e = m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex.ToString()); m_done = true; return; }
				if (m_done) return;
				if (!more) { m_stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
				m_wait = y;
				m_yieldFrame = Time.frameCount;
				if (y is WaitForSeconds) m_resumeTime = Time.time + ((WaitForSeconds)y).m_seconds;
				return;
			}
			m_done = true;
			EngineLoop.ResumeWaiters(this);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
