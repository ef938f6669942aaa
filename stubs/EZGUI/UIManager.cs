// Stand-in for the EZ GUI asset: UIManager and EZScreenPlacement. UIManager sits on the UI camera's object
// (mainCamera is that camera). For the start and tests: Tap(path) delivers a tap to the control at a
// GameObject path, DescribeControls() lists the active controls and texts, one a line.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	public bool blockInput;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
				s_instance = (UIManager)FindObjectOfType(typeof(UIManager));
			return s_instance;
		}
	}

	public static Camera mainCamera
	{
		get { return instance != null ? instance.GetComponent<Camera>() : null; }
	}

	// A tap on the control at that path ("Root/Child/Button", "List/Item#2" for the second child of that
	// name): false if there is none, or it is inactive, disabled or hidden, or input is blocked.
	public static bool Tap(string path)
	{
		if (instance != null && instance.blockInput)
			return false;
		GameObject go = Find(path);
		IUIObject control = go != null && go.active ? ControlOf(go) : null;
		if (control == null || !control.controlIsEnabled || (control is SpriteRoot && ((SpriteRoot)control).IsHidden()))
			return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = control;
		control.OnInput(ref ptr);
		return true;
	}

	// One line per active control ("<type> <path> \"<texts>\"", a scroll list's "scroll <position>", "(disabled)"
	// when so) and per text outside the controls; hidden ones are left out.
	public static string DescribeControls()
	{
		var sb = new StringBuilder();
		foreach (Object o in FindObjectsOfType(typeof(MonoBehaviour)))
		{
			var b = (MonoBehaviour)o;
			if (b is IUIObject && !(b is SpriteRoot && ((SpriteRoot)b).IsHidden()))
			{
				var texts = new List<string>();
				Texts(b.transform, texts, true);
				sb.Append(b.GetType().Name + " " + PathOf(b.transform) + " \"" + string.Join(" | ", texts.ToArray()) + "\"");
				if (b is UIScrollList)
					sb.Append(" scroll " + ((UIScrollList)b).ScrollPosition.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
				sb.Append(((IUIObject)b).controlIsEnabled ? "\n" : " (disabled)\n");
			}
			else if (b is SpriteText && !((SpriteText)b).IsHidden() && !InControl(b.transform))
				sb.Append("SpriteText " + PathOf(b.transform) + " \"" + Line(((SpriteText)b).Text) + "\"\n");
		}
		return sb.ToString();
	}

	static IUIObject ControlOf(GameObject go)
	{
		foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			if (b is IUIObject)
				return (IUIObject)b;
		return null;
	}

	// The shown texts of a control and of its children that are no controls themselves.
	static void Texts(Transform t, List<string> texts, bool top)
	{
		if (!t.gameObject.active || (!top && ControlOf(t.gameObject) != null))
			return;
		SpriteText st = t.GetComponent<SpriteText>();
		if (st != null && !st.IsHidden())
			texts.Add(Line(st.Text));
		foreach (Transform c in t)
			Texts(c, texts, false);
	}

	static bool InControl(Transform t)
	{
		for (; t != null; t = t.parent)
			if (ControlOf(t.gameObject) != null)
				return true;
		return false;
	}

	static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		GameObject go = GameObject.Find(parts[0]);
		for (int i = 1; i < parts.Length && go != null; i++)
		{
			string[] name = parts[i].Split('#');
			int n = name.Length > 1 ? int.Parse(name[1]) : 1;
			Transform found = null;
			foreach (Transform c in go.transform)
				if (c.name == name[0] && --n == 0)
					found = c;
			go = found != null ? found.gameObject : null;
		}
		return go;
	}

	static string PathOf(Transform t)
	{
		if (t.parent == null)
			return t.name;
		int n = 1;
		foreach (Transform c in t.parent)
		{
			if (c == t)
				break;
			if (c.name == t.name)
				n++;
		}
		return PathOf(t.parent) + "/" + t.name + (n > 1 ? "#" + n : "");
	}

	static string Line(string s)
	{
		return s == null ? "" : s.Replace("\n", "\\n");
	}
}

public class EZScreenPlacement : MonoBehaviour
{
	// Pixels per world unit on this device (Bootstrapper sets it).
	public static Vector2 ScreenDivisor = new Vector2(1f, 1f);

	public Vector3 screenPos;

	public void PositionOnScreen(Vector3 pos) { screenPos = pos; }
}
