// Stands in for the Unity 3.x engine: the player loop, messages, levels and the UnitySendMessage bridge.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Engine
	{
		public static string AssetsFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");
		public static Action BeforeFrame, OnGUIFrameBegin, OnGUIFrameEnd;
		public static bool Running;

		internal class Timer { public MonoBehaviour owner; public string methodName; public float at, repeat; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Timer> invokes = new List<Timer>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<KeyValuePair<string, string[]>> levels = new List<KeyValuePair<string, string[]>>();
		static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static ConcurrentQueue<string[]> nativeMessages = new ConcurrentQueue<string[]>();
		static Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static int pendingLevel = -1;
		static AsyncOperation pendingOp;

		/// <summary>
		/// A level here is a name plus prefab paths that are cloned when it loads, unlike Unity,
		/// where a level is a scene listed in the build settings.
		/// </summary>
		public static void AddLevel(string name, params string[] prefabs)
		{
			levels.RemoveAll(l => l.Key == name);
			levels.Add(new KeyValuePair<string, string[]>(name, prefabs));
		}

		public static void Begin(string level)
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			posted = new ConcurrentQueue<Action>();
			nativeMessages = new ConcurrentQueue<string[]>();
			Assets.Clear();
			PlayerPrefs.Reset();
			Time.Reset();
			pendingLevel = -1; pendingOp = null;
			Application.loadedLevel = 0; Application.loadedLevelName = null;
			Running = true;
			RegisterBridge();
			LoadLevel(LevelIndex(level));
		}

		public static void Post(Action action) { posted.Enqueue(action); }

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		public static void Frame(float dt)
		{
			Time.Advance(dt);
			Action action;
			while (posted.TryDequeue(out action)) Guard(action);
			string[] m;
			while (nativeMessages.TryDequeue(out m))
			{
				GameObject go = GameObject.Find(m[0]);
				if (go != null) go.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
			}
			if (BeforeFrame != null) BeforeFrame();
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started && Live(b)) { b.started = true; Send(b, "Start", null, false); }
			}
			// FixedUpdate runs exactly once per frame here, unlike Unity, which calls it on its
			// fixed timestep, zero or more times per frame.
			Each("FixedUpdate");
			Each("Update");
			foreach (Timer t in invokes.ToArray())
			{
				if (Time.time < t.at || !invokes.Contains(t)) continue;
				if (t.repeat > 0f) t.at += t.repeat; else invokes.Remove(t);
				if (t.owner == null) { invokes.Remove(t); continue; }
				Call(t.owner, FindMethod(t.owner.GetType(), t.methodName), null, false);
			}
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.owner == null) co.done = true;
				else if (!co.done && co.Ready) co.Step();
			coroutines.RemoveAll(co => co.done);
			Each("LateUpdate");
			if (OnGUIFrameBegin != null) OnGUIFrameBegin();
			Each("OnGUI");
			if (OnGUIFrameEnd != null) OnGUIFrameEnd();
			foreach (var d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); Object.DestroyImmediate(d.Key); }
			if (pendingLevel >= 0) LoadLevel(pendingLevel);
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b._enabled && b.gameObject._active; }

		static void Each(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && Live(b)) Send(b, message, null, false);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject._active) Send(b, message, arg, true);
		}

		internal static void Quit()
		{
			if (!Running) return;
			SendToAll("OnApplicationQuit", null);
			Running = false;
		}

		// Calls a message method found by name (private and base-class ones too); false when there is none.
		internal static bool Send(Component target, string name, object arg, bool hasArg)
		{
			MethodInfo mi = FindMethod(target.GetType(), name);
			if (mi == null) return false;
			var routine = Call(target, mi, arg, hasArg) as IEnumerator;
			if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
			return true;
		}

		internal static object Call(Component target, MethodInfo mi, object arg, bool hasArg)
		{
			if (mi == null) return null;
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { found = mi; break; }
			methods[key] = found;
			return found;
		}

		internal static int LevelIndex(string name)
		{
			int i = levels.FindIndex(l => l.Key == name);
			if (i < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return i;
		}

		// Levels load at the end of the frame.
		internal static AsyncOperation RequestLevel(int index)
		{
			var op = new AsyncOperation();
			if (index < 0 || index >= levels.Count) return op;
			pendingLevel = index; pendingOp = op;
			return op;
		}

		static void LoadLevel(int index)
		{
			AsyncOperation op = pendingOp;
			pendingLevel = -1; pendingOp = null;
			if (index < 0 || index >= levels.Count) return;
			foreach (GameObject go in objects.ToArray())
				if (go.transform._parent == null && !go.keepOnLoad) go.DestroyNow();
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			foreach (string path in levels[index].Value)
			{
				var prefab = Assets.Load(path) as GameObject;
				if (prefab == null) { Debug.LogError("Level prefab not found: " + path); continue; }
				Object.Clone(prefab, false, default(Vector3), default(Quaternion), prefab.name);
			}
			SendToAll("OnLevelWasLoaded", index);
			if (op != null) op.isDone = true;
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		delegate void NativeSendMessage([MarshalAs(UnmanagedType.LPUTF8Str)] string obj, [MarshalAs(UnmanagedType.LPUTF8Str)] string method, [MarshalAs(UnmanagedType.LPUTF8Str)] string msg);
		[DllImport("UnitySendMessage")]
		static extern void UnitySendMessage_SetCallback(NativeSendMessage cb);
		static NativeSendMessage bridge;

		static void RegisterBridge()
		{
			if (bridge != null) return;
			bridge = (o, m, s) => nativeMessages.Enqueue(new[] { o, m, s });
			try { UnitySendMessage_SetCallback(bridge); }
			catch (DllNotFoundException) { }
			catch (EntryPointNotFoundException) { }
		}
	}
}
