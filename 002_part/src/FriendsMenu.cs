using System.Collections;
using UnityEngine;

/// <summary>
/// The player's friends on the service, with their level and XP; a friend's visit button opens the
/// friend's circus.
/// </summary>
[AddComponentMenu("UIHandlers/Friends Menu")]
public class FriendsMenu : MonoBehaviour
{
	private static FriendsMenu _instance;

	public static FriendsMenu Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(FriendsMenu)) as FriendsMenu;
			}

			return _instance;
		}
	}

	public UIPanelBase _friendsPanel;
	public UIScrollList _scrollList;
	public GameObject _listItemPrefab;

	private void OnDestroy()
	{
		_instance = null;
	}

	public void OpenFriendsMenu()
	{
		_friendsPanel.BringIn();
		_scrollList.ClearList(true);

		if (GServeManager.Instance != null && GServeManager.Instance.Connected)
		{
			StartCoroutine(LoadFriends());
		}
	}

	private IEnumerator LoadFriends()
	{
		ProgressControl.Instance.ShowProgressScreen("Loading friends...");

		yield return StartCoroutine(GServeRemoteUserManager.Instance.RefreshFriendList());
		yield return StartCoroutine(GServeRemoteUserManager.Instance.UpdateAllFriendsData());

		ProgressControl.Instance.HideProgressScreen();

		foreach (GServeRemoteUserData friendData in GServeRemoteUserManager.Instance.Friends)
		{
			GameObject item = Instantiate(_listItemPrefab) as GameObject;
			FriendsListItemHandler handler = item.GetComponent<FriendsListItemHandler>();
			handler.PlayerName.Text = friendData.GetFriend().GetNickName();
			handler.Level.Text = friendData._baseData._level.ToString();
			handler.XP.Text = friendData._baseData._xp.ToString();
			handler._visitButton.data = friendData;
			handler._visitButton.AddInputDelegate(OnVisit);

			_scrollList.AddItem(item);
		}

		_scrollList.RepositionItems();
	}

	private void CloseFriendsMenu()
	{
		StopAllCoroutines();
		ProgressControl.Instance.HideProgressScreen();
		_scrollList.ClearList(true);
		_friendsPanel.Dismiss();
	}

	private void OnVisit(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;
		}

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ItemButton button = ptr.targetObj.transform.gameObject.GetComponent<ItemButton>();
			GServeRemoteUserData friendData = button.data as GServeRemoteUserData;

			CloseFriendsMenu();
			GameManager.Instance.StartCoroutine(GServeRemoteUserManager.Instance.VisitFriend(friendData.GetFriend()));
		}
	}
}
