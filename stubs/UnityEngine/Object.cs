// Stands in for the Unity 3.x engine: UnityEngine.Object (fake null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return o == null ? destroyed : ReferenceEquals(this, o); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		/// <summary>
		/// A source GameObject with a parent has its local position, rotation and scale copied onto
		/// the root clone, so the clone's world position is the source's local position. Unity
		/// instead keeps the original's world position and rotation.
		/// </summary>
		public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation, string name = null)
		{
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			var map = new Dictionary<Object, Object>();
			if (src == null)
			{
				Object copy = (Object)Assets.Create(original.GetType());
				map[original] = copy;
				Assets.CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var made = new List<GameObject>();
			GameObject root = CloneTree(src, null, map, made);
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) Assets.CopyFields(pair.Key, pair.Value, map);
			root.name = name ?? src.name + "(Clone)";
			if (place) { root.transform.position = position; root.transform.rotation = rotation; }
			foreach (GameObject go in made)
				if (go.active) go.Awaken();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			var go = new GameObject(src.name, false);
			go.tag = src.tag; go.layer = src.layer; go._active = src._active;
			made.Add(go);
			map[src] = go; map[src.transform] = go.transform;
			Transform t = go.transform, st = src.transform;
			if (parent != null) { t._parent = parent; parent.children.Add(t); }
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = go.Attach(c.GetType());
				if (c is Behaviour) ((Behaviour)n)._enabled = ((Behaviour)c)._enabled;
				map[c] = n;
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, t, map, made);
			return go;
		}

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (o != null) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		public static void DestroyObject(Object o) { Destroy(o, 0f); }
		public static void DestroyObject(Object o, float t) { Destroy(o, t); }

		public static void DestroyImmediate(Object o)
		{
			if (o == null) return;
			if (o is GameObject) ((GameObject)o).DestroyNow();
			else if (o is Component) ((Component)o).DestroyNow();
			else o.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go != null) go.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.objects)
			{
				if (!go.active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}
}
