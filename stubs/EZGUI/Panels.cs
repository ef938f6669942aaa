// Stand-in for the EZ GUI asset: panels (UIPanelBase, UIPanel, UIPanelManager) and EZTransition.
// BringIn shows a panel (activates it recursively), Dismiss hides it (deactivates it recursively) and calls
// its dismiss delegates at the next frame, when the asset's transition would end; either one then calls and
// clears the temporary transition delegates.
using UnityEngine;

public class EZTransition
{
	public string name;
}

public class UIPanelBase : MonoBehaviour
{
	public delegate void DismissCompleteDelegate(UIPanelBase panel);
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	DismissCompleteDelegate dismissDelegate;
	TransitionCompleteDelegate tempTransitionDelegate;

	public void BringIn() { Transition(true, "Bring In Forward"); }
	public void Dismiss() { Transition(false, "Dismiss Forward"); }

	public void AddDismissDelegate(DismissCompleteDelegate del) { dismissDelegate += del; }
	public void RemoveDismissDelegate(DismissCompleteDelegate del) { dismissDelegate -= del; }
	public void CallDismissDelegate()
	{
		if (dismissDelegate != null)
			dismissDelegate(this);
	}

	public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { tempTransitionDelegate += del; }

	protected void Transition(bool bringIn, string name)
	{
		gameObject.SetActiveRecursively(bringIn);
		if (!bringIn)
			Engine.Post(CallDismissDelegate);
		TransitionCompleteDelegate del = tempTransitionDelegate;
		tempTransitionDelegate = null;
		if (del != null)
			del(this, new EZTransition { name = name });
	}
}

public class UIPanel : UIPanelBase
{
	// "Bring In ..." brings the panel in, "Dismiss ..." dismisses it.
	public void StartTransition(string transName)
	{
		if (transName.StartsWith("Bring In") || transName.StartsWith("Dismiss"))
			Transition(transName.StartsWith("Bring In"), transName);
	}
}

// Shows one of its panels at a time.
public class UIPanelManager : MonoBehaviour
{
	UIPanelBase curPanel;

	public UIPanelBase CurrentPanel { get { return curPanel; } }

	public void BringIn(UIPanelBase panel)
	{
		if (curPanel != null && curPanel != panel)
			curPanel.Dismiss();
		curPanel = panel;
		panel.BringIn();
	}

	public void BringIn(string panelName)
	{
		foreach (UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true))
			if (p.name == panelName)
			{
				BringIn(p);
				return;
			}
	}
}
