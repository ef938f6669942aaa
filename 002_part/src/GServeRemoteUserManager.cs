using UnityEngine;
using System.Collections;

/// <summary>
/// The player's friends on the service and the gifts between them: the friend list and the friends'
/// LOCALUSERDATA (GServeRemoteUserData), a friend's circus for a visit, gifts sent and the received
/// gifts (GiftList of GServeGiftData). Each operation is a coroutine that ends when
/// GServeCustomNotificationHandler has set its state from the service's reply.
/// </summary>
public class GServeRemoteUserManager
{
	public enum GiftSendState
	{
		Sending,
		SendSuccess,
		SendFail
	}

	public enum RefreshState
	{
		Idle,
		Refreshing
	}

	public enum DownloadState
	{
		Downloading,
		DownloadSuccess,
		DownloadFailed
	}

	private static GServeRemoteUserManager _instance;

	public static GServeRemoteUserManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GServeRemoteUserManager();
			return _instance;
		}
	}

	public GiftSendState GiftSendingState = GiftSendState.SendSuccess;
	public bool GiftRecevingState;
	public RefreshState RefreshFriendListState = RefreshState.Idle;
	public bool IsUpdateAllFriendsData;
	public DownloadState downloadFriendsCircusState = DownloadState.DownloadFailed;

	private ArrayList _giftList = new ArrayList();
	private ArrayList _friends = new ArrayList();

	/// <summary>Received gifts (GServeGiftData), filled by UpdateGiftList.</summary>
	public ArrayList GiftList
	{
		get { return _giftList; }
	}

	/// <summary>The friends' data (GServeRemoteUserData), filled by UpdateAllFriendsData.</summary>
	public ArrayList Friends
	{
		get { return _friends; }
	}

	public IEnumerator RefreshFriendList()
	{
		RefreshFriendListState = RefreshState.Refreshing;
		CNGS.LocalUser.LoadFriendListFromServer((int)CNGSConst.SocialNetworkType.FACEBOOK);
		while (RefreshFriendListState == RefreshState.Refreshing)
			yield return null;
	}

	public IEnumerator UpdateAllFriendsData()
	{
		CNGS.ProfileManager.ClearFriendRegistry();
		_friends.Clear();

		CNGSRemoteUserList friendList = CNGS.LocalUser.GetFriendList();
		for (int i = 0; i < friendList.Size(); ++i)
		{
			GServeRemoteUserData remoteUserData = new GServeRemoteUserData(friendList.GetElementAt(i));
			CNGS.ProfileManager.RegisterFriendData(remoteUserData);
			_friends.Add(remoteUserData);
		}

		IsUpdateAllFriendsData = true;
		if (!CNGS.ProfileManager.LoadAllFriendsData())
			IsUpdateAllFriendsData = false;
		while (IsUpdateAllFriendsData)
			yield return null;
	}

	/// <summary>
	/// Downloads the friend's circus (their GServeManager.LocalDataFilename) to
	/// GServeManager.FriendDataFilename and opens it in the game.
	/// </summary>
	public IEnumerator VisitFriend(CNGSRemoteUser friend)
	{
		downloadFriendsCircusState = DownloadState.Downloading;
		CNGSContentManager.GetContentFriend(friend.GetClientID(), GServeManager.LocalDataFilename);
		while (downloadFriendsCircusState == DownloadState.Downloading)
			yield return null;

		if (downloadFriendsCircusState == DownloadState.DownloadSuccess)
		{
			GServeManager.Instance.FriendVisit = friend;
			QuestManager.Instance.SendQuestEvent(QuestType.QuestVisit, "Friend");
			GameManager.Instance.LoadScene(GServeManager.FriendDataFilename);
		}
	}

	public IEnumerator SendGift(CNGSRemoteUser friend, string description, int itemId, int quantity, int softCurrency, int hardCurrency, int experience)
	{
		GiftSendingState = GiftSendState.Sending;
		friend.SendGift(description, itemId, quantity, softCurrency, hardCurrency, experience);
		while (GiftSendingState == GiftSendState.Sending)
			yield return null;

		if (GiftSendingState == GiftSendState.SendSuccess)
			GameManager.Instance.SendGiftSuccess();
		else
			GameManager.Instance.SendGiftFailed();
	}

	/// <summary>
	/// Syncs the message queue from the service and rebuilds GiftList from its gift envelopes.
	/// </summary>
	public IEnumerator UpdateGiftList(System.Action callback)
	{
		CNGSMessageQueue queue = GServeManager.Instance.LocalUser.GetMessageQueue();
		GiftRecevingState = false;
		queue.SyncAllFromServer();
		yield return null;
		while (queue.IsBusyReading())
			yield return null;

		_giftList.Clear();
		int count = queue.GetNumMessagesToProcess();
		for (int i = 0; i < count; ++i)
		{
			if (queue.GetEnvelopeType(i) != (long)CNGSMessageQueue.EnvelopeType.GIFT)
				continue;

			GServeGiftData gift = new GServeGiftData();
			gift.messageId = queue.GetMessageId(i);
			gift.senderId = queue.GetSenderId(i);
			gift.nickName = queue.GetSenderNickname(i);
			gift.msgType = queue.GetMessageSubType(i);
			gift.msgText = queue.GetMessageText(i);
			gift.softCurrencyQuantity = queue.GetSoftCurrencyQuantity(i);
			gift.hardCurrencyQuantity = queue.GetHardCurrencyQuantity(i);
			gift.experienceQuantity = queue.GetExperienceQuantity(i);
			gift.itemQuantity = queue.GetItemQuantity(i);
			gift.itemType = queue.GetItemType(i);
			_giftList.Add(gift);
		}

		callback();
	}
}
