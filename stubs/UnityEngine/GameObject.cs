// Stands in for the Unity 3.x engine: GameObject (components, activation, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool _active = true, template, keepOnLoad;
		internal List<Component> components = new List<Component>();
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			if (!template) Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public bool active
		{
			get { return _active; }
			set
			{
				if (_active == value) return;
				_active = value;
				if (template || destroyed) return;
				if (value) { Awaken(); return; }
				foreach (Component c in components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || !mb.awoken) continue;
					mb.StopAllCoroutines();
					if (mb._enabled) Engine.Send(mb, "OnDisable", null, false);
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		// Awake then OnEnable for each script that has not run them; OnEnable for the others.
		internal void Awaken()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) Wake((MonoBehaviour)c, true);
		}
		void Wake(MonoBehaviour mb, bool enableAwoken)
		{
			if (mb.destroyed || !_active) return;
			if (mb.awoken)
			{
				if (enableAwoken && mb._enabled) Engine.Send(mb, "OnEnable", null, false);
				return;
			}
			mb.awoken = true;
			Engine.behaviours.Add(mb);
			Engine.Send(mb, "Awake", null, false);
			if (mb._enabled && _active && !mb.destroyed) Engine.Send(mb, "OnEnable", null, false);
		}

		internal Component Attach(Type t)
		{
			var c = (Component)Assets.Create(t);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Assets.FindType(className)); }
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = Attach(t);
			if (!template && c is MonoBehaviour) Wake((MonoBehaviour)c, false);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type t)
		{
			foreach (Component c in components)
				if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return Cast<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type t)
		{
			var list = new List<Component>();
			foreach (Component c in components)
				if (t.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type t)
		{
			Component[] all = GetComponentsInChildren(t);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return Cast<T>(GetComponentsInChildren(typeof(T), false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public Component[] GetComponentsInChildren(Type t) { return GetComponentsInChildren(t, false); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(t, includeInactive, list);
			return list.ToArray();
		}
		void Collect(Type t, bool includeInactive, List<Component> list)
		{
			if (_active || includeInactive) list.AddRange(GetComponents(t));
			foreach (Transform child in transform.children) child.gameObject.Collect(t, includeInactive, list);
		}
		static T[] Cast<T>(Component[] a) { return Array.ConvertAll(a, c => (T)(object)c); }

		/// <summary>
		/// Compares strings only, so a tag that is not defined just gives false here, unlike Unity,
		/// which logs an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SendMessage(string m) { SendMessage(m, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string m, object v) { SendMessage(m, v, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string m, SendMessageOptions o) { Deliver(m, null, false, o); }
		public void SendMessage(string m, object v, SendMessageOptions o) { Deliver(m, v, true, o); }
		public void SendMessageUpwards(string m) { SendMessageUpwards(m, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string m, object v) { SendMessageUpwards(m, v, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string m, SendMessageOptions o) { SendMessageUpwards(m, null, o); }
		public void SendMessageUpwards(string m, object v, SendMessageOptions o)
		{
			bool found = false;
			for (Transform t = transform; t != null; t = t._parent) found |= t.gameObject.Deliver(m, v, true, SendMessageOptions.DontRequireReceiver);
			if (!found && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
		}
		public void BroadcastMessage(string m) { BroadcastMessage(m, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string m, object v) { BroadcastMessage(m, v, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string m, SendMessageOptions o) { BroadcastMessage(m, null, o); }
		public void BroadcastMessage(string m, object v, SendMessageOptions o)
		{
			if (!Broadcast(m, v) && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + m + " has no receiver!");
		}
		bool Broadcast(string m, object v)
		{
			bool found = Deliver(m, v, true, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToArray()) found |= child.gameObject.Broadcast(m, v);
			return found;
		}

		internal bool Deliver(string m, object v, bool hasArg, SendMessageOptions o)
		{
			bool found = false;
			if (_active && !template && !destroyed)
				foreach (Component c in components.ToArray())
					if (!c.destroyed) found |= Engine.Send(c, m, v, hasArg);
			if (!found && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
			return found;
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray()) c.DestroyNow();
			if (transform._parent != null) transform._parent.children.Remove(transform);
			transform.destroyed = true;
			destroyed = true;
			Engine.objects.Remove(this);
		}

		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.objects)
			{
				if (go.name != parts[0] || (rootOnly && go.transform._parent != null)) continue;
				Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
				if (t != null && t.gameObject._active) return t.gameObject;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null here, and an empty array from
		/// FindGameObjectsWithTag, unlike Unity, which throws for a tag missing from the tag
		/// manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(go => go._active && go.tag == tag).ToArray();
		}
	}
}
