/*
 * Holds the name label and invite button for one row of a social list. Other code reads them
 * through properties.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Social List Item")]
public class SocialListItemHandler : MonoBehaviour
{
    public SpriteText _playerName;
    public UIButton _inviteButton;
	
    #region Public Properties
    
    public UIButton InviteButton
    {
        get { return _inviteButton; }
    }
    
    public SpriteText PlayerName
    {
        get { return _playerName; }
    }
    #endregion
}
