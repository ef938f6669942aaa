/*
 * Panel-change button that, after its own base input handling, also passes each pointer input on
 * to the assigned scroll list when one is set.
 */
using UnityEngine;

public class ButtonChangePanel : UIBtnChangePanel
{
	public UIScrollList scrollList;

	public override void Start()
	{
		base.Start();
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		base.OnInput(ref ptr);

		if (scrollList!=null)
		{
			scrollList.OnInput(ptr);			
		}
	}
}
