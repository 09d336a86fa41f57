// Stand-in for UnityEngine.Object: names, Unity's null test for destroyed objects, Instantiate, Destroy
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;
		public HideFlags hideFlags;

		// a component shares its GameObject's name
		public string name {
			get { Component c = this as Component; return c != null ? c.gameObject.m_name : m_name; }
			set { Component c = this as Component; if (c != null) c.gameObject.m_name = value; else m_name = value; }
		}

		// Unity's test: false for null and for destroyed objects
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return !b;
			if (ReferenceEquals(b, null)) return !a;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// destroyed at the end of the frame, or after t seconds of game time
		public static void Destroy(Object obj, float t = 0f) { if (obj) EngineLoop.QueueDestroy(obj, t); }

		// every component of that type on active objects
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are gathered, so asking for GameObject gives an empty array in this
			// stub, unlike Unity, which returns the active GameObjects.
			var list = new List<T>();
			foreach (GameObject g in EngineLoop.s_objects)
				if (g.activeInHierarchy) foreach (Component c in g.m_components) if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		// no scene is ever unloaded here, so every object already outlives a load
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			// A null original ends in a NullReferenceException from the MemberwiseClone call in
			// this stub, unlike Unity, which throws an ArgumentException saying the object to
			// instantiate is null.
			if (go == null && comp == null) {
				// assets (materials, textures, scriptable objects) are copied whole
				T copy = (T)original.MemberwiseClone();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Transform src = go != null ? go.transform : comp.transform;
			return (T)Clone(src, src.position, src.rotation)[original];
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			Transform src = original is GameObject ? ((GameObject)(object)original).transform : ((Component)(object)original).transform;
			return (T)Clone(src, position, rotation)[original];
		}

		// clones a whole hierarchy: objects first, then fields (references into the hierarchy remapped), then Awake
		static Dictionary<Object, Object> Clone(Transform src, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObjects(src, null, map, pairs);
			root.m_name = src.gameObject.m_name + "(Clone)";
			foreach (var p in pairs) {
				p.Value.CopyEngineState(p.Key);
				CopyFields(p.Key, p.Value, p.Key.GetType(), map);
			}
			root.transform.localPosition = position;
			root.transform.localRotation = rotation;
			root.Register();
			return map;
		}

		static GameObject CloneObjects(Transform src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject o = src.gameObject;
			GameObject c = new GameObject(o.m_name, true);
			c.m_activeSelf = o.m_activeSelf;
			c.layer = o.layer;
			c.tag = o.tag;
			c.hideFlags = o.hideFlags;
			map[o] = c;
			foreach (Component oc in o.m_components) {
				Component cc = oc is Transform ? c.transform : (Component)Activator.CreateInstance(oc.GetType(), true);
				if (!(oc is Transform)) { cc.m_gameObject = c; c.m_components.Add(cc); }
				map[oc] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(oc, cc));
			}
			c.transform.m_parent = parent;
			if (parent != null) parent.m_children.Add(c.transform);
			foreach (Transform child in src.m_children) CloneObjects(child, c.transform, map, pairs);
			return c;
		}

		// copies what Unity serialises: public and [SerializeField] fields of serialisable types
		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerialisable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool IsSerialisable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerialisable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerialisable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			Array a = v as Array;
			if (a != null) {
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			IList l = v as IList;
			if (l != null) {
				IList nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) nl.Add(CopyValue(e, map));
				return nl;
			}
			Type type = v.GetType();
			object n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, n, type, map);
			return n;
		}
	}

	public class ScriptableObject : Object { }
}
