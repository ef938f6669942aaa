// Stands in for the Unity 3.x engine: attributes, ScriptableObject, coroutine types, Debug, Time, Application, PlayerPrefs, Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
		public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor = 7, IPhonePlayer, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(Assets.FindType(className)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Assets.Create(type); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress jumps from 0 to 1 here with no values between, unlike Unity's loading progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority;
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object m) { Console.WriteLine(m); }
		public static void Log(object m, Object context) { Console.WriteLine(m); }
		public static void LogWarning(object m) { Console.WriteLine("Warning: " + m); }
		public static void LogWarning(object m, Object context) { Console.WriteLine("Warning: " + m); }
		public static void LogError(object m) { Console.WriteLine("Error: " + m); }
		public static void LogError(object m, Object context) { Console.WriteLine("Error: " + m); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1f, fixedDeltaTime = 0.02f, realtimeSinceStartup;
		public static int frameCount;
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0f; timeScale = 1f; frameCount = 0; }
		internal static void Advance(float dt)
		{
			frameCount++;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				// The folder comes from the GAME_DATA_PATH variable, or else a data folder under
				// the current directory, and it is created on every read. Unity gives a fixed
				// per-application folder.
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "data" : path);
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string dataPath { get { return Engine.AssetsFolder; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// These are fixed values whatever machine runs the code, while Unity reports the real
		/// platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int loadedLevel;
		public static string loadedLevelName;
		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static void LoadLevel(int index) { LoadLevelAsync(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(Engine.LevelIndex(name)); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLevel(index); }
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// This only logs the address, while Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints;
		static Dictionary<string, float> floats;
		static Dictionary<string, string> strings;
		static string file;

		static void Open()
		{
			string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (ints != null && f == file) return;
			file = f;
			ints = new Dictionary<string, int>(); floats = new Dictionary<string, float>(); strings = new Dictionary<string, string>();
			if (!File.Exists(f)) return;
			var all = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(f));
			ints = all["int"].Deserialize<Dictionary<string, int>>();
			floats = all["float"].Deserialize<Dictionary<string, float>>();
			strings = all["string"].Deserialize<Dictionary<string, string>>();
		}
		internal static void Reset() { ints = null; }
		static T Get<T>(Dictionary<string, T> d, string key, T def) { T v; return d.TryGetValue(key, out v) ? v : def; }
		static void Set<T>(Dictionary<string, T> d, string key, T v) { DeleteKey(key); d[key] = v; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { Open(); return Get(ints, key, def); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float def) { Open(); return Get(floats, key, def); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { Open(); return Get(strings, key, def); }
		public static void SetInt(string key, int v) { Open(); Set(ints, key, v); }
		public static bool HasKey(string key) { Open(); return ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Open(); ints.Remove(key); floats.Remove(key); strings.Remove(key); Save(); }
		public static void Save()
		{
			Open();
			// Every Set and DeleteKey rewrites this whole JSON file at once, while Unity writes
			// preferences to disk on Save or on quit.
			File.WriteAllText(file, JsonSerializer.Serialize(new Dictionary<string, object> { { "int", ints }, { "float", floats }, { "string", strings } }));
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { return Assets.Load("Resources/" + path); }
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		/// <summary>
		/// This frees nothing and is done at once, while Unity unloads assets that are no longer
		/// referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
