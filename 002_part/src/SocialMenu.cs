/*
 * Builds a scrollable list of the local user's Facebook friends, one prefab row per friend, and
 * sends an invite when a row's button is tapped. OpenSocial brings in the panel, empties the list
 * and fills it. Each row's invite button is enabled only when the game's friend list has no remote
 * user with that social network ID and the offer manager reports no earlier invite. OnInvite reads
 * the ID back from the tapped button and sends the invite. The static Instance is looked up lazily
 * and cleared in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// Invites the player's Facebook friends to play. Each friend is a SocialListItemHandler row; a
/// friend who plays already or was invited before has no invite button to press.
/// </summary>
[AddComponentMenu("UIHandlers/Social Menu")]
public class SocialMenu : MonoBehaviour
{
	private static SocialMenu _instance;

	public static SocialMenu Instance
	{
		get
		{
			// The scene is searched only while the cached reference is null; if no SocialMenu
			// exists, callers get null.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SocialMenu)) as SocialMenu;
			}

			return _instance;
		}
	}

	public UIPanelBase _socialPanel;
	public UIScrollList _scrollList;
	public GameObject _listItemPrefab;
	public string _inviteMessage = "Come and build your own circus with me!";
	public string _gameLink = "http://www.example.com/game";
	public string _linkDescription = "Join my circus";
	public string _imageUrl = "http://www.example.com/game/icon.png";

	private void OnDestroy()
	{
		// Clearing the cache makes the next Instance access search the scene again instead of
		// returning this destroyed object.
		_instance = null;
	}

	public void OpenSocial()
	{
		_socialPanel.BringIn();
		// Destroys the rows from an earlier opening, so reopening the menu does not add every
		// friend a second time.
		_scrollList.ClearList(true);

		int snType = (int)CNGSConst.SocialNetworkType.FACEBOOK;
		CNGSSocialInterface facebook = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.FACEBOOK);
		CNGSRemoteUserList friendList = CNGS.LocalUser.GetFriendList();

		int friendCount = facebook.GetFriendsCount();
		for (int i = 0; i < friendCount; i++)
		{
			string socialNetworkID = facebook.GetFriendIDAtIndex(i);

			GameObject item = Instantiate(_listItemPrefab) as GameObject;
			SocialListItemHandler handler = item.GetComponent<SocialListItemHandler>();
			handler.PlayerName.Text = facebook.GetFriendNameAtIndex(i);
			// The friend's ID travels on the button itself; OnInvite casts it back to a string
			// from the tapped button.
			handler.InviteButton.data = socialNetworkID;
			handler.InviteButton.AddInputDelegate(OnInvite);
			handler.InviteButton.controlIsEnabled = friendList.FindRemoteUserBySNID(snType, socialNetworkID) == null &&
			                                        !CNGSOfferManager.WasPreviouslyInvited(snType, socialNetworkID);

			_scrollList.AddItem(item);
		}

		_scrollList.RepositionItems();
	}

	private void CloseSocial()
	{
		_scrollList.ClearList(true);
		_socialPanel.Dismiss();
	}

	private void OnInvite(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;
		}

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
			string socialNetworkID = button.data as string;

			int ret = CNGSOfferManager.SendInvite((int)CNGSConst.SocialNetworkType.FACEBOOK, socialNetworkID, _inviteMessage, false,
			                                     _gameLink, _linkDescription, _imageUrl);
			// A return of 0 counts as success; disabling the button then matches the rule
			// OpenSocial applies to friends already invited.
			if (ret == 0)
			{
				button.controlIsEnabled = false;
			}
			else
			{
				PopupManager.Instance.ShowSimplePopup("Invite failed", "Please try again later.", PopupManager.PopupWindowType.Small);
			}
		}
	}
}
