using UnityEngine;

[AddComponentMenu("UIHandlers/Recipes Banner")]
public class RecipesBannerHandler : MonoBehaviour
{
	public UIScrollList _scrollList;

	#region Public Properties
	
	/** This script holds the reference to UI Scroll List */
	public UIScrollList ScrollList
	{
		get { return _scrollList; }
	}
	
	#endregion
}
