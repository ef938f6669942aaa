// Stand-in for the EZ GUI asset: pointer input (POINTER_INFO, EZInputDelegate) and the controls (UIButton,
// UIProgressBar, UISlider, UIPanelTab, UIBtnChangePanel, UIScrollList, UIListItemContainer). UIManager.Tap
// delivers a tap to a control's OnInput; its input delegates get it first.
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { TAP, MOVE, DRAG }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

// What a tap reaches.
public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	bool controlIsEnabled { get; set; }
	void OnInput(ref POINTER_INFO ptr);
}

public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	[SerializeField] protected bool m_controlIsEnabled = true;
	public object data;
	protected EZInputDelegate inputDelegate;

	public bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }
	public object Data { get { return data; } set { data = value; } }
	GameObject IUIObject.gameObject { get { return gameObject; } }
	Transform IUIObject.transform { get { return transform; } }

	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public AudioClip soundOnClick;

	// The input delegates first, then the method (unless a delegate disabled the button).
	public override void OnInput(ref POINTER_INFO ptr)
	{
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && controlIsEnabled && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	public float Value;
}

public class UISlider : AutoSpriteControlBase
{
}

// A tab brings its panel in through its panel manager.
public class UIPanelTab : AutoSpriteControlBase
{
	public enum State { Open, Closed }

	public UIPanelManager panelManager;
	public UIPanel panel;
	State state;

	public void SetState(State s) { state = s; }

	public override void OnInput(ref POINTER_INFO ptr)
	{
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && panelManager != null && panel != null)
			panelManager.BringIn(panel);
	}
}

// A button that brings in the panel of that name through its panel manager.
public class UIBtnChangePanel : AutoSpriteControlBase
{
	public UIPanelManager panelManager;
	public string panel = "";

	public virtual void Start() { }

	public override void OnInput(ref POINTER_INFO ptr)
	{
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && panelManager != null)
			panelManager.BringIn(panel);
	}
}

// Keeps its items in order under itself; nothing is laid out or drawn.
public class UIScrollList : MonoBehaviour, IUIObject
{
	public static Vector2 ScreenDivisor = new Vector2(1f, 1f);

	[SerializeField] protected bool m_controlIsEnabled = true;
	Vector2 viewableArea;
	List<GameObject> items = new List<GameObject>();
	float scrollPos;
	EZInputDelegate inputDelegate;

	public bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }
	GameObject IUIObject.gameObject { get { return gameObject; } }
	Transform IUIObject.transform { get { return transform; } }
	public int Count { get { return items.Count; } }
	public float ScrollPosition { get { return scrollPos; } }

	public void AddItem(GameObject item)
	{
		item.transform.parent = transform;
		items.Add(item);
	}
	public GameObject GetItem(int index) { return items[index]; }
	public void RemoveItem(int index, bool destroy)
	{
		GameObject item = items[index];
		items.RemoveAt(index);
		if (destroy)
			Destroy(item);
	}
	public void ClearList(bool destroy)
	{
		while (items.Count > 0)
			RemoveItem(items.Count - 1, destroy);
	}
	// Forgets the items and leaves them as they are (their owner releases them).
	public void DetargetList() { items.Clear(); }
	// The items keep their order; there is no layout to compute.
	public void RepositionItems() { }
	public void ScrollListTo(float pos) { scrollPos = Mathf.Clamp01(pos); }
	public void SetViewableAreaPixelDimensions(Camera cam, int w, int h) { viewableArea = new Vector2(w, h); }

	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }
	public void OnInput(POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}
	void IUIObject.OnInput(ref POINTER_INFO ptr) { OnInput(ptr); }
}

public class UIListItemContainer : MonoBehaviour
{
	// The item's controls stay where they are; the stand-in needs no list of them.
	public void ScanChildren() { }
}
