/*
 * Keeps one game object alive across level loads that owns the local player session, the save
 * file, the game clock and the sound and notification settings. Awake sets the save-document
 * parameters and restores settings from PlayerPrefs. StartSession builds a LocalPlayer, and the
 * two protected Save/Load methods then move its state and the advanced time into and out of a
 * SaveDocument. Scene changes run as coroutines that show a progress screen, load the Base level,
 * hand the work to SceneManager and hold _loadingScene while they run. Each frame, Update advances
 * the clock, checks the daily bonus and writes any save requested through Save(). Pause and quit
 * save at once, raise the activation events and queue a daily-bonus notification.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Game/Game Manager")]
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton; Awake never sets it, only the Instance getter fills it.
    /// </summary>
    private static GameManager _instance;
	
	public int _limitPlaceableByFriends;
	
    private LocalPlayer _localPlayer;

    /// <summary>
    /// Both SaveDocument.Load and document.Save use this name, so reads and writes always target
    /// the same file.
    /// </summary>
    public static readonly string SaveFilename = "game.dat";
	
    /// <summary>
    /// Read once in Awake to build the ItemDatabase.
    /// </summary>
    public ItemDataList[] _itemDataLists;
    /// <summary>
    /// Passed to every LocalPlayer that StartSession creates.
    /// </summary>
    public PlayerData _playerData;
    /// <summary>
    /// Its document is loaded into the fresh player whenever a new game starts instead of a saved
    /// one.
    /// </summary>
    public SaveDocumentAsset _initialGameSave;
	/// <summary>
	/// Every scene coroutine loads this level before asking SceneManager to build the actual scene.
	/// </summary>
	private static readonly string BaseLevel = "Base";

    private ItemDatabase _itemDatabase;

    public static GameManager Instance
    {
        get
        {
            // Falls back to a search of the loaded objects and returns null when none exists;
            // GameManagerSpawner relies on that null to decide whether to instantiate the prefab.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
 
            return _instance;
        }
    }

    public LocalPlayer LocalPlayer
    {
        get { return _localPlayer; }
    }

    private DateTime _currentTime;
	
	/// <summary>
	/// Offset added to real UTC to form CurrentTime; it changes only while the multiplier differs
	/// from 1, and it is saved and loaded with the player.
	/// </summary>
	private TimeSpan _advancedTime = TimeSpan.Zero;
	
	/// <summary>
	/// 1 means game time follows real time; see Update for how other values move the offset.
	/// </summary>
	private float _timeMultiplier = 1f;
	
	/// <summary>
	/// Mirrors the "resumeCounter" preference; it counts resumes between featured ads and is reset
	/// to 0 once one is shown.
	/// </summary>
	private int resumeCounter;

    public TimeSpan AdvancedTime
    {
        get { return _advancedTime; }
    }
	
	public float TimeMultiplier
	{
		get { return _timeMultiplier; }
		set { _timeMultiplier = value; }
	}
	
    /// <summary>
    /// Consumed and cleared by CheckPushNotification once a local scene has finished loading.
    /// </summary>
    private bool _hasPushNotification;
    public bool HasPushNotification
    {
        set { _hasPushNotification = value; }
    }

    private bool _isApplicationActivated;
    public bool IsApplicationActivated
    {
        get { return _isApplicationActivated; }
        set { _isApplicationActivated = value; }
    }

    /// <summary>
    /// True only between StartSession and EndSession; save, load, scene calls and most of Update do
    /// nothing while it is false.
    /// </summary>
    private bool _sessionRunning;
    /// <summary>
    /// Set by Save() and cleared by the next Update, so any number of Save calls in one frame
    /// produce a single write.
    /// </summary>
    private bool _savePending;
    /// <summary>
    /// True while a scene coroutine runs; LoadLocalScene, LoadScene and NewLocalScene refuse to
    /// start another until it clears.
    /// </summary>
    private bool _loadingScene;

    public bool LoadingScene
    {
        get { return _loadingScene; }
    }

    private bool _tutorialEnabled;

    public bool TutorialEnabled
    {
        get { return _tutorialEnabled; }
        set { _tutorialEnabled = value; }
    }

    private int _tutorialState;

    public int TutorialState
    {
        get { return _tutorialState; }
        set { _tutorialState = value; }
    }

    private bool _sfxEnabled = true;

    public bool SFXEnabled
    {
        get { return _sfxEnabled; }
        set
        {
            // Stores 2 for on and 1 for off, so that 0, which PlayerPrefs.GetInt returns for a
            // missing key, can mean "never set" in Awake.
            _sfxEnabled = value;
            if (_sfxEnabled)
                PlayerPrefs.SetInt("SFXEnabled", 2);
            else
                PlayerPrefs.SetInt("SFXEnabled", 1);
        }
    }

    private bool _musicEnabled = true;

    public bool MusicEnabled
    {
        get { return _musicEnabled; }
        set
        {
            // Same 2/1 encoding as SFXEnabled.
            _musicEnabled = value;
            if (_musicEnabled)
                PlayerPrefs.SetInt("MusicEnabled", 2);
            else
                PlayerPrefs.SetInt("MusicEnabled", 1);

            // If no object named "Music" exists, only the preference changes and nothing is muted.
            GameObject music = GameObject.Find("Music");
            if (music != null)
                music.GetComponent<AudioSource>().mute = !_musicEnabled;
        }
    }

    private bool _pushNotificationsEnabled = true;

    public bool PushNotificationsEnabled
    {
        get { return _pushNotificationsEnabled; }
        set
        {
            // Same 2/1 encoding; this setter only stores the preference, while the native
            // notification toggles are applied in Awake.
            _pushNotificationsEnabled = value;
            if (_pushNotificationsEnabled)
                PlayerPrefs.SetInt("PushNotificationsEnabled", 2);
            else
                PlayerPrefs.SetInt("PushNotificationsEnabled", 1);
        }
    }

    private NotificationsManager _notificationsManager;

    public NotificationsManager NotificationsManager
    {
        get { return _notificationsManager; }
    }

    /// <summary>
    /// Cleared when a gift send starts and set back to true only by SendGiftFailed.
    /// </summary>
    private bool _canSendGift = true;

    public bool CanSendGift
    {
        get { return _canSendGift; }
        set { _canSendGift = value; }
    }

    private GServeBootstrapFlow.SynchResult _synchResult = null;
    public GServeBootstrapFlow.SynchResult SynchResult
    {
        get { return _synchResult; }
        set { _synchResult = value; }
    }

    private void Awake()
    {
        // A second manager only logs here; it still runs the rest of Awake and is kept across
        // loads.
        if (_instance != null)
            Debug.LogError("You should bootstrap the GameManager once, don't put one on each scene");

        // Keeps the manager, its session and its NotificationsManager alive through the Base level
        // loads the coroutines perform.
        DontDestroyOnLoad(gameObject);

        // These static values apply to every SaveDocument, so they are set before any load or save
        // can run.
        SaveDocument.CurrentVersion = 1;
        SaveDocument.CurrentKey = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };
        SaveDocument.CurrentCrcKey = 0x81E265CF;

        _itemDatabase = new ItemDatabase(_itemDataLists);
		
        // A stored 0 means the key was never written, so the setting defaults to on (2).
        if (PlayerPrefs.GetInt("SFXEnabled") == 0)
        {
            PlayerPrefs.SetInt("SFXEnabled", 2);
        }
		
        if (PlayerPrefs.GetInt("MusicEnabled") == 0)
        {
            PlayerPrefs.SetInt("MusicEnabled", 2);
        }
        // "> 1" turns a stored 2 into true and 1 into false; assigning through the properties
        // writes the value back and applies the music mute.
        SFXEnabled = PlayerPrefs.GetInt("SFXEnabled") > 1;
        MusicEnabled = PlayerPrefs.GetInt("MusicEnabled") > 1;

        // A missing key leaves notifications on; the property setter then stores 2.
        if (PlayerPrefs.HasKey("PushNotificationsEnabled"))
        {
            if (PlayerPrefs.GetInt("PushNotificationsEnabled") == 0)
            {
                PlayerPrefs.SetInt("PushNotificationsEnabled", 2);
            }
            PushNotificationsEnabled = PlayerPrefs.GetInt("PushNotificationsEnabled") > 1;
        }
        else
        {
            PushNotificationsEnabled = true;
        }

        // With a stored value of 2 or more, the launch ad is allowed once the ad query answers in
        // Update; otherwise the count is raised and stored. Example: stored 1 becomes 2 with no ad
        // this launch, and the next launch reads 2 and sets the flag. A missing key is not written
        // here.
        if (PlayerPrefs.HasKey("resumeCounter"))
        {
            resumeCounter = PlayerPrefs.GetInt("resumeCounter", resumeCounter);
            if (resumeCounter >= 2)
            {
                bCanDisplayFeaturedAdsOnLaunch = true;
            }
            else
            {
                resumeCounter++;
                PlayerPrefs.SetInt("resumeCounter", resumeCounter);
            }
        }
        else
        {
            resumeCounter = 0;
        }

        // CNGS is started here and later paused, resumed and shut down by OnApplicationPause and
        // OnApplicationQuit.
        CNGS.Init(610);
        // Applies the notification preference read above to both the local and the push
        // notification systems.
        CLocalNotification.ToggleEnable(PushNotificationsEnabled);
        CPushNotification.ToggleEnable(PushNotificationsEnabled);

        _currentTime = DateTime.UtcNow;

        _sessionRunning = false;

        // Added to this same object so it persists with the manager.
        _notificationsManager = gameObject.AddComponent<NotificationsManager>();
    }

    public DateTime CurrentTime
    {
        get { return _currentTime; }
    }

    public ItemDatabase ItemDatabase
    {
        get { return _itemDatabase; }
    }

    [ContextMenu("Save")]
    public void Save()
    {
        if (!_sessionRunning)
            return;

        _savePending = true;
    }

    /// <summary>
    /// Writes player and advanced time into a new document, then, in the local player's scene, has
    /// SceneManager save its part first; a failure there returns false before the file is written.
    /// Returns true only after the file write succeeds, which also raises GameSaved.
    /// </summary>
    public bool SaveImmediately()
    {
        if (!_sessionRunning)
            return false;

        SaveDocument document = new SaveDocument();

        Save(document.Root, document);

        if (SceneManager.Instance != null && SceneManager.Instance.IsLocalPlayerScene)
            if (!SceneManager.Instance.SaveLocal())
                return false;

        if (document.Save(GameManager.SaveFilename))
        {
            OnGameSaved();
            return true;
        }

        return false;
    }

    public event EventHandler ApplicationDeactivated;
    public event EventHandler ApplicationActivated;
    public event EventHandler GameSaved;
    
    /// <summary>
    /// The manager subscribes to its own ApplicationDeactivated event, so each pause or quit sets
    /// IsApplicationActivated to false.
    /// </summary>
    public void Start()
    {
        ApplicationDeactivated += OnApplicationDeactivated;
		
		StartAnalytics();
    }
	
    /// <summary>
    /// forceLoad makes DoNewLocalScene reload Base even when a SceneManager is already present.
    /// </summary>
    public void NewSession(bool forceLoad)
    {
        StartSession();

        NewLocalScene(forceLoad);
    }
	
    /// <summary>
    /// Restarts the session, then either loads the save file and its scene or, when no file loads,
    /// falls back to a new game from the initial save.
    /// </summary>
    public void TryLoadSession()
    {
        StartSession();

        // try to load
        bool hasLoaded = Load();

        if (!hasLoaded)
        {
            NewLocalScene(false);
            return;
        }

        // true forces a Base reload and lets a failed local scene load fall back to a new local
        // scene.
        StartCoroutine(DoLoadLocalScene(true));
    }
	
    public void FinishSession()
    {
        EndSession();
    }
	
    public void LoadLocalScene()
    {
        if (!_sessionRunning)
            return;
		
        if (_loadingScene)
            return;

        StartCoroutine(DoLoadLocalScene(false));
    }

    public void LoadScene(string filename)
    {
        if (!_sessionRunning)
            return;

        if (_loadingScene)
            return;

        StartCoroutine(DoLoadScene(filename));
    }

    /// <summary>
    /// Ending a running session first drops the old player's LevelUp subscription; the clock is
    /// reset to real UTC for the new player.
    /// </summary>
    private void StartSession()
    {
        if (_sessionRunning)
            EndSession();

        _currentTime = DateTime.UtcNow;

        _localPlayer = new LocalPlayer(_playerData);
        _localPlayer.LevelUp += OnLocalPlayerLevelUp;

        _sessionRunning = true;
    }

    private void EndSession()
    {
        if (!_sessionRunning)
            return;

        // Unsubscribing before dropping the player stops an old player from raising level-up
        // popups after it is replaced.
        _localPlayer.LevelUp -= OnLocalPlayerLevelUp;
        _localPlayer = null;

        _sessionRunning = false;
    }

    /// <summary>
    /// Logs a timed STARTED_LOAD event with the GServe client id, or 0 without a GServeManager,
    /// then reads the file. A null document counts as failure and logs FAILED_TO_LOAD; otherwise
    /// the player is filled in and the timed event ended.
    /// </summary>
    private bool Load()
    {
        if (!_sessionRunning)
            return false;

		string[] paramKeys = {"PlayerID"};
		string[] paramValues = new string[1];
		if (GServeManager.Instance != null)
			paramValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			paramValues[0] = 0.ToString();
		GameAnalytics.LogEvent("STARTED_LOAD", paramKeys, paramValues, 1, true);
		
        SaveDocument document = SaveDocument.Load(SaveFilename);

        if (document != null)
        {
            Load(document.Root, document);
			GameAnalytics.EndTimedEvent("STARTED_LOAD", paramKeys, paramValues, 1);
            return true;
        }
		
		GameAnalytics.LogEvent("FAILED_TO_LOAD", paramKeys, paramValues, 1, false);

        return false;
    }

    private void NewLocalScene(bool forceLoad)
    {
        if (!_sessionRunning)
            return;

        if (_loadingScene)
            return;

        // The player is filled from the initial save before the coroutine starts, so
        // SceneManager.NewLocal sees that state.
        SaveDocument document = _initialGameSave.Document;

        Load(document.Root, document);

        StartCoroutine(DoNewLocalScene(forceLoad));
    }

    protected IEnumerator DoNewLocalScene(bool forceLoad)
    {
        ProgressControl.Instance.ShowProgressScreen();
        ProgressControl.Instance.StatusText = "Loading...";

        _loadingScene = true;

        // Without a SceneManager or when forced, Base is loaded; otherwise the current level is
        // reused.
        if (SceneManager.Instance == null || forceLoad)
        {
            AsyncOperation async = Application.LoadLevelAsync(BaseLevel);

            yield return async;
        }

        // One more frame passes after the load, so SceneManager.Instance is read only after the
        // new level has run its first frame.
        yield return null;

        SceneManager.Instance.NewLocal();

        // Unloads assets left unreferenced by the previous level and then collects garbage before
        // the progress screen is hidden.
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        ProgressControl.Instance.HideProgressScreen();

        _loadingScene = false;
    }

    protected IEnumerator DoLoadLocalScene(bool tryLoad)
    {
        ProgressControl.Instance.ShowProgressScreen();
        ProgressControl.Instance.StatusText = "Loading...";

        _loadingScene = true;

        // Base is reloaded when loading from a file, when no SceneManager exists or when the
        // current scene is not the local player's.
        if (tryLoad || (SceneManager.Instance == null) || !SceneManager.Instance.IsLocalPlayerScene)
        {
            AsyncOperation async = Application.LoadLevelAsync(BaseLevel);

            yield return async;
        }

        yield return null;

        // Only the tryLoad path falls back to a new local scene; a plain LoadLocalScene leaves the
        // scene as it is when LoadLocal fails.
        if (!SceneManager.Instance.LoadLocal() && tryLoad)
        {
            SceneManager.Instance.NewLocal();
        }

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        ProgressControl.Instance.HideProgressScreen();

        _loadingScene = false;

        // Any pending push notification popup is shown only after the local scene is up.
        CheckPushNotification();
    }

    /// <summary>
    /// Runs on each resume and once after the launch ad query answers. Trace from 0: the first
    /// resume makes 1, the second makes 2, the third shows the ad if a response has arrived and
    /// resets to 0. While no response has arrived the counter stays at 2.
    /// </summary>
    private void showFeaturedAds()
    {
        if (resumeCounter >= 2)
        {
            if (bCanDisplayFeaturedAds)
            {
                resumeCounter = 0;
                PlayerPrefs.SetInt("resumeCounter", resumeCounter);
                TapjoyInterface t = GameObject.Find("TapjoyInterface").GetComponent<TapjoyInterface>();
                t.showFeaturedAppFullScreenAd();
                bCanDisplayFeaturedAds = false;
            }
        }
        else
        {
            resumeCounter++;
            PlayerPrefs.SetInt("resumeCounter", resumeCounter);
        }
    }
	
    /// <summary>
    /// Saves the current state before leaving it, then always reloads Base and asks SceneManager to
    /// load the named file.
    /// </summary>
    protected IEnumerator DoLoadScene(string filename)
    {
        SaveImmediately();

        ProgressControl.Instance.ShowProgressScreen();
        ProgressControl.Instance.StatusText = "Loading...";

        _loadingScene = true;

        AsyncOperation async = Application.LoadLevelAsync(BaseLevel);

        yield return async;

        yield return null;

        SceneManager.Instance.Load(filename);

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        ProgressControl.Instance.HideProgressScreen();

        _loadingScene = false;
    }

    /// <summary>
    /// Pause saves, pauses CNGS, closes the analytics session and schedules the daily-bonus
    /// notification; resume reverses this, opens a new analytics session, clears pending
    /// notifications and may show a featured ad.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
		string[] paramKeys = {"PlayerID"};
		string[] paramValues = new string[1];
		if (GServeManager.Instance != null)
			paramValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			paramValues[0] = 0.ToString();
		
        if (pause)
        {
			OnApplicationDeactivated();
			SaveImmediately();
			
            CNGS.Pause();
			
			// Ends the timed SESSION_START event that StartAnalytics opened; resuming calls
			// StartAnalytics again to open a new one.
			GameAnalytics.EndTimedEvent("SESSION_START", paramKeys, paramValues, 1);
			GameAnalytics.LogEvent("APP_STOP", paramKeys, paramValues, 1);
			
            // Scheduled only with notifications enabled and a live player, at the player's daily
            // bonus time for the current game time converted to local time.
            if (GameManager.Instance != null && GameManager.Instance.NotificationsManager != null && PushNotificationsEnabled && LocalPlayer != null)
            {
                NotificationsManager.Notification localNotification =
                    new NotificationsManager.Notification(
                        NotificationsManager.NotificationType.DailyBonus,
                        "Return to your circus to receive your daily bonus",
                        LocalPlayer.DailyBonusTime(CurrentTime).ToLocalTime(),
                        "Open Circus"
                    );
                GameManager.Instance.NotificationsManager.Add(localNotification);
                NotificationsManager.SendNotifications();
            }
        }
        else
        {
            OnApplicationActivated();
			
            CNGS.Resume();
            TapjoyInterface t = GameObject.Find("TapjoyInterface").GetComponent<TapjoyInterface>();
            if (t)
            {
                t.OnResume();
            }
			
			StartAnalytics();
			
            if (GameManager.Instance != null && GameManager.Instance.NotificationsManager != null)
                NotificationsManager.ClearNotifications();

            showFeaturedAds();
        }
    }

    /// <summary>
    /// Invoked by name from the exit confirmation popup in Update; Application.Quit runs half a
    /// second later.
    /// </summary>
    public void ForceQuit()
    {
        StartCoroutine(CoQuit());
    }

    private IEnumerator CoQuit()
    {
        yield return new WaitForSeconds(0.5f);

        Application.Quit();
    }

    /// <summary>
    /// Schedules the same daily-bonus notification as a pause, shuts CNGS down, raises
    /// ApplicationDeactivated and makes a final save.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (GameManager.Instance != null && GameManager.Instance.NotificationsManager != null && PushNotificationsEnabled && LocalPlayer != null)
        {
            NotificationsManager.Notification localNotification =
            new NotificationsManager.Notification(
                NotificationsManager.NotificationType.DailyBonus,
                "Return to your circus to receive your daily bonus",
                LocalPlayer.DailyBonusTime(CurrentTime).ToLocalTime(),
                "Open Circus"
            );
            GameManager.Instance.NotificationsManager.Add(localNotification);
            NotificationsManager.SendNotifications();
        }
		
        CNGS.Destory();

        OnApplicationDeactivated();
		
        SaveImmediately();
    }

    public void OpenSocialMenu()
    {
        SocialMenu.Instance.OpenSocial();
    }

    public void OpenFriendMenu()
    {
        FriendsMenu.Instance.OpenFriendsMenu();
    }

    public void OpenShopMenu()
    {
        ShopMenu.Instance.OpenShop();
    }

    public void ClosePopup()
    {
        PopupManager.Instance.ClosePopup();
    }

    /// <summary>
    /// The tab is chosen before the shop opens, so it opens directly on that tab; GoToTrailers and
    /// GoToUpgrades work the same way.
    /// </summary>
    public void GoToTicketOffice()
    {
        PopupManager.Instance.ClosePopup();
        ShopMenu.Instance.GoToTab("TicketOffice");
        OpenShopMenu();
    }

    public void GoToTrailers()
    {
        PopupManager.Instance.ClosePopup();
        ShopMenu.Instance.GoToTab("Trailers");
        OpenShopMenu();
    }

    public void GoToUpgrades()
    {
        PopupManager.Instance.ClosePopup();
        ShopMenu.Instance.GoToTab("Tents");
        OpenShopMenu();
    }

    /// <summary>
    /// Requires a live _localPlayer; the keys "LocalPlayer" and "AdvancedTime" must match those
    /// read by Load below.
    /// </summary>
    protected void Save(SaveObject saveObject, SaveDocument document)
    {
        SaveObject localPlayer = new SaveObject();

        _localPlayer.Save(localPlayer, document);

        saveObject["LocalPlayer"] = localPlayer;

        saveObject["AdvancedTime"] = SaveUtils.SaveTimeSpan(_advancedTime);
    }

    /// <summary>
    /// Overwrites the current player's state and the advanced time, so it needs StartSession to
    /// have created _localPlayer first.
    /// </summary>
    protected void Load(SaveObject saveObject, SaveDocument document)
    {
        _localPlayer.Load(saveObject["LocalPlayer"] as SaveObject, document);

        _advancedTime = SaveUtils.LoadTimeSpan(saveObject["AdvancedTime"]);
    }

    protected void OnGameSaved()
    {
        if (GameSaved != null)
            GameSaved(this, EventArgs.Empty);
    }

    protected void OnApplicationDeactivated()
    {
        if (ApplicationDeactivated != null)
            ApplicationDeactivated(this, EventArgs.Empty);
    }
    protected void OnApplicationActivated()
    {
        if (ApplicationActivated != null)
            ApplicationActivated(this, EventArgs.Empty);
    }
    /// <summary>
    /// Becomes true once the ad query returns and false again after an ad is shown.
    /// </summary>
    private bool bCanDisplayFeaturedAds;
    /// <summary>
    /// Frames spent waiting for the ad query to answer.
    /// </summary>
    private int failCount;
    /// <summary>
    /// Set in Awake when the stored resume count allows an ad on launch; consumed at most once.
    /// </summary>
    private bool bCanDisplayFeaturedAdsOnLaunch;

    /// <summary>
    /// Public flags set from outside this class: one asks for an ad query, the other waits for its
    /// answer.
    /// </summary>
    public bool requestFeaturedApp;
    public bool displayFeaturedApp;
    private void Update()
    {
        // Orientation flips are handled even when no session is running, before the session check
        // below.
        if ((Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) &&
            (Screen.orientation == ScreenOrientation.Portrait))
        {
            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
        }
        else if ((Input.deviceOrientation == DeviceOrientation.Portrait) &&
            (Screen.orientation == ScreenOrientation.PortraitUpsideDown))
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }

        if (!_sessionRunning)
            return;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape handling order: a dismissable popup, then the shop when no tutorial runs,
            // then an exit confirmation only if no popup is showing at all.
            if (PopupManager.Instance.isDismissablePopup)
            {
                // Close a dismissable popup
                ClosePopup();
            }
            else if (ShopMenu.Instance.ShowingShop && !TutorialManager.Instance.RunningTutorial)
            {
                // Close the shop if it is open
                ShopMenu.Instance.CloseShop();
            }
            else if (!PopupManager.Instance.isPopup)
            {
                PopupInfo popup = new PopupInfo();
                popup.PopupID = 0;
                popup.Title = string.Empty;
                popup.Message = "Would you like to exit the game?";
                popup.ButtonOneLabel = "Exit";
                // Buttons invoke methods by name on this component, so ForceQuit and ClosePopup
                // must keep these names.
                popup.ButtonOneScriptToInvoke = this;
                popup.ButtonOneMethodToInvoke = "ForceQuit";
                popup.ButtonTwoLabel = "Cancel";
                popup.ButtonTwoScriptToInvoke = this;
                popup.ButtonTwoMethodToInvoke = "ClosePopup";
                popup.ButtonCancelScriptToInvoke = this;
                popup.ButtonCancelMethodToInvoke = "ClosePopup";

                PopupManager.Instance.ShowPopup(popup);
            }
        }

		// Only the part of elapsed time beyond real time is added. Example: multiplier 3 with a
		// 0.02 s frame adds 0.04 s, so game time runs three times as fast; at 1 nothing is added,
		// and below 1 the offset shrinks.
		_advancedTime += TimeSpan.FromSeconds(Time.deltaTime * (_timeMultiplier - 1f));
		
		_currentTime = DateTime.UtcNow + _advancedTime;

        // The daily bonus is checked every frame against the game clock, not real time.
        LocalPlayer.CheckDailyBonus(_currentTime);

        if (_savePending)
        {
            // The flag is cleared before saving, so a failed save is not retried until Save is
            // called again.
            _savePending = false;

            SaveImmediately();
        }

        if (requestFeaturedApp)
        {
            TapjoyInterface t = GameObject.Find("TapjoyInterface").GetComponent<TapjoyInterface>();
            if (t)
            {
                t.queryFeaturedApp();
                requestFeaturedApp = false;
            }
        }
        if (displayFeaturedApp)
        {
            if (!requestFeaturedApp)
            {
                TapjoyInterface t = GameObject.Find("TapjoyInterface").GetComponent<TapjoyInterface>();
                if (t)
                {
                    // While the query is still waiting, after more than 10 such frames the counter
                    // resets and a fresh query is sent on the next frame.
                    if (t.getFeaturedAppQueryState())
                    {
                        // We haven't gotten the Tapjoy response back yet...
                        failCount++;

                        // Submit another request every 10 frames
                        if (failCount > 10)
                        {
                            failCount = 0;
                            requestFeaturedApp = true;   //Re-request the app.
                        }
                    }
                    else
                    {
                        // We've got a valid response from Tapjoy.

                        bCanDisplayFeaturedAds = true;
                        // The launch ad is tried once, on the first answer after launch.
                        if (bCanDisplayFeaturedAdsOnLaunch)
                        {
                            bCanDisplayFeaturedAdsOnLaunch = false;
                            showFeaturedAds();
                        }
                    }
                }
            }
        }

        // Called every frame only while a session runs, since Update returns earlier otherwise.
        GameAnalytics.Update();
    }

    private void OnLocalPlayerLevelUp(object sender, LocalPlayer.LevelUpEventArgs levelUpEventArgs)
    {
		// Logs the player's level after the level-up with the GServe client id, or 0 without a
		// GServeManager, then shows the level-up popup if a PopupManager exists.
		string[] paramKeys = {"PlayerID", "PlayerLevel"};
		string[] paramValues = new string[2];
		if (GServeManager.Instance != null)
			paramValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			paramValues[0] = 0.ToString();
		paramValues[1] = Instance.LocalPlayer.Level.ToString();
		GameAnalytics.LogEvent("LEVEL_UP", paramKeys, paramValues, 2, false);
        if (PopupManager.Instance)
        {
            PopupManager.Instance.ShowLevelUp(levelUpEventArgs);
        }
    }

    /// <summary>
    /// Only CurrencyExchange items whose purchase through BuyItem succeeds add both currency
    /// amounts; otherwise it returns false without touching the currencies here.
    /// </summary>
    public bool ExchangeCurrency(ItemData itemData)
    {
        if (itemData.ItemType == ItemType.CurrencyExchange && LocalPlayer.BuyItem(itemData))
        {
            LocalPlayer.SoftCurrency += itemData.CurrencyExchangeData.SoftCurrency;
            LocalPlayer.HardCurrency += itemData.CurrencyExchangeData.HardCurrency;
			
			// Paying hard currency for soft currency logs HARD_TO_SOFT_CURRENCY; otherwise any
			// gain of hard currency logs BUY_HARD_CURRENCY_SUCCESS with the item name and amount.
			if (itemData.Cost.HardCurrency > 0 && itemData.CurrencyExchangeData.SoftCurrency > 0)
			{
				string[] paramKeys = {"PlayerID", "PlayerLevel"};
				string[] paramValues = new string[2];
				if (GServeManager.Instance != null)
					paramValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				else
					paramValues[0] = 0.ToString();
				paramValues[1] = LocalPlayer.Level.ToString();
				GameAnalytics.LogEvent("HARD_TO_SOFT_CURRENCY", paramKeys, paramValues, 2, false);
			}
			else if (itemData.CurrencyExchangeData.HardCurrency > 0)
			{
				string[] paramKeys = {"PlayerID", "ItemID", "HardCurrency"};
				string[] paramValues = new string[3];
				if (GServeManager.Instance != null)
					paramValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				else
					paramValues[0] = 0.ToString();
				paramValues[1] = itemData.Name;
				paramValues[2] = itemData.CurrencyExchangeData.HardCurrency.ToString();
				GameAnalytics.LogEvent("BUY_HARD_CURRENCY_SUCCESS", paramKeys, paramValues, 3, false);
			}
            // Saving is deferred to the next Update.
            Save();
            return true;
        }
        return false;
    }
	
	public void SendGift()
	{
		PopupManager.Instance.ClosePopup();
		// Nothing is sent unless a friend's scene is being visited; gifting is disabled before the
		// send coroutine starts.
		if (GServeManager.Instance.FriendVisit != null)
		{
			Instance.CanSendGift = false;
            StartCoroutine(GServeRemoteUserManager.Instance.SendGift(GServeManager.Instance.FriendVisit, "Coins", 0, 0, 100, 0, 0));
		}
	}
	
	public void SendGiftSuccess()
	{
		// Confirms the send and lets SceneManager, when present, pop the gift reward.
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = "Success";
		popup.Message = "You sent a gift to your friend.";
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = PopupManager.Instance;
		popup.ButtonOneMethodToInvoke = "ClosePopup";
		popup.IconOneID = 0;
		PopupManager.Instance.ShowPopup(popup);
		if (SceneManager.Instance != null)
			SceneManager.Instance.PopGiftReward();
	}
	
	public void SendGiftFailed()
	{
		// Gifting is enabled again and the gift balloon shown so the player can retry.
		GameManager.Instance.CanSendGift = true;
		SceneManager.Instance.ShowGiftBalloon();
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = "Send gift Failed";
		popup.Message = "Try to send a gift to your friend later.";
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = PopupManager.Instance;
		popup.ButtonOneMethodToInvoke = "ClosePopup";
		popup.IconOneID = 0;
		PopupManager.Instance.ShowPopup(popup);
	}
	
	/// <summary>
	/// Called from Start and on every resume; it opens a timed SESSION_START event and logs device,
	/// hardware, OS and application key events, each tagged with the GServe client id or 0.
	/// </summary>
	void StartAnalytics()
	{
		GameAnalytics.StartSession("YOUR_ANALYTICS_APP_KEY");
		GameAnalytics.SetDebugLogEnabled(false);
		GameAnalytics.SetShowErrorInLogEnabled(true);
		GameAnalytics.SetSessionReportsOnCloseEnabled(true);
		GameAnalytics.SetEventLoggingEnabled(true);
		if (GServeManager.Instance != null)
			GameAnalytics.SetPlayerID(GServeManager.Instance.LocalUser.GetClientID());
		else
			GameAnalytics.SetPlayerID(0);
		string[] sessionKeys = {"PlayerID"};
		string[] sessionValues = new string[1];
		if (GServeManager.Instance != null)
			sessionValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			sessionValues[0] = 0.ToString();
		GameAnalytics.LogEvent("SESSION_START", sessionKeys, sessionValues, 1, true);
		GameAnalytics.LogEvent("APP_START", sessionKeys, sessionValues, 1);
		string[] deviceKeys = {"PlayerID", "DeviceID"};
		string[] deviceValues = new string[2];
		if (GServeManager.Instance != null)
			deviceValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			deviceValues[0] = 0.ToString();
		deviceValues[1] = iPhoneSettings.uniqueIdentifier;
		GameAnalytics.LogEvent("DEVICE_IDENTIFICATION", deviceKeys, deviceValues, 2, false);
		// The device's unique identifier doubles as the analytics user id.
		GameAnalytics.SetUserID(deviceValues[1]);
		string[] hardwareKeys = {"PlayerID", "Version"};
		string[] hardwareValues = new string[2];
		if (GServeManager.Instance != null)
			hardwareValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			hardwareValues[0] = 0.ToString();
		hardwareValues[1] = iPhoneSettings.generation.ToString();
		GameAnalytics.LogEvent("HARDWARE_VERSION", hardwareKeys, hardwareValues, 2);
		string[] osKeys = {"PlayerID", "Version"};
		string[] osValues = new string[2];
		if (GServeManager.Instance != null)
			osValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			osValues[0] = 0.ToString();
		osValues[1] = SystemInfo.operatingSystem;
		GameAnalytics.LogEvent("IOS_VERSION", osKeys, osValues, 2);
		string[] appKeyKeys = {"PlayerID", "Key"};
		string[] appKeyValues = new string[2];
		if (GServeManager.Instance != null)
			appKeyValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		else
			appKeyValues[0] = 0.ToString();
		appKeyValues[1] = "YOUR_ANALYTICS_APP_KEY";
		GameAnalytics.LogEvent("APPLICATION_KEY", appKeyKeys, appKeyValues, 2);
	}

	void StopAnalytics()
	{
		GameAnalytics.StopSession();
	}
		
	/// <summary>
	/// Subscribed to ApplicationDeactivated in Start.
	/// </summary>
	void OnApplicationDeactivated(object sender, EventArgs args)
	{
		IsApplicationActivated = false;
	}
	
	public void CheckPushNotification()
	{
		// The flag is cleared after the popup is queued, so each notification produces one popup;
		// OK invokes ReceivedPushNotification by name.
		if (_hasPushNotification)
		{
			PopupInfo popup = new PopupInfo();
			popup.PopupID = 0;
			popup.ButtonOneLabel = "OK";
			popup.ButtonOneMethodToInvoke = "ReceivedPushNotification";
			popup.ButtonOneScriptToInvoke = this;
			popup.Title = "Push Notification";
            if (GServeManager.Instance != null)
            {
                popup.Message = GServeManager.Instance.PushNotificationHandler.PopupText;
            }
            else
            {
                popup.Message = "Welcome to Circus City, click to receive your rewards.";
            }
			PopupManager.Instance.ShowPopup(popup);
			_hasPushNotification = false;
		}
	}

	void ReceivedPushNotification()
	{
		// The reward is applied only when a GServeManager exists; the popup is closed in both
		// cases.
		if (GServeManager.Instance != null)
			LocalPlayer.ApplyReward(GServeManager.Instance.PushNotificationHandler.NotificationReward);
		PopupManager.Instance.ClosePopup();
	}
}
