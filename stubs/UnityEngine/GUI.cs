// Stands in for the Unity 3.x engine: immediate-mode GUI (GUI, GUIStyle, GUISkin). Nothing is drawn: each control is
// recorded (kind, text), and a click or typed text from Device reaches the next control drawn with that text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public TextAnchor alignment;
		public float fixedWidth, fixedHeight;
		public int fontSize;
		public bool wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
			alignment = other.alignment; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; fontSize = other.fontSize; wordWrap = other.wordWrap;
		}
		/// <summary>
		/// Each read builds a new style here, unlike Unity, which hands back one shared instance.
		/// </summary>
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(),
			window = new GUIStyle(), scrollView = new GUIStyle(), verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle(),
			horizontalScrollbar = new GUIStyle(), horizontalScrollbarThumb = new GUIStyle();
	}

	public class GUI
	{
		static readonly object sync = new object();
		static List<string> drawn = new List<string>(), lastFrame = new List<string>();
		static readonly List<string> clicks = new List<string>();
		static readonly List<string> typed = new List<string>();

		public static GUISkin skin = new GUISkin();
		public static bool enabled = true;
		public static Color color = Color.white;
		public static int depth;

		internal static void BeginFrame() { drawn = new List<string>(); enabled = true; color = Color.white; }
		internal static void EndFrame() { lock (sync) lastFrame = drawn; }
		internal static void Pending(string text, bool type) { lock (sync) (type ? typed : clicks).Add(text); }
		internal static string Describe() { lock (sync) return lastFrame.Count > 0 ? string.Join("\n", lastFrame) + "\n" : ""; }

		static void Record(string kind, string text) { drawn.Add(kind + ": " + text + (enabled ? "" : " (disabled)")); }
		static string Name(Texture t) { return t != null ? t.name : ""; }

		// True when a pending click names this text (and the GUI is enabled); the click is used up.
		static bool Clicked(string text)
		{
			lock (sync)
			{
				if (!enabled || !clicks.Contains(text ?? "")) return false;
				clicks.Remove(text ?? "");
			}
			return true;
		}

		static string Typed(string text, int maxLength)
		{
			lock (sync)
			{
				if (!enabled || typed.Count == 0) return text;
				text = typed[0];
				typed.RemoveAt(0);
			}
			return maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		/// <summary>
		/// The position and style of every control below are ignored; only the kind and text are
		/// recorded.
		/// </summary>
		public static void Label(Rect position, string text) { Record("Label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text); }
		public static void Label(Rect position, Texture image) { Record("Label", Name(image)); }
		public static void Box(Rect position, string text) { Record("Box", text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text); }
		/// <summary>
		/// Draws nothing here, unlike Unity, which draws the texture into the rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }

		/// <summary>
		/// Returns true only when Device.Click has queued this exact text, unlike Unity, which
		/// tests mouse or touch events against the position.
		/// </summary>
		public static bool Button(Rect position, string text) { Record("Button", text); return Clicked(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, Texture image) { return Button(position, Name(image)); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			Record("Toggle", text + (value ? " [x]" : " [ ]"));
			return Clicked(text) ? !value : value;
		}

		public static int Toolbar(Rect position, int selected, string[] texts) { return Items("Toolbar", selected, texts); }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Items("SelectionGrid", selected, texts); }

		static int Items(string kind, int selected, string[] texts)
		{
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				Record(kind, texts[i] + (i == selected ? " (selected)" : ""));
				if (result == selected && Clicked(texts[i])) result = i;
			}
			return result;
		}

		public static string TextField(Rect position, string text) { return TextField(position, text, 0); }
		public static string TextField(Rect position, string text, int maxLength) { text = Typed(text, maxLength); Record("TextField", text); return text; }
		public static string TextArea(Rect position, string text) { return TextArea(position, text, 0); }
		public static string TextArea(Rect position, string text, int maxLength) { text = Typed(text, maxLength); Record("TextArea", text); return text; }

		/// <summary>
		/// Returns the scroll position unchanged and clips nothing, unlike Unity, which moves it
		/// with user input.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
