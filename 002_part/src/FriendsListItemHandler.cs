/*
 * Holds the labels, buttons and Big Top transform for one row of a friends list. Other code reads
 * them through read-only properties to fill in and wire up the row.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Friends List Item")]
public class FriendsListItemHandler : MonoBehaviour
{
    public SpriteText _playerName;
	public SpriteText _xp;
	public SpriteText _level;
    public UIButton _gameCenterButton;
    public UIButton _facebookButton;
	/// <summary>
	/// Stored as an ItemButton but handed out through the UIButton-typed VisitButton property.
	/// </summary>
	public ItemButton _visitButton;
	public Transform _bigTopTransform;
	
	#region Public Properties
	
	public UIButton FacebookButton
	{
		get { return _facebookButton; }
	}

	public UIButton GameCenterButton
	{
		get { return _gameCenterButton; }
	}

	public SpriteText PlayerName
	{
		get { return _playerName; }
	}
	
	public SpriteText Level
	{
		get { return _level; }
	}
    
    public SpriteText XP
    {
        get { return _xp; }
    }

	/** This script holds the reference to Visit button */
	public UIButton VisitButton
	{
		get { return _visitButton; }
	}

	/** This script holds the reference to the Big Top transform */
	public Transform BigTopTransform
	{
		get { return _bigTopTransform; }
	}	
	#endregion
}
