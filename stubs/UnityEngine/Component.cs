// Stands in for the Unity 3.x engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Camera camera { get { return gameObject.camera; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Animation animation { get { return gameObject.animation; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public Component GetComponent(string t) { return gameObject.GetComponent(t); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type t) { return gameObject.GetComponents(t); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type t) { return gameObject.GetComponentInChildren(t); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return gameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return gameObject.GetComponentsInChildren(t, includeInactive); }
		public void SendMessage(string m) { gameObject.SendMessage(m); }
		public void SendMessage(string m, object v) { gameObject.SendMessage(m, v); }
		public void SendMessage(string m, object v, SendMessageOptions o) { gameObject.SendMessage(m, v, o); }
		public void SendMessage(string m, SendMessageOptions o) { gameObject.SendMessage(m, o); }
		public void SendMessageUpwards(string m) { gameObject.SendMessageUpwards(m); }
		public void SendMessageUpwards(string m, object v) { gameObject.SendMessageUpwards(m, v); }
		public void SendMessageUpwards(string m, object v, SendMessageOptions o) { gameObject.SendMessageUpwards(m, v, o); }
		public void SendMessageUpwards(string m, SendMessageOptions o) { gameObject.SendMessageUpwards(m, o); }
		public void BroadcastMessage(string m) { gameObject.BroadcastMessage(m); }
		public void BroadcastMessage(string m, object v) { gameObject.BroadcastMessage(m, v); }
		public void BroadcastMessage(string m, object v, SendMessageOptions o) { gameObject.BroadcastMessage(m, v, o); }
		public void BroadcastMessage(string m, SendMessageOptions o) { gameObject.BroadcastMessage(m, o); }

		internal virtual void DestroyNow()
		{
			// A Transform is quietly kept here, whereas Unity refuses to destroy a Transform and
			// logs an error.
			if (destroyed || this is Transform) return;
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && gameObject._active) Engine.Send(mb, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }
		public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }
		Coroutine StartCoroutine(string methodName, object value, bool hasArg)
		{
			var routine = Engine.Call(this, Engine.FindMethod(GetType(), methodName), value, hasArg) as IEnumerator;
			return routine == null ? null : StartCoroutine(routine);
		}
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject._active)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.coroutines)
				if ((object)co.owner == this) co.done = true;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Timer { owner = this, methodName = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { Engine.invokes.RemoveAll(t => (object)t.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(t => (object)t.owner == this && t.methodName == methodName); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (awoken)
			{
				if (_enabled && gameObject._active) Engine.Send(this, "OnDisable", null, false);
				Engine.Send(this, "OnDestroy", null, false);
				Engine.behaviours.Remove(this);
			}
			StopAllCoroutines();
			CancelInvoke();
			base.DestroyNow();
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		float resumeAt;
		int frame;

		internal bool Ready
		{
			get
			{
				if (wait is WaitForSeconds) return Time.time >= resumeAt;
				if (wait is Coroutine) return ((Coroutine)wait).done;
				if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
				return frame < Time.frameCount;
			}
		}

		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || done) { done = true; return; }
			wait = routine.Current;
			frame = Time.frameCount;
			if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
			else if (wait is IEnumerator) wait = owner.StartCoroutine((IEnumerator)wait);
		}
	}
}
