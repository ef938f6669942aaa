using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Linq;

/// <summary>
/// Owns the game's service client (CNGS): registers GServeCustomNotificationHandler, receives the
/// service's replies on this GameObject ("NotifyHandler"), pumps CNGS.Update every frame, and keeps
/// the login, upload, download and sync states that the handler sets. It runs GServeBootstrapFlow once
/// at start, and opens the gift inbox when the service announces gifts. CNGS.Init is done by
/// GameManager.Awake; this sets up in Start, after every Awake. It lives in the park's level and is
/// kept when the park is loaded again: the copy that the level brings then goes at once.
/// </summary>
public class GServeManager : MonoBehaviour
{
	public enum LoginState
	{
		Idle,
		Logged,
		Canceled,
		Fail,
		AccountConflict
	}

	public enum UploadState
	{
		Idle,
		Uploaded,
		Fail
	}

	public enum DownloadState
	{
		Idle,
		Downloaded,
		Fail
	}

	public enum LocalDataState
	{
		Synchronized,
		Unsynchronized
	}

	// The player's circus (the scene save with the player's part of the game save) as a content file
	// on the service, and, in SaveDocument.GetSavePath(), the device's copy of the circus it last
	// uploaded or downloaded (the local data).
	public static string LocalDataFilename = "circus.dat";
	// Where the player's own circus goes when it is downloaded only to be compared (IsServerDataTemp).
	public static string ServerDataFilename = "circus_server.dat";
	// Where a friend's circus is downloaded for a visit, apart from the player's own.
	public static string FriendDataFilename = "circus_friend.dat";

	private static GServeManager _instance;

	public static GServeManager Instance
	{
		get { return _instance; }
	}

	public LoginState CurrentLoginState = LoginState.Idle;
	public LoginState GameCenterLoginState = LoginState.Idle;
	public LoginState FacebookLoginState = LoginState.Idle;

	public bool IncentiveOfferCheckState;
	public bool PostIncentiveState;
	public bool HasUpdateAvailable;
	public bool IsServerDataTemp;

	public UploadState CurrentUploadState = UploadState.Idle;
	public DownloadState CurrentDownloadState = DownloadState.Idle;
	public LocalDataState LocalDataSyncState = LocalDataState.Unsynchronized;

	private GServeLocalUserData _localUserData;
	private bool _conflict;
	private bool _keepServerData;

	public CNGSLocalUser LocalUser
	{
		get { return CNGS.LocalUser; }
	}

	public GServerRemotePushNotificationHandler PushNotificationHandler { get; set; }

	/// <summary>The friend whose circus is being visited, or null at home.</summary>
	public CNGSRemoteUser FriendVisit { get; set; }

	public bool Connected
	{
		get { return CurrentLoginState == LoginState.Logged; }
	}

	public bool FacebookConnected
	{
		get { return FacebookLoginState == LoginState.Logged; }
	}

	private void Awake()
	{
		if (_instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		CNGS.RegisterNotificationHandler(new GServeCustomNotificationHandler());
		CNGS.SetNotifyCallBackHandler(gameObject.name, "NotifyHandler");

		_localUserData = new GServeLocalUserData();
		CNGS.ProfileManager.RegisterSaveRestoreInterface(_localUserData, new GServeLocalUserData(), new GServeLocalUserData());

		StartCoroutine(new GServeBootstrapFlow().Run());
	}

	private void Update()
	{
		CNGS.Update(Time.deltaTime);

		// The service announced gifts: the list is read again, and the inbox opens when it holds any.
		if (GServeRemoteUserManager.Instance.GiftRecevingState)
		{
			StartCoroutine(GServeRemoteUserManager.Instance.UpdateGiftList(OnGiftListUpdated));
		}
	}

	private void OnGiftListUpdated()
	{
		if (GServeRemoteUserManager.Instance.GiftList.Count > 0)
		{
			PopupManager.Instance.ShowReceivedGift();
		}
	}

	// Replies of the service arrive here by UnitySendMessage.
	private void NotifyHandler(string message)
	{
		CNGS.NotifyHandler(message);
	}

	public void OnPostedMessage()
	{
		Debug.Log("GServeManager::OnPostedMessage");
	}

	/// <summary>
	/// Copies the player's level and XP into LOCALUSERDATA (what friends see of the player) and saves
	/// it, locally and to the service.
	/// </summary>
	public void SaveLocalUserData()
	{
		LocalPlayer player = GameManager.Instance.LocalPlayer;
		if (player == null)
			return;

		_localUserData._deviceID = iPhoneSettings.uniqueIdentifier;
		_localUserData._level = player.Level;
		_localUserData._xp = player.Xp;

		ArrayList collections = new ArrayList();
		CNGS.ProfileManager.GetAllRegisteredCollections(collections);
		CNGS.ProfileManager.Save(collections, true);
	}

	/// <summary>
	/// Downloads the online circus to ServerDataFilename and compares it with the local data. When they
	/// differ (the online circus was saved from elsewhere, or this device never synchronized), the
	/// conflict popup lets the player keep the device's circus, which is then uploaded, or the online
	/// one, which then replaces the device's saves and is loaded. Else the device's circus is uploaded.
	/// </summary>
	public IEnumerator SynchronizeLocalData()
	{
		IsServerDataTemp = true;
		CurrentDownloadState = DownloadState.Idle;
		CNGSContentManager.GetContentSelf(LocalDataFilename);
		while (CurrentDownloadState == DownloadState.Idle)
			yield return null;
		IsServerDataTemp = false;

		string path = SaveDocument.GetSavePath() + "/";
		if (CurrentDownloadState == DownloadState.Downloaded
			&& (!File.Exists(path + LocalDataFilename) || !File.ReadAllBytes(path + LocalDataFilename).SequenceEqual(File.ReadAllBytes(path + ServerDataFilename))))
		{
			_conflict = true;
			PopupManager.Instance.ShowConflict(GetConflictInfo());
			while (_conflict)
				yield return null;

			if (_keepServerData)
			{
				// The game and scene saves each read their own part of the circus.
				File.Copy(path + ServerDataFilename, path + LocalDataFilename, true);
				File.Copy(path + ServerDataFilename, path + GameManager.SaveFilename, true);
				File.Copy(path + ServerDataFilename, path + SceneManager.SaveFilename, true);
				GameManager.Instance.TryLoadSession();
				yield break;
			}
		}

		yield return StartCoroutine(UploadLocalData());
	}

	private ConflictInfo GetConflictInfo()
	{
		string[] device = Describe(LocalDataDocument());
		string[] online = Describe(SaveDocument.Load(ServerDataFilename));

		ConflictInfo info = new ConflictInfo();
		info.Message = "The circus on this device and your online circus differ. Which one do you want to keep?";
		info.DeviceLevel = device[0];
		info.DeviceXP = device[1];
		info.DeviceCoins = device[2];
		info.DeviceTickets = device[3];
		info.DeviceDate = device[4];
		info.DeviceTime = device[5];
		info.ButtonDeviceScriptToInvoke = this;
		info.ButtonDeviceMethodToInvoke = "KeepDeviceData";
		info.OnlineLevel = online[0];
		info.OnlineXP = online[1];
		info.OnlineCoins = online[2];
		info.OnlineTickets = online[3];
		info.OnlineDate = online[4];
		info.OnlineTime = online[5];
		info.ButtonOnlineScriptToInvoke = this;
		info.ButtonOnlineMethodToInvoke = "KeepServerData";
		return info;
	}

	// Level, XP, coins, tickets, date and time of a circus.
	private static string[] Describe(SaveDocument document)
	{
		SaveObject player = document.Root["LocalPlayer"] as SaveObject;
		DateTime time = SaveUtils.LoadDateTime(document.Properties["SaveTime"]).ToLocalTime();
		return new string[] { ((int)player["Level"]).ToString(), ((int)player["Xp"]).ToString(),
			((int)player["SoftCurrency"]).ToString(), ((int)player["HardCurrency"]).ToString(),
			time.ToString("yyyy-MM-dd"), time.ToString("HH:mm") };
	}

	// The conflict popup's buttons.
	private void KeepDeviceData()
	{
		_keepServerData = false;
		_conflict = false;
		PopupManager.Instance.ClosePopup();
	}

	private void KeepServerData()
	{
		_keepServerData = true;
		_conflict = false;
		PopupManager.Instance.ClosePopup();
	}

	// The update popup's button: the store page of the new version.
	private void OpenUpdatePage()
	{
		PopupManager.Instance.ClosePopup();
		Application.OpenURL(ProjectSettings.AppleStoreAppLink);
	}

	/// <summary>
	/// The player's circus as saved now, in one document: the scene save with the player's part of the
	/// game save (level, XP, coins, tickets...) and the time it was taken.
	/// </summary>
	private static SaveDocument LocalDataDocument()
	{
		GameManager.Instance.SaveImmediately();

		SaveDocument document = SaveDocument.Load(SceneManager.SaveFilename);
		SaveDocument game = SaveDocument.Load(GameManager.SaveFilename);
		if (document == null || game == null)
			return null;

		document.Root["LocalPlayer"] = game.Root["LocalPlayer"];
		document.Root["AdvancedTime"] = game.Root["AdvancedTime"];
		document.Properties["SaveTime"] = SaveUtils.SaveDateTime(DateTime.UtcNow);
		return document;
	}

	/// <summary>
	/// Uploads the player's circus as LocalDataFilename, kept as the local data; ends when the service
	/// has answered.
	/// </summary>
	public IEnumerator UploadLocalData()
	{
		SaveDocument document = LocalDataDocument();
		if (document == null || !document.Save(LocalDataFilename))
			yield break;

		byte[] data = File.ReadAllBytes(SaveDocument.GetSavePath() + "/" + LocalDataFilename);
		CurrentUploadState = UploadState.Idle;
		CNGSContentManager.UploadContent(LocalDataFilename, data, data.Length);

		while (CurrentUploadState == UploadState.Idle)
			yield return null;
	}
}
