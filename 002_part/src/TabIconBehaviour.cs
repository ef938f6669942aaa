using UnityEngine;

public class TabIconBehaviour : MonoBehaviour 
{
	public UIPanelTab tabParent;
	private PackedSprite packedSprite;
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
			packedSprite.PlayAnimInReverse(0);
			tabParent.SetState(UIPanelTab.State.Open);
		}
		else
		{
			packedSprite.SetCurFrame(0);
			tabParent.SetState(UIPanelTab.State.Closed);
		}
	}
}
