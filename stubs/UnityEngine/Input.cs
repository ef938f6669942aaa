// Stands in for the Unity 3.x engine: Input, Touch, KeyCode, and the Device that feeds them (taps, drags, pinches, keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		// One frame's device state; Device queues them and the engine takes one per frame.
		internal class Step
		{
			public Touch[] touches = new Touch[0];
			public bool mouse;
			public KeyCode key;
		}

		static Step cur = new Step(), prev = new Step();
		internal static readonly Queue<Step> queue = new Queue<Step>();

		internal static void Update()
		{
			prev = cur;
			lock (queue) cur = queue.Count > 0 ? queue.Dequeue() : new Step();
		}

		/// <summary>
		/// A plain field that starts at LandscapeLeft and changes only when code sets it, unlike
		/// Unity, where it is read-only and follows the device.
		/// </summary>
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
		/// <summary>
		/// Always straight down the z axis here, unlike Unity, which reads the device
		/// accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return new Vector3(0, 0, -1); } }
		public static int touchCount { get { return cur.touches.Length; } }
		public static Touch[] touches { get { return (Touch[])cur.touches.Clone(); } }
		public static Touch GetTouch(int i) { return cur.touches[i]; }
		/// <summary>
		/// Only button 0 can ever report a press here; any other button gives false.
		/// </summary>
		public static bool GetMouseButtonDown(int b) { return b == 0 && cur.mouse && !prev.mouse; }
		/// <summary>
		/// Each frame holds a single key, so at most one key reads as held at a time, unlike Unity,
		/// which tracks every key.
		/// </summary>
		public static bool GetKey(KeyCode k) { return k != KeyCode.None && cur.key == k; }
		public static bool GetKeyDown(KeyCode k) { return GetKey(k) && prev.key != k; }
		public static bool GetKeyUp(KeyCode k) { return k != KeyCode.None && prev.key == k && cur.key != k; }
		/// <summary>
		/// An unknown name maps to KeyCode.None and gives false here, unlike Unity, which throws an
		/// ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }

		internal static KeyCode Key(string name)
		{
			KeyCode k;
			if (name == "up" || name == "down" || name == "left" || name == "right") name += "arrow";
			if (name == "enter") name = "return";
			if (name.Length == 1 && char.IsDigit(name[0])) name = "alpha" + name;
			return Enum.TryParse(name.Replace(" ", ""), true, out k) ? k : KeyCode.None;
		}
	}

	// The device the start and the tests drive. Each call queues frames of input, played one per frame; thread-safe.
	public static class Device
	{
		const int MoveFrames = 4;

#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			Engine.BeforeFrame += Input.Update;
			Engine.OnGUIFrameBegin += GUI.BeginFrame;
			Engine.OnGUIFrameEnd += GUI.EndFrame;
		}

		static Touch T(int id, float x, float y, float dx, float dy, TouchPhase phase)
		{
			return new Touch { fingerId = id, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
		}

		static void Queue(params Input.Step[] steps) { lock (Input.queue) foreach (Input.Step s in steps) Input.queue.Enqueue(s); }

		public static void Tap(float x, float y)
		{
			Queue(new Input.Step { touches = new[] { T(0, x, y, 0, 0, TouchPhase.Began) }, mouse = true },
				new Input.Step { touches = new[] { T(0, x, y, 0, 0, TouchPhase.Ended) } });
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			List<Input.Step> steps = new List<Input.Step> { new Input.Step { touches = new[] { T(0, x1, y1, 0, 0, TouchPhase.Began) }, mouse = true } };
			float dx = (x2 - x1) / MoveFrames, dy = (y2 - y1) / MoveFrames;
			for (int i = 1; i <= MoveFrames; i++)
				steps.Add(new Input.Step { touches = new[] { T(0, x1 + dx * i, y1 + dy * i, dx, dy, TouchPhase.Moved) }, mouse = true });
			steps.Add(new Input.Step { touches = new[] { T(0, x2, y2, 0, 0, TouchPhase.Ended) } });
			Queue(steps.ToArray());
		}

		public static void Pinch(float x, float y, float fromDistance, float toDistance)
		{
			List<Input.Step> steps = new List<Input.Step>();
			float d = (toDistance - fromDistance) / MoveFrames;
			for (int i = 0; i <= MoveFrames + 1; i++)
			{
				float h = (fromDistance + d * Math.Min(i, MoveFrames)) / 2f, dh = i == 0 || i > MoveFrames ? 0 : d / 2f;
				TouchPhase p = i == 0 ? TouchPhase.Began : i > MoveFrames ? TouchPhase.Ended : TouchPhase.Moved;
				steps.Add(new Input.Step { touches = new[] { T(0, x - h, y, -dh, 0, p), T(1, x + h, y, dh, 0, p) }, mouse = p != TouchPhase.Ended });
			}
			Queue(steps.ToArray());
		}

		public static void Key(string name) { Queue(new Input.Step { key = Input.Key(name) }, new Input.Step()); }

		public static void Click(string text) { GUI.Pending(text, false); }

		public static void Type(string text) { GUI.Pending(text, true); }

		public static string DescribeGUI() { return GUI.Describe(); }
	}
}
