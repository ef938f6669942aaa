using UnityEngine;

[AddComponentMenu("UIHandlers/Recipes List Item")]
public class RecipesListItemHandler : MonoBehaviour
{
	public UIButton _button;
	public SpriteText _nameText;
	public SpriteText _costText;
	public SpriteText _rewardText;
	public SpriteText _durationText;
    public GameObject _infoLocked;
    public SpriteText _infoLockedText;
	public Transform _imageSpritePos;

	#region Public Properties
    
    public GameObject InfoLocked
    {
        get { return _infoLocked; }
    }
    
    public SpriteText InfoLockedText
    {
        get { return _infoLockedText; }
    }
	
	/** This script holds the reference to the recipe button */
	public UIButton Button
	{
		get { return _button; }
	}

	/** Holds the reference to the Name Banner sprite position*/
	public Transform ImageSpritePos
	{
		get { return _imageSpritePos; }
	}

	/** This script hold the reference to the cost label */
	public SpriteText CostText
	{
		get { return _costText; }
	}

	/** This script hold the reference to the duration time label */
	public SpriteText DurationText
	{
		get { return _durationText; }
	}

	/** This script hold the reference to the name label */
	public SpriteText NameText
	{
		get { return _nameText; }
	}

	/** This script hold the reference to the reward label */
	public SpriteText RewardText
	{
		get { return _rewardText; }
	}	
	#endregion
}
