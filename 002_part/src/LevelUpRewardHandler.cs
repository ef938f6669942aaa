using UnityEngine;

[AddComponentMenu("UIHandlers/Level Up Reward")]
public class LevelUpRewardHandler : MonoBehaviour
{
	public SpriteText _levelReached;
	public SpriteText _hardCurrencyRewarded;
	public SpriteText _itemsUnlocked;
    public GameObject _unlockedItemLeft;
    public GameObject _unlockedItemCenter;
    public GameObject _unlockedItemRight;
    public GameObject _decorationUnlockedImage;
    public UIButton _buttonContinue;
    public UIButton _buttonFacebookPublish;
    
    private int _level;
	
    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }
    
	private void Awake()
	{
		// Adding UIButton Click event as a method
		_buttonContinue.scriptWithMethodToInvoke = this;
		_buttonContinue.methodToInvoke = "CloseLevelUp";

		// Adding UIButton Click event as a method
		_buttonFacebookPublish.scriptWithMethodToInvoke = this;
		_buttonFacebookPublish.methodToInvoke = "FacebookPublish";
        
        if (!GServeManager.Instance.FacebookConnected)
        {
            _buttonFacebookPublish.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _buttonFacebookPublish.gameObject.SetActiveRecursively(true);
        }
	}
    
	#region Public Properties
	
	/** This script holds the reference to Level Reached */
	public SpriteText LevelReached
	{
		get { return _levelReached; }
	}


	/** This script holds the reference to Hard Currency Rewarded*/
	public SpriteText HardCurrencyRewarded
	{
		get { return _hardCurrencyRewarded; }
	}


	/** This script holds the reference to Items Unlocked*/
	public SpriteText ItemsUnlocked
	{
		get { return _itemsUnlocked; }
	}


	/** This script holds the reference to Unlocked Item ImageLeft */
	public GameObject UnlockedItemLeft
	{
		get { return _unlockedItemLeft; }
	}


	/** This script holds the reference to Unlocked Item Image Center */	
    public GameObject UnlockedItemCenter
    {
        get { return _unlockedItemCenter; }
    }


    /** This script holds the reference to Unlocked Item Image Right */   
    public GameObject UnlockedItemRight
    {
        get { return _unlockedItemRight; }
    }


    /** This script holds the reference to Decoration Unlocked Image */
	public GameObject DecorationUnlockedImage
	{
		get { return _decorationUnlockedImage; }
	}

	/** This script hold the reference for continue button */
    public UIButton ButtonContinue
	{
		get { return _buttonContinue; }
	}
	
	/** This script hold the reference for facebook publish button */
    public UIButton ButtonFacebookPublish
	{
		get { return _buttonFacebookPublish; }
	}	
	#endregion
	
	#region Event Handlers
	
	/// <summary>
	/// Closes the level up popup.
	/// </summary>
	private void CloseLevelUp()
    {
        Debug.Log("LevelUpRewardHandler::CloseLevelUp");
        
        // Close the popup
		if (PopupManager.Instance != null)
			PopupManager.Instance.ClosePopup();
	}
	
	/// <summary>
	/// Facebooks an brag publish.
	/// </summary>
	private void FacebookPublish()
    {
        Debug.Log("LevelUpRewardHandler::FacebookBragPublish");
        
        string braggingText = string.Empty;
		
        //brag about the top three
        SimultaneousHarvestBehavior performer =
            SceneManager.Instance.Scene.GetPlaceableByComponent<SimultaneousHarvestBehavior>();
        
        if (performer)
        {
            HarvestRecipe[] recipes = performer.ProductionRecipeSlots;
            int count = recipes.Length;
            foreach(HarvestRecipe recipe in recipes) { if (recipe == null) count--; }
            
            foreach(HarvestRecipe recipe in recipes)
            {
                if (recipe == null )
                {
                    // Break the loop when not enough recipes to process
                    if (count < 1)
                    {
                        break;
                    }
                    
                    continue;
                }
				
                if (count == 1)
                {
                    braggingText = string.Format("{0} is now performing!", recipe.Name);
                }
                else if (braggingText == string.Empty)
                {
                    braggingText = string.Format("{0}", recipe.Name);
                }
                else
                {
                    braggingText = string.Format("{0}, {1}", braggingText, recipe.Name);
                }
            }
            
            if (braggingText.LastIndexOf(',') > 0)
            {
                int lastCommaIndex = braggingText.LastIndexOf(',');
                int subStringStart = lastCommaIndex + 1;
                int subStringLength = (braggingText.Length - subStringStart);
                
                braggingText =
                    string.Format("{0} and{1} {2}",
                        braggingText.Substring(0, lastCommaIndex),
                        braggingText.Substring(subStringStart, subStringLength),
                        "are now performing!");
            }
            
        }
        
        Reward reward = new Reward(false);
        reward.SoftCurrency = _level * 100;
        
        GameManager.Instance.LocalPlayer.ApplyReward(reward);
        PopupManager.Instance.ShowSimplePopup("Congratulations", "You have received " + (_level * 100) + " coins for posting to your Wall!", PopupManager.PopupWindowType.Small);
	}
	
	#endregion
}
