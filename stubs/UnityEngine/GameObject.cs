// Stand-in for UnityEngine.GameObject: components, activation, Find, SendMessage
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_registered;
		Transform m_transform;
		/// <summary>
		/// Any int is stored as the layer here; Unity rejects a layer outside 0..31 with a logged
		/// error.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { Register(); }

		// a GameObject outside the scene (a prefab, or a clone being built)
		internal GameObject(string name, bool detached)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { Transform p = m_transform.m_parent; return m_activeSelf && (p != null ? p.gameObject.activeInHierarchy : m_registered); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (activeInHierarchy != was) Propagate(!was);
		}

		// sends Awake/OnEnable or OnDisable down the hierarchy, skipping children that are inactive themselves
		internal void Propagate(bool active)
		{
			foreach (Component c in m_components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_destroyed) { if (active) b.Activate(); else b.Deactivate(); }
			}
			foreach (Transform t in m_transform.m_children.ToArray())
				if (t.gameObject.m_activeSelf) t.gameObject.Propagate(active);
		}

		// puts this hierarchy into the scene and wakes it if active
		internal void Register()
		{
			foreach (GameObject g in Hierarchy()) {
				g.m_registered = true;
				EngineLoop.s_objects.Add(g);
				foreach (Component c in g.m_components) if (c is MonoBehaviour) EngineLoop.s_behaviours.Add((MonoBehaviour)c);
			}
			if (activeInHierarchy) Propagate(true);
		}

		internal List<GameObject> Hierarchy()
		{
			var list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform t in list[i].m_transform.m_children) list.Add(t.gameObject);
			return list;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && m_registered) {
				EngineLoop.s_behaviours.Add(b);
				if (activeInHierarchy) b.Activate();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component[] GetComponents(Type type) { return m_components.FindAll(c => type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		// depth first, this object included; inactive objects only when asked
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) if (c is T) list.Add((T)(object)c);
			foreach (Transform t in m_transform.m_children) t.gameObject.Collect(list, includeInactive);
		}

		// calls the method on every script of this object
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(m_components.ToArray(), methodName, value, options);
		}

		internal static void Deliver(Component[] targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in targets)
				if (c is MonoBehaviour && EngineLoop.FindMethod(c.GetType(), methodName) != null) { received = true; EngineLoop.Call((MonoBehaviour)c, methodName, value); }
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// an active object by name, or by path ("a/b/c", "/root/child")
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject g in EngineLoop.s_objects) {
				if (g.m_name != parts[0] || !g.activeInHierarchy || (name.StartsWith("/") && g.transform.m_parent != null)) continue;
				if (parts.Length == 1) return g;
				Transform t = g.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
