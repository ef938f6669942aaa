/*
 * Keeps a tab's icon and state in step with its panel manager each frame: the tab is Open when its
 * panel is current, otherwise Closed.
 */
using UnityEngine;

public class TabIconBehaviour : MonoBehaviour 
{
	public UIPanelTab tabParent;
	private PackedSprite packedSprite;
	private bool open;
	// Use this for initialization
	void Start () 
	{
		packedSprite = gameObject.GetComponent<PackedSprite>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(tabParent.panel == tabParent.panelManager.CurrentPanel)	
		{
			// The open flag makes the reverse animation start once per opening instead of every
			// frame.
			if(!open)
				packedSprite.PlayAnimInReverse(0);
			open = true;
			tabParent.SetState(UIPanelTab.State.Open);
		}
		else
		{
			open = false;
			packedSprite.SetCurFrame(0);
			tabParent.SetState(UIPanelTab.State.Closed);
		}
	}
}
