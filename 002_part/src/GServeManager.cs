using UnityEngine;
using System.Collections;

/// <summary>
/// Owns the game's service client (CNGS): registers GServeCustomNotificationHandler, receives the
/// service's replies on this GameObject ("NotifyHandler"), pumps CNGS.Update every frame, and keeps
/// the login, upload, download and sync states that the handler sets. It runs GServeBootstrapFlow once
/// at start. CNGS.Init is done by GameManager.Awake; this sets up in Start, after every Awake.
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

	// The player's circus (the scene save) as a content file on the service; a downloaded circus,
	// the player's own or a friend's, is written under this name in SaveDocument.GetSavePath().
	public static string LocalDataFilename = "circus.dat";
	// Where the player's own circus goes when it is downloaded only to be compared (IsServerDataTemp).
	public static string ServerDataFilename = "circus_server.dat";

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
	/// Uploads the player's circus (the scene save) as LocalDataFilename; ends when the service has answered.
	/// </summary>
	public IEnumerator UploadLocalData()
	{
		string filename = SaveDocument.GetSavePath() + "/" + SceneManager.SaveFilename;
		if (!System.IO.File.Exists(filename))
			yield break;

		byte[] data = System.IO.File.ReadAllBytes(filename);
		CurrentUploadState = UploadState.Idle;
		CNGSContentManager.UploadContent(LocalDataFilename, data, data.Length);

		while (CurrentUploadState == UploadState.Idle)
			yield return null;
	}
}
