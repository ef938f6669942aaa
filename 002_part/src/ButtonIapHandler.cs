/*
 * Gives read-only access to the parts of a purchase button set in the inspector. These are the
 * loading indicator and its text, a light sprite, the currency, description and name labels, and
 * the coin and ticket item icons.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Button Iap")]
public class ButtonIapHandler : MonoBehaviour 
{
    public Transform _loading;
    public SpriteRoot _lightSprite;
	public SpriteText _loadingText;
	public SpriteText _currencyText;
	public SpriteText _descriptionText;
	public SpriteText _nameText;
	public Transform _itemCoin;
	public Transform _itemTicket;
	
	public Transform Loading
	{ 
		get { return _loading; }
	}
	
    public SpriteRoot LightSprite
    {
        get { return _lightSprite; }
    }
    
	public SpriteText LoadingText
	{ 
		get { return _loadingText; }
	}

	public SpriteText CurrencyText
	{
		get { return _currencyText; }
	}
	 
	public SpriteText DescriptionText
	{
		get { return _descriptionText; }
	}

	public Transform ItemCoin
	{
		get { return _itemCoin; }
	}

	public Transform ItemTicket
	{
		get { return _itemTicket; }
	}

	public SpriteText NameText
	{
		get { return _nameText; }
	}	
}
