using UnityEngine;

[AddComponentMenu("UIHandlers/End Show")]
public class EndShowHandler : MonoBehaviour
{
	public SpriteText _text;
    public GameObject _performerRing;
    public UIButton _buttonCollect;
	public SimultaneousHarvestBehavior simultaneousHarvestBehavior;
	public int slot;
	
	private void Awake()
	{
		// Adding UIButton Click event as a method
		_buttonCollect.scriptWithMethodToInvoke = this;
		_buttonCollect.methodToInvoke = "CloseEndShow";
        
        
        
        // find and destroy prefab if exist as first child
		if (_performerRing.transform.GetChildCount() > 0)
		{
			Destroy(_performerRing.transform.GetChild(0).gameObject);
		}
	}
    
	/// <summary>
	/// Close this instance.
	/// </summary>
	private void CloseEndShow()
    {
        Debug.Log("EndShowHandler::CloseEndShow");
        
        // find and destroy prefab if exist as first child
		Destroy(_performerRing.transform.GetChild(0).gameObject);
        
        simultaneousHarvestBehavior.CollectAll();
        
        // Close the popup
		if (PopupManager.Instance != null)
			PopupManager.Instance.ClosePopup();
	}
}
