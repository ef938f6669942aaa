/*
 * Drives an immediate-mode GUI test screen over the CNGS game-services API, with one tab per
 * feature area. Awake configures CNGS, takes one social interface per network, registers the
 * notification handler and the profile save and restore objects, and registers push notifications.
 * Update and the pause and quit hooks keep CNGS in step with the app's lifecycle. OnGUI draws a
 * shared header and then calls one test method for the selected tab. Results of asynchronous calls
 * come back through the shared notifier object, whose flags and messages the tabs read to gate
 * buttons and show status.
 */
using System;
using UnityEngine;
using System.Collections;

public class TESTGServer : MonoBehaviour {
	/// <summary>
	/// The array order is the tab index, so OnGUI's tabIndex branches 0 to 7 must keep the same
	/// order as these labels.
	/// </summary>
	private string[] tabStrings = {"User Login", "Friends", "Gift/Message","Incentives", "Profile", "Content", "Download", "About"};
	
	public TESTGServer() {}

	// Game settings
	const int GAME_APP_ID = 42;
	const string GAME_VERSION_MAJOR = "1";
	const string GAME_VERSION_MINOR = "0";
	const string GAME_VERSION_MICRO = "0";
	const string GAME_SERVER_URL = "http://game-stage.example/game/";
	
	const string DEBUG_DOWNLOAD_SERVERURL = "http://s3.amazonaws.com/example-bucket/";
	
	const string GOFFER_SERVER_URL = "http://offers-preprod.example/gOffer/";
	
	/// <summary>
	/// Public static values handed to each social interface's SetAppID in Awake, so they must be
	/// set before Awake runs.
	/// </summary>
	public static string FACEBOOK_APP_ID     = "YOUR_FACEBOOK_APP_ID";
	public static string TWITTER_APP_ID      = "YOUR_TWITTER_CONSUMER_KEY";
	public static string TWITTER_CONSUMER_KEY      = "YOUR_TWITTER_CONSUMER_KEY";
	public static string TWITTER_CONSUMER_SECRETE  = "YOUR_TWITTER_CONSUMER_SECRET";
	
	public static string MYSPACE_CONSUMER_KEY = "YOUR_MYSPACE_CONSUMER_KEY";
	public static string MYSPACE_CONSUMER_SECRETE = "YOUR_MYSPACE_CONSUMER_SECRET";
	
	/// <summary>
	/// Awake runs before any Update or OnGUI, so every field that those methods read without a null
	/// check is created here: labelStyle, the social interfaces, notifier and the three attribute
	/// objects.
	/// </summary>
	void Awake() {
		
		// One centred white label style, shared by every centred label on all tabs.
		labelStyle = new GUIStyle();
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.normal.textColor = Color.white;
		scrollPosition = Vector2.zero;
		
		// Initial CNGS
		CNGS.Init(GAME_APP_ID);
		
		// Set attributes
		CNGS.SetClientVersion(GAME_VERSION_MAJOR, GAME_VERSION_MINOR, GAME_VERSION_MICRO);		
		// The server, offer and download URLs are all set right after Init and before any login or
		// request can be made from the GUI.
		CNGS.SetServerURL(GAME_SERVER_URL);
		
		// Set gOffer Server
		CNGS.SetGOfferURL(GOFFER_SERVER_URL);
		
		// Set download server url
		CNGSDirectFileDownload.SetDownloadServerURL(DEBUG_DOWNLOAD_SERVERURL);
		
		CNGS.SetMessagePollPeriod(0);
		
		// Initial social networks
		gamecenter = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.GameCenter);
		// Each interface is fetched once and kept in a field, so every tab calls the same instance
		// for a given network.
		facebook = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.Facebook);
		twitter  = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.Twitter);	
		myspace  = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.MySpace);

		// Set your own APP ID
		facebook.SetAppID(FACEBOOK_APP_ID, string.Empty);
		twitter.SetAppID(TWITTER_APP_ID, TWITTER_CONSUMER_SECRETE);
		myspace.SetAppID(MYSPACE_CONSUMER_KEY, MYSPACE_CONSUMER_SECRETE);
		
		// The notifier is shared with CNGS and with every tab, holding login state per network,
		// the log ring buffer and the busy flags that gate content, profile and friend-data
		// requests.
		notifier = new TESTCustomNotificationHandler();
		CNGS.RegisterNotificationHandler(notifier);
		// Native callbacks reach this object by its GameObject name and the method name
		// "NotifyHandler", so renaming either breaks delivery without a compile error.
		CNGS.SetNotifyCallBackHandler(gameObject.name, "NotifyHandler");
		
		// Only the working copy gets starting values; the local and server copies start empty and
		// are filled by ProfileManager loads and saves, then shown side by side on the Profile
		// tab.
		attributeData = new TESTAttributeData();
		attributeData.m_name = string.Empty;
		attributeData.m_level = 100;
		attributeData.m_score = 100;
		attributeDataLocal = new TESTAttributeData();
		attributeDataServer = new TESTAttributeData();
		
		// The argument order is working data, server copy, local copy, matching the three labels
		// drawn in ProfileDataTest.
		CNGS.ProfileManager.RegisterSaveRestoreInterface(attributeData, attributeDataServer, attributeDataLocal);
		
		// Register push notification
		CPushNotification.Register(PUSHNOTIFICATION_KEY, PUSHNOTIFICATION_SECRET);
		
	}
	
	/// <summary>
	/// Receives the string that native code sends by name and passes it unchanged to CNGS to parse
	/// and dispatch.
	/// </summary>
	private void NotifyHandler(string msg) {
		CNGS.NotifyHandler(msg);
	}
	
	/// <summary>
	/// Runs once per frame: orientation is fixed first, then CNGS advances its timers by the
	/// frame's elapsed seconds.
	/// </summary>
	void Update() {
		
		// Monitoring Screen orientation
		UpdateDeviceOrientation();
		
		CNGS.Update(Time.deltaTime);
	}
	
	/// <summary>
	/// Maps Unity's single pause callback onto the two CNGS calls: true pauses, false resumes.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (pause) {
			CNGS.Pause();
		}
		else {
			CNGS.Resume();
		}
	}
	
	/// <summary>
	/// Ends the CNGS session when the app quits.
	/// </summary>
	void OnApplicationQuit() {
		CNGS.Destory();
	}
	
	/// <summary>
	/// Each branch rotates the screen only when the physical orientation differs from the current
	/// screen orientation, so nothing is set twice. Face up, face down and unknown match no branch
	/// and leave the screen as it is.
	/// </summary>
	void UpdateDeviceOrientation()
	{			
	    if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown && Screen.orientation != ScreenOrientation.PortraitUpsideDown)
			Screen.orientation = ScreenOrientation.PortraitUpsideDown;
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
			Screen.orientation = ScreenOrientation.LandscapeRight;
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		if (Input.deviceOrientation == DeviceOrientation.Portrait && Screen.orientation != ScreenOrientation.Portrait)
			Screen.orientation = ScreenOrientation.Portrait;
	}
	
	/// <summary>
	/// OnGUI runs several times per frame, once per layout and input event, so every button test
	/// here fires at most once per click but every call made outside a button runs on each pass.
	/// </summary>
	void OnGUI() {
		
		// Widens every vertical scrollbar and its thumb to 30 pixels for all scroll views drawn in
		// this pass.
		GUI.skin.verticalScrollbar.fixedWidth = 30;
		GUI.skin.verticalScrollbarThumb.fixedWidth = 30;
	
		GUI.Label (new Rect(0, 10, Screen.width, 30), "GServer Test Case", labelStyle);
		// The header labels are drawn on every tab and read the local user and session on every
		// pass.
		GUI.Label (new Rect(0, 40, Screen.width, 30), "ClientID: " + CNGS.LocalUser.GetClientID()+", AvatarID: " + CNGS.LocalUser.GetAvatarID(), labelStyle);
		GUI.Label (new Rect(0, 70, Screen.width, 30), "NickName: "+ CNGS.LocalUser.GetNickName(), labelStyle);
		GUI.Label (new Rect(10,  90, Screen.width, 30), "Network State: " + CNGS.GetNetworkConnectionState());
		GUI.Label (new Rect(10,  50, Screen.width, 30), "Network Time: " + CNGS.LocalUser.GetSession().GetNetworkCurrentTime());
		
		// Show both system time zone
		GUI.Label (new Rect(10, 35, Screen.width, 30), "UTC Time: " + System.DateTime.UtcNow);
		GUI.Label (new Rect(10, 20, Screen.width, 30), "Local Time: " + System.DateTime.Now);
		// Toolbar returns the clicked index, or the current one if nothing was clicked, so
		// tabIndex stays put between clicks.
		tabIndex = GUI.Toolbar(new Rect(0, 120, Screen.width, 50), tabIndex, tabStrings);
		
		// The login tab holds the log panel, the four network panels, credentials, the version
		// check and a local notification button.
		if (tabIndex == 0)
		{
			// Notification Messages
			GUI.Box (new Rect(355, 885 - 20 * notifier.notifyMessageCount, Screen.width-355, 20 * notifier.notifyMessageCount+40), "Logs");
			// The log is a ring buffer: drawing starts at the newest index and steps back one slot
			// at a time, wrapping modulo the count. With count 5 and notifyMsgIndex 3 the order is
			// 3, 2, 1, 0, 4. The newest message sits lowest at y 880 and older ones rise 20 pixels
			// each. When the count is 0 the loop body never runs, so the modulo by zero is never
			// reached.
			int index = notifier.notifyMsgIndex;
			for (int i = 0; i < notifier.notifyMessageCount; ++i)
			{
				GUI.Label (new Rect(360, 880-20*i, Screen.width, 30), notifier.notifyMessage[index]);
				index = (index + notifier.notifyMessageCount -1) % notifier.notifyMessageCount;
			}
			GUI.Label (new Rect(360, 900, Screen.width, 30), "...");
			
			GameCenterTest();
			
			FacebookTest();
			
			TwitterTest();
			
			MySpaceTest();
			
			CredentialsTest();
			
			if (GUI.Button(new Rect(480, 200, 150, 40), "Version Check"))
			{
				CNGS.LocalUser.CheckServerVersionCompatibility();
			}
			
			// Schedules a local notification for one minute after the current local time and shows
			// a popup first to say so.
			if (GUI.Button(new Rect(100, 850, 150, 50), "Local Notification"))
			{
				CNGSPlatform.ShowGenericAlertPopup("Set Local Notificaton, 1 Minute.");
				DateTime date = DateTime.Now;
				date = date.AddMinutes(1);
				// Set local notification, 1min later
				CLocalNotification.ScheduleNotification(date, "Local Notificaton Test", "Test");
			}
		
		}
		// =========================
		// Friends Tab
		// =========================
		else if (tabIndex == 1)
		{
			// Each remaining branch draws a single tab by calling its test method.
			FriendsListTest();
		}
		// =========================
		// Gift & Message Tab
		// =========================
		else if (tabIndex == 2)
		{
			GiftTest();
		}
		// =========================
		// Incentive & Offer Tab
		// =========================
		else if (tabIndex == 3)
		{
			IncentiveOfferTest();
		}
		// =========================
		// Profile Tab
		// =========================
		else if (tabIndex == 4)
		{
			ProfileDataTest();
		}
		// =========================
		// Content Tab
		// =========================
		else if (tabIndex == 5)
		{
			ContentTest();
		}
		// =========================
		// Download Tab
		// =========================
		else if (tabIndex == 6)
		{
			DirectDownloadTest();
		}
		// =========================
		// About Tab
		// =========================
		else if (tabIndex == 7)
		{
			// The About tab only reads values: plugin version, the constants above, device and
			// system info and reachability. The only action is Quit.
			GUI.Label (new Rect(0, 220, Screen.width, 30), "gServe Plugin Verson: " + CNGS.GetPluginLibraryVersoin(), labelStyle);
			GUI.Label (new Rect(0, 280, Screen.width, 30), "Test Client Version: " + GAME_VERSION_MAJOR + "." + GAME_VERSION_MINOR + "." + GAME_VERSION_MICRO, labelStyle);
			GUI.Label (new Rect(0, 310, Screen.width, 30), "Test Game ID: " + GAME_APP_ID, labelStyle);
			GUI.Label (new Rect(0, 340, Screen.width, 30), "Test Server: " + GAME_SERVER_URL, labelStyle);
			GUI.Label (new Rect(0, 380, Screen.width, 30), "GOffser Server: " + CNGS.GetGOfferURL(), labelStyle);
			GUI.Label (new Rect(0, 450, Screen.width, 30), "Unique Identifier: " + SystemInfo.deviceUniqueIdentifier, labelStyle);
			GUI.Label (new Rect(0, 480, Screen.width, 30), "Device Name: " + SystemInfo.deviceName, labelStyle);	
			GUI.Label (new Rect(0, 510, Screen.width, 30), "Device Model: " + SystemInfo.deviceModel, labelStyle);	
			GUI.Label (new Rect(0, 540, Screen.width, 30), "System Name: " + SystemInfo.operatingSystem, labelStyle);	
			GUI.Label (new Rect(0, 570, Screen.width, 30), "iPhone Generation: " + iPhoneSettings.generation, labelStyle);
			GUI.Label (new Rect(0, 640, Screen.width, 30), "Internet Status: " + Application.internetReachability, labelStyle);	
			
			if (GUI.Button(new Rect(50, 700, 100, 40), "Quit App"))
			{
				Application.Quit();
			}
		}
	}
	
	// Direct Test
	private void DirectDownloadTest() {
		
		// The two JSON buttons are independent: one calls Load, the other asks TESTJSONData to
		// fill a new CStoreItem through ref and shows its text.
		if (GUI.Button(new Rect(450, 200, 150, 40), "TEST JSONData"))
		{
			TESTJSONData.Load();
		}
		if (GUI.Button(new Rect(450, 250, 150, 40), "Display JSONData"))
		{
			CStoreItem item = new CStoreItem();
			TESTJSONData.OverrideItem(ref item);
			CNGSPlatform.ShowGenericAlertPopup(item.ToString());
		}
		
		GUI.Label (new Rect(100, 210, Screen.width, 30), "File Name:");
		// Both fields cap input at 50 characters, and their values persist in fields across
		// frames.
		directFilename = GUI.TextField (new Rect(200, 210, 200, 30), directFilename, 50);
		GUI.Label (new Rect(100, 250, Screen.width, 30), "URI:");
		directUri =  GUI.TextField (new Rect(200, 250, 200, 30), directUri, 50);
		
		if (GUI.Button(new Rect(50, 300, 150, 50), "Add to Queue"))
		{
			// Queues the named file and URI as a direct-server, asynchronous request. The 0 and
			// the empty string go in as they are.
			CNGSDirectFileDownload.AddToDownloadQueue(directFilename, directUri, 0, string.Empty, CNGSDirectFileDownload.RequestType.REQUEST_TYPE_DIRECT_SERVER, CNGSDirectFileDownload.DownloadControl.DOWNLOAD_CONTROL_ASYNCHRONOUS);
		}
		if (GUI.Button(new Rect(210, 300, 150, 50), "Start Next Download"))
		{
			CNGSDirectFileDownload.StartNextDownload();
		}
		if (GUI.Button(new Rect(370, 300, 150, 50), "Disable Downloads"))
		{
			CNGSDirectFileDownload.DisableDownloads();
		}
		
		if (GUI.Button(new Rect(100, 360, 150, 40), "Clear Queued List"))
		{
			CNGSDirectFileDownload.ClearRequests(CNGSDirectFileDownload.RequestList.REQUEST_LIST_QUEUED);	 
		}
		if (GUI.Button(new Rect(370, 360, 150, 40), "Clear Completed List"))
		{
			CNGSDirectFileDownload.ClearRequests(CNGSDirectFileDownload.RequestList.REQUEST_LIST_COMPLETED);
			// Clearing the completed list also drops the cached textures, so images of cleared
			// downloads stop showing.
			downloadImages.Clear();
		}
		
		// Queued List
		int count = CNGSDirectFileDownload.GetRequestsCount(CNGSDirectFileDownload.RequestList.REQUEST_LIST_QUEUED);

		GUI.Box (new Rect(30, 410, 270, 300), "Queued List");
		// Content height is 50 pixels per request, so rows drawn at i*50 with 40-pixel buttons
		// leave a 10-pixel gap. The view scrolls once the rows exceed the 250-pixel viewport.
		scrollRequestsPosition1 = GUI.BeginScrollView(new Rect(40, 450, 250, 250), scrollRequestsPosition1, new Rect(0,0, 200 , (50*count)));
		for (int i=0;i<count;++i)
		{
			// The queued list is display only; clicking a row does nothing.
			if (GUI.Button(new Rect(0, i*50 , 180, 40), CNGSDirectFileDownload.GetRequestName(CNGSDirectFileDownload.RequestList.REQUEST_LIST_QUEUED, i))) 
		 	{
		 	}
		}
		GUI.EndScrollView();
		
		// Completed List
		count = CNGSDirectFileDownload.GetRequestsCount(CNGSDirectFileDownload.RequestList.REQUEST_LIST_COMPLETED);

		GUI.Box (new Rect(320, 410, 270, 300), "Completed List");
		scrollRequestsPosition2 = GUI.BeginScrollView(new Rect(330, 450, 250, 250), scrollRequestsPosition2, new Rect(0,0, 200 , (50*count)));
		
		for (int i=0;i<count;++i)
		{
			if (GUI.Button(new Rect(0, i*50 , 180, 40), CNGSDirectFileDownload.GetRequestName(CNGSDirectFileDownload.RequestList.REQUEST_LIST_COMPLETED, i))) 
		 	{
				// A click on a completed row selects its cache path and shows that path in a
				// popup, then tries to show the file as an image.
				selectedDownloadPath = CNGSDirectFileDownload.GetRequestFileCachePath(CNGSDirectFileDownload.RequestList.REQUEST_LIST_COMPLETED, i);
				CNGSPlatform.ShowGenericAlertPopup(selectedDownloadPath);
		 		
				CNGSDirectFileDownload.RequestType type = CNGSDirectFileDownload.GetRequestType(CNGSDirectFileDownload.RequestList.REQUEST_LIST_COMPLETED, i);
				if (type == CNGSDirectFileDownload.RequestType.REQUEST_TYPE_DIRECT_SERVER
					|| type == CNGSDirectFileDownload.RequestType.REQUEST_TYPE_MANAGED_DOWNLOAD
					|| type == CNGSDirectFileDownload.RequestType.REQUEST_TYPE_CONTENT_SERVER
					)
				{
						// Textures are cached by path in downloadImages, so the file is read and
						// decoded only on the first click for that path.
						if (!downloadImages.Contains (selectedDownloadPath))
					{
						byte[] imageData = System.IO.File.ReadAllBytes(selectedDownloadPath);
						if (imageData!=null)
						{
							// The 1x1 size is only a start; LoadImage replaces the texture's size
							// and pixels with the decoded image.
							Texture2D sampleTexture = new Texture2D(1,1);
							sampleTexture.LoadImage(imageData);
							downloadImages[selectedDownloadPath] = sampleTexture;
						}
					}
				}
		 	}
		}
		
		GUI.EndScrollView();
		
		// The selected image is drawn every pass at its own pixel size below the lists. It shows
		// only once a texture exists for that path.
		if (downloadImages.Contains (selectedDownloadPath))
		{
			Texture2D tex = (Texture2D)downloadImages[selectedDownloadPath];
			GUI.Label (new Rect(100, 720, tex.width, tex.height), tex);
		}
		
	}
	
	private void GiftTest() {
		
		// Rebuilds the message list from the queue on every pass, so new entries appear as soon as
		// the queue holds them.
		CNGSMessageQueue queue = CNGS.LocalUser.GetMessageQueue();
		
		int count = queue.GetNumMessagesToProcess();
		for (int i=0;i<count;++i)
		{
			long msgId = queue.GetMessageId(i);
			long msgType = queue.GetEnvelopeType(i);
			
			CNGSMessageQueue.MsgSubType msgSubType = queue.GetMessageSubType(i);
			string msgText = queue.GetMessageText(i);
			string msgSender = queue.GetSenderNickname(i);
			
			// The button text is "[type][sender]text". Gifts and coin pushes under the system,
			// gift or reward types also get their amounts appended, for example
			// ",Soft:10,Hard:0,Exp:5".
			string msgDisplay = "[" + msgType + "][" + msgSender + "]" + msgText;
			if (msgType == (long)CNGSMessageQueue.MsgType.SYSTEM_MSG
					|| msgType == (long)CNGSMessageQueue.MsgType.GIFT
					|| msgType == (long)CNGSMessageQueue.MsgType.REWARD)
			{
				if (msgSubType == CNGSMessageQueue.MsgSubType.GIFT
					|| msgSubType == CNGSMessageQueue.MsgSubType.COINPUSH)
				{
					// Gift/CoinPush
					long softCurrency   = queue.GetSoftCurrencyQuantity(i);
					long hardCurrency   = queue.GetHardCurrencyQuantity(i);
					long extraExp   	= queue.GetExperienceQuantity(i);
				
					msgDisplay += ",Soft:" + softCurrency + ",Hard:" + hardCurrency + ",Exp:" + extraExp;
				}
			}
			// Buttons stack 60 pixels apart from y 300. A click marks that message for
			// acknowledgement by its id, not by its row index.
			if (GUI.Button(new Rect(200, 300+i*60, 350, 50), msgDisplay)) {
				CNGSPlatform.ShowGenericAlertPopup("Accept the Gift.");
				queue.MarkMessageForAck(msgId);
			}
			
		}
		
		if (GUI.Button(new Rect(100, 200, 200, 50), "Check Envelopes From Server"))
		{
			// Asks the server for all envelopes; what comes back shows up through the queue counts
			// read above.
			queue.SyncAllFromServer();	
		}
	}
	
	private void IncentiveOfferTest() {
		
		// The offer and invite flow here is fixed to Facebook: both the friend rows and the SNID
		// checks use this network.
		int _network = (int)CNGSConst.SocialNetworkType.Facebook;

		if (GUI.Button(new Rect(50, 200, 150, 50), "Get Incentive"))
		{
			CNGSOfferManager.GetIncentive();
		}
		
		if (GUI.Button(new Rect(250, 200, 150, 50), "Update Offers"))
		{		
			// ResetOffers runs before InitializeZenmetorOffers so that the refreshed list replaces
			// the old one.
			CNGSOfferManager.ResetOffers();
			CNGSOfferManager.InitializeZenmetorOffers();
		}
		
		int count = CNGSOfferManager.GetOffersCount();
		
		GUI.Box (new Rect(100, 280, 400, 200), "Offer List");
		
		scrollPositionOffer1 = GUI.BeginScrollView(new Rect(110, 320, 380, 150), scrollPositionOffer1, new Rect(0,0, 320 , (50*count)));
		for (int i=0;i<count;++i)
		{
			// The offer manager reads descriptions from a current-index cursor, so the index must
			// be set before each GetShortDescriptionOfOffer call.
			CNGSOfferManager.setOfferIndex(i);
			if (GUI.Button(new Rect(0, i*50 , 300, 40), CNGSOfferManager.GetShortDescriptionOfOffer()))
			{
				selectedOfferIndex = i;
				
				CNGSPlatform.ShowGenericAlertPopup(CNGSOfferManager.GetLongDescriptionOfOffer());
			}
		}
		GUI.EndScrollView();
		
		// With no offers the friend and invite panel is skipped entirely.
		if (count<=0)
			return;
		
		// The loop above leaves the cursor on the last offer, so it is set back to the selected
		// offer before the panel title and SendInvite read it.
		CNGSOfferManager.setOfferIndex(selectedOfferIndex);
		
		// Game friends are looked up by SNID to tell which Facebook friends already play.
		friendList = CNGS.LocalUser.GetFriendList();
		
		int friendsCount = facebook.GetFriendsCount();
		GUI.Box (new Rect(100, 500, 400, 400), "Friend List - Selected Offer: " + CNGSOfferManager.GetShortDescriptionOfOffer());
		
		scrollPositionOffer2 = GUI.BeginScrollView(new Rect(110, 540, 380, 350), scrollPositionOffer2, new Rect(0,0, 320 , (50*friendsCount)));
		for (int i=0;i<friendsCount;++i)
		{
		 	string snid = facebook.GetFriendIDAtIndex(i);
		 	string friendName = facebook.GetFriendNameAtIndex(i);
			if (GUI.Button(new Rect(0, i*50 , 250, 40), friendName)) {
		 		
				// The checks run in order: already playing, then already invited, then whether the
				// manager is busy. A busy manager ignores the click silently, and only a failed
				// SendInvite shows its error code.
				if (friendList.FindRemoteUserBySNID(_network, snid) != null) {
		 			CNGSPlatform.ShowGenericAlertPopup(friendName + " is already playing the game.");
		 		} else if (CNGSOfferManager.WasPreviouslyInvited(_network, snid)) {
		 			CNGSPlatform.ShowGenericAlertPopup(friendName + " has already been invited.");
		 		} else if (!CNGSOfferManager.IsBusy()) {
		 			int error = CNGSOfferManager.SendInvite(_network, snid, "Install this awesome game :Gserve Demo!", false, gameLink, linkName, linkCaption, linkDescription, imageUrl);
					if (error != (int)CNGSConst.GOfferErrorCode.SUCCESS) {
		 				CNGSPlatform.ShowGenericAlertPopup("Send Invite Error: " + (CNGSConst.GOfferErrorCode)error);
		 			}
				}
			}
			
		 	// The status label uses the same playing and invited checks as the click, so it always
		 	// matches what a click would report.
		 	if(friendList.FindRemoteUserBySNID(_network,snid)!=null) {
		 		GUI.Label(new Rect(260, i*50+10, 60, 40), "Playing" );
		 	} else if (CNGSOfferManager.WasPreviouslyInvited(_network, snid)) {
		 		GUI.Label(new Rect(260, i*50+10, 60, 40), "Invited" );
		 	} else {
		 		GUI.Label(new Rect(260, i*50+10, 60, 40), "Available" );
		 	}
						
		}
		GUI.EndScrollView();
	}
	
	/// <summary>
	/// Shows the local user's ID for each network and offers that network's alias as a button to
	/// adopt it as the nickname.
	/// </summary>
	private void CredentialsTest() {
		
		GUI.Label (new Rect(10, 620, Screen.width, 30), "User Credentials: [ ID ] [ Select Nickname ]");
		
		GUI.Label (new Rect(30, 655, Screen.width, 40), "GameCenter: [" + CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.GameCenter) + "]");
		GUI.Label (new Rect(30, 690, Screen.width, 40), "Facebook: [" + CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.Facebook) + "]");
		GUI.Label (new Rect(30, 725, Screen.width, 40), "Twitter: [" + CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.Twitter) + "]");
		GUI.Label (new Rect(30, 760, Screen.width, 40), "MySpace: [" + CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.MySpace) + "]");
		
		string alias = CNGS.LocalUser.GetAliasForSocialNetwork(CNGSConst.SocialNetworkType.GameCenter);
		// The length test comes first, so an empty alias draws no button, and GUI.Button is only
		// called when there is an alias.
		if (alias.Length > 0 && GUI.Button(new Rect(220, 650, 120, 30), alias)) {
			// SetNickName only changes the local value; UpdateUserInfo then sends it, so both
			// calls are needed for the change to reach the server.
			CNGS.LocalUser.SetNickName(alias);
			CNGS.LocalUser.UpdateUserInfo();
		}	
		alias = CNGS.LocalUser.GetAliasForSocialNetwork(CNGSConst.SocialNetworkType.Facebook);
		if (alias.Length > 0 && GUI.Button(new Rect(220, 685, 120, 30), alias)) {
			CNGS.LocalUser.SetNickName(alias);
			CNGS.LocalUser.UpdateUserInfo();
		}	
		alias = CNGS.LocalUser.GetAliasForSocialNetwork(CNGSConst.SocialNetworkType.Twitter);
		if (alias.Length > 0 && GUI.Button(new Rect(220, 720, 120, 30), alias)) {
			CNGS.LocalUser.SetNickName(alias);
			CNGS.LocalUser.UpdateUserInfo();
		}	
		alias = CNGS.LocalUser.GetAliasForSocialNetwork(CNGSConst.SocialNetworkType.MySpace);
		if (alias.Length > 0 && GUI.Button(new Rect(220, 755, 120, 30), alias)) {
			CNGS.LocalUser.SetNickName(alias);
			CNGS.LocalUser.UpdateUserInfo();
		}
	}
	
	private void ContentTest() {
		
		GUI.Label (new Rect(100, 500, Screen.width, 30), "File Name:");
		// The file name is shared with the friend panel's "Get Friend's File" button, which
		// requests the same name from a friend.
		tempFilename = GUI.TextField (new Rect(200, 500, 200, 30), tempFilename, 50);
		
		GUI.Label (new Rect(100, 540, Screen.width, 30), "File Content:");
		// The content text lives on the notifier, so it stays across tab switches, and the
		// TextArea caps it at 400 characters.
		notifier.contentText = GUI.TextArea (new Rect(200, 540, 300, 200), notifier.contentText, 400);
		
		if (GUI.Button(new Rect(220, 250, 200, 50), "Upload Content File"))
		{
			// All three content actions share one contentProccessing flag, so only one upload, get
			// or delete can be pending at a time. This method only sets the flag; it never clears
			// it.
			if (!notifier.contentProccessing)
			{
				// Each char becomes one byte, its low 8 bits, so data.Length equals the text
				// length, for example 5 bytes for "hello".
				char[] chars = notifier.contentText.ToCharArray();
				byte[] data = new byte[chars.Length];
				for (int i=0;i<chars.Length;++i)
				{
					data[i] = (byte)chars[i];	
				}
							
				CNGSContentManager.UploadContent(tempFilename, data, data.Length);
				notifier.contentTestMessage = "Uploading Content file " + tempFilename;
				notifier.contentProccessing = true;
			}
		}
		if (GUI.Button(new Rect(220, 320, 200, 50), "Get Content File"))
		{
			if (!notifier.contentProccessing)
			{
				CNGSContentManager.GetContentSelf(tempFilename);
				notifier.contentTestMessage = "Downloading Content file " + tempFilename;
				notifier.contentProccessing = true;
			}
		}
		if (GUI.Button(new Rect(220, 390, 200, 50), "Delete Content File"))
		{
			if (!notifier.contentProccessing)
			{
				CNGSContentManager.DeleteContent(tempFilename);
				notifier.contentTestMessage = "Deleting Content file " + tempFilename;
				notifier.contentProccessing = true;
			}
		}
		
		GUI.Label (new Rect(40, 450, Screen.width, 40), notifier.contentTestMessage);
	}
	
	private void ProfileDataTest() {

		GUI.Label (new Rect(100, 500, Screen.width, 30), "Name:");
		// The name is edited straight into attributeData, while level and score go through text
		// fields and are only converted when a save button is pressed.
		attributeData.m_name = GUI.TextField (new Rect(200, 500, 200, 30), attributeData.m_name, 50);

		GUI.Label (new Rect(100, 540, Screen.width, 30), "Level:");
		tempLevel = GUI.TextField (new Rect(200, 540, 200, 30), tempLevel, 50);

		GUI.Label (new Rect(100, 580, Screen.width, 30), "Score:");
		tempScore = GUI.TextField (new Rect(200, 580, 200, 30), tempScore, 50);
		
		// These three lines show the working copy and the local and server copies registered in
		// Awake, each with its save status, so the effect of a load or save can be compared.
		GUI.Label (new Rect(0, 630, Screen.width, 30), "[Data] name:" + attributeData.m_name + ",level:" + attributeData.m_level + ",score:" + attributeData.m_score + ", status:" + attributeData.getDataSaveStatus(), labelStyle);
		GUI.Label (new Rect(0, 650, Screen.width, 30), "[Local Temp] name:" + attributeDataLocal.m_name + ",level:" + attributeDataLocal.m_level + ",score:" + attributeDataLocal.m_score + ", status:" + attributeDataLocal.getDataSaveStatus(), labelStyle);
		GUI.Label (new Rect(0, 670, Screen.width, 30), "[Server Temp] name:" + attributeDataServer.m_name + ",level:" + attributeDataServer.m_level + ",score:" + attributeDataServer.m_score + ", status:" + attributeDataServer.getDataSaveStatus(), labelStyle);
		
		// The collection list is rebuilt on every pass and then passed to Load and Save.
		ArrayList collections = new ArrayList();
		CNGS.ProfileManager.GetAllRegisteredCollections(collections);
		
		if (GUI.Button(new Rect(200, 260, 200, 50), "Load Data"))
		{
			if (!notifier.dataTestProccessing)
			{
				// A load is skipped while a server save is still flagged on the notifier.
				CNGS.ProfileManager.Load(collections);
			}
		}
		
		if (GUI.Button(new Rect(200, 330, 200, 50), "Save Local Data"))
		{
			// Modify level, score
			try {
				// Level must fit a 16-bit integer. Empty, non-numeric or out-of-range text such as
				// "40000" throws, and both the value and the field reset to 0.
				attributeData.m_level = Convert.ToInt16(tempLevel);
			} catch {
				attributeData.m_level = 0;
				tempLevel = "0";
			}
			try {
				attributeData.m_score = Convert.ToInt32(tempScore);
			} catch {
				attributeData.m_score = 0;
				tempScore = "0";
			}

			// The local-only save is not gated by dataTestProccessing and does not set it.
			CNGS.ProfileManager.Save(collections, false);
		}
		
		if (GUI.Button(new Rect(200, 400, 200, 50), "Save Local&Server Data"))
		{
			// Modify level, score
			try {
				attributeData.m_level = Convert.ToInt16(tempLevel);
			} catch {
				attributeData.m_level = 0;
				tempLevel = "0";
			}
			try {
				attributeData.m_score = Convert.ToInt32(tempScore);
			} catch {
				attributeData.m_score = 0;
				tempScore = "0";
			}
			
			if (!notifier.dataTestProccessing)
			{
				// The flag takes whatever Save returns, so a true result blocks further server
				// saves and loads until something else clears it.
				notifier.dataTestProccessing = CNGS.ProfileManager.Save(collections, true);
			}
		}
		
		GUI.Label (new Rect(60, 450, Screen.width,50), notifier.dataTestProccessing? "dataTestProccessing Server...":"Ready");
	}
	
	/// <summary>
	/// Caches a friend's picture once it is ready and releases the interface's copy. Until then it
	/// asks for the picture again, and it is called on every pass while the uid is missing from
	/// friendPicHash.
	/// </summary>
	private void LoadFriendsPic(string uid) {
		Texture2D texture2d = facebook.GetFriendPicWithID(uid);
		if (texture2d != null) {
			friendPicHash[uid] = texture2d;
			facebook.FreeFriendPicWithID(uid);
		} else {
			facebook.RequestFriendPicWithID(uid);
		}
	}
	
	private void FriendsListTest() {
	
		// Index 0 shows the four social network lists; 1 shows GetAllFriendsList, 2 GetFriendList
		// and 3 the random non-friend list, following the checks below.
		friendListType = GUI.SelectionGrid(new Rect(50, 210, Screen.width - 100, 40), friendListType, tableFriendList, 4);
	
		// Social Network Friends Lists
		if (friendListType == 0) {
			
			// GameCenter
			int count = gamecenter.GetFriendsCount();
			GUI.Box (new Rect(30, 280, 270, 300), "GameCenter: [" + count + "]");
			// Every social list uses 50 pixels per row, as in the other scroll views.
			scrollPosition1 = GUI.BeginScrollView(new Rect(40, 320, 250, 250), scrollPosition1, new Rect(0,0, 200 , (50*count)));
			for (int i=0;i<count;++i)
			{
				if (GUI.Button(new Rect(0, i*50 , 180, 40), gamecenter.GetFriendNameAtIndex(i))) 
		 		{
		 			// Clicking a GameCenter friend only shows a popup; no post or invite is sent.
		 			CNGSPlatform.ShowGenericAlertPopup("GameCenter doesn't support PostMessage.");
		 		}
			}
			GUI.EndScrollView();
		
			// Facebook
			count = facebook.GetFriendsCount();
			GUI.Box (new Rect(320, 280, 270, 300), "Facebook: [" + count + "]");	
			scrollPosition2 = GUI.BeginScrollView(new Rect(330, 320, 250, 250), scrollPosition2, new Rect(0,0, 200 , (50*count)));
			for (int i=0;i<count;++i)
			{
				string uid = facebook.GetFriendIDAtIndex(i);
		 		// The Facebook buttons start 48 pixels in to leave room for the 50-pixel picture
		 		// drawn at x 0 in the same row.
		 		if (GUI.Button(new Rect(48, i*50 , 160, 40), facebook.GetFriendNameAtIndex(i))) 
		 		{
		 			// Clicking a Facebook, Twitter or MySpace friend posts an invitation with the
		 			// shared message and link fields.
		 			facebook.PostInvitation(messageText, uid, gameLink, linkName, linkCaption, linkDescription, imageUrl);
		 		}
		 		
		 		if (!friendPicHash.Contains(uid))
		 		{
		 			// Start load friend's pic
					LoadFriendsPic(uid);
				}
				else
				{
					GUI.Label (new Rect(0, i*50 -5, 50, 50), (Texture2D)friendPicHash[uid]);
				}
			}
			GUI.EndScrollView();
		
			// Twitter
			count = twitter.GetFriendsCount();
			GUI.Box (new Rect(30, 600, 270, 300), "Twitter: [" + count + "]");			
			scrollPosition3 = GUI.BeginScrollView(new Rect(40, 640, 250, 250), scrollPosition3, new Rect(0,0, 200 , (50*count)));
			for (int i=0;i<count;++i)
			{
		 		if (GUI.Button(new Rect(0, i*50 , 180, 40), twitter.GetFriendNameAtIndex(i))) 
		 		{
		 			twitter.PostInvitation(messageText, twitter.GetFriendIDAtIndex(i), gameLink, linkName, linkCaption, linkDescription, imageUrl);
		 		}
			}
			GUI.EndScrollView();
						
			// MySpace
			count = myspace.GetFriendsCount();
			GUI.Box (new Rect(320, 600, 270, 300), "MySpace: [" + count + "]");		
			scrollPosition4 = GUI.BeginScrollView(new Rect(330, 640, 250, 250), scrollPosition4, new Rect(0,0, 200 , (50*count)));
			for (int i=0;i<count;++i)
			{
		 		if (GUI.Button(new Rect(0, i*50 , 180, 40), myspace.GetFriendNameAtIndex(i))) 
		 		{
		 			myspace.PostInvitation(messageText, myspace.GetFriendIDAtIndex(i), gameLink, linkName, linkCaption, linkDescription, imageUrl);
		 		}
			}
			GUI.EndScrollView();			
		} else {
			// Local User Friend List
			if (friendListType == 2) {
				friendList = CNGS.LocalUser.GetFriendList();
			} else if (friendListType == 1){ 
				friendList = CNGS.LocalUser.GetAllFriendsList();
			} else if (friendListType == 3){ 
				friendList = CNGS.LocalUser.GetRandomNonFriendList();
				
				// Only the random non-friend list has a refresh button; its result shows on a
				// later pass through GetRandomNonFriendList.
				if (GUI.Button(new Rect(330, 320, 150, 40), "Update Friends List"))
				{
					CNGS.LocalUser.UpdateRandomNonFriendListFromServer();
				}
			}	
			
			GUI.Label (new Rect(0, 280, Screen.width, 30), "Friends List Count: " + friendList.Size(), labelStyle);
			
			// The toggles are rebuilt whenever the list size changes, and every friend starts
			// selected. The field starts as an empty array, so the first non-empty list always
			// triggers this.
			if (friendList.Size() != toggleFriends.Length) {
				toggleFriends = new bool[friendList.Size()];
				for (int i=0;i<toggleFriends.Length;++i)
				{
					toggleFriends[i] = true;
				}
				
			}
			if (GUI.Button(new Rect(100, 320, 200, 40), "Load All Selected Friends Data")) {
				
				// The batch is blocked while a previous LoadAllFriendsData is still flagged, and
				// so is the single-friend load below.
				if (!notifier.loadAllFriendsData)
				{
					// The selection is cleared and the registry emptied first, so only the friends
					// toggled now are registered and loaded.
					selectedFriend = -1;
					// Clear all friends in registry..
					CNGS.ProfileManager.ClearFriendRegistry();
					
					for (int i=0;i<toggleFriends.Length;++i)
					{
						if (toggleFriends[i] == true)	{
							CNGSRemoteUser user = friendList.GetElementAt(i);
							// Create data for it
							TESTFriendAttributeData data = new TESTFriendAttributeData(user);
							// Each entry is marked as processing before registration, so its row
							// shows "loading" until its state changes.
							data.state = (int)TESTFriendAttributeData.ProccessState.STATE_PROCESSING;
							CNGS.ProfileManager.RegisterFriendData(data);
						}
					}
					
					notifier.loadAllFriendsData = CNGS.ProfileManager.LoadAllFriendsData();
				}
			}
			
			// LIST
			GUI.Box (new Rect(30, 380, 335, 550), "Friends List");
			scrollPosition = GUI.BeginScrollView(new Rect(40, 420, 320, 500), scrollPosition, new Rect(0,0, 200 , (50*friendList.Size())));
			for (int i=0;i<friendList.Size();++i)
			{
				CNGSRemoteUser user = friendList.GetElementAt(i);
				toggleFriends[i] = GUI.Toggle (new Rect(0, i*50 + 10, 50, 40), toggleFriends[i], string.Empty);
		 		if (GUI.Button(new Rect(30, i*50 , 200, 40), user.GetNickName() + ":" + user.GetSocialNetworkType())) 
		 		{
		 			// Selecting a friend also ticks its toggle, so it is part of the next batch
		 			// load.
		 			selectedFriend = i;
					toggleFriends[i] = true;	
					
					Debug.Log("Selected friend: " + user.GetNickName());
		 		}
		
				// Process status
				string status = "idle";
				// A friend with no registered data shows "idle"; the other labels follow the
				// data's state.
				if (CNGS.ProfileManager.GetFriendData(user) != null)
				{
					TESTFriendAttributeData data = (TESTFriendAttributeData)CNGS.ProfileManager.GetFriendData(user);
					if (data.state == (int)TESTFriendAttributeData.ProccessState.STATE_PROCESSING) 
					{
						status = "loading";
					}
					else if (data.state == (int)TESTFriendAttributeData.ProccessState.STATE_LOADED) 
					{
						status = "loaded";
					}
					else if (data.state == (int)TESTFriendAttributeData.ProccessState.STATE_PROCESS_FAILED) 
					{
						status = "error";
					}
				}
				GUI.Label (new Rect(235, i*50 + 10, 50, 30), status);
			}
			GUI.EndScrollView();
			
			
			// The bounds check matters because the list can shrink or change type while
			// selectedFriend still holds an old index.
			if (selectedFriend >= 0 && selectedFriend < friendList.Size())
			{
				CNGSRemoteUser user = friendList.GetElementAt(selectedFriend);
				
				// Display detail info.
				GUI.Label (new Rect(420, 430, Screen.width, 30), user.GetNickName());
				GUI.Label (new Rect(400, 450, Screen.width, 30), "ClientID: " + user.GetClientID()+", AvatarID: " + user.GetAvatarID());
				string iden =string.Empty;
				if (user.IsFromSocialNetwork(CNGSConst.SocialNetworkType.ZENMETOR))
					iden += "(ZENMETOR)";
				else if (user.IsFromSocialNetwork(CNGSConst.SocialNetworkType.GameCenter))
					iden += "(GameCenter)";
				else if (user.IsFromSocialNetwork(CNGSConst.SocialNetworkType.Facebook))
					iden += "(Facebook)";
				else if (user.IsFromSocialNetwork(CNGSConst.SocialNetworkType.Twitter))
					iden += "(Twitter)";
				else if (user.IsFromSocialNetwork(CNGSConst.SocialNetworkType.MySpace))
					iden += "(MySpace)";
				
				GUI.Label (new Rect(370, 480, Screen.width, 30), iden);
				
				// A fresh data object is registered for the selected friend on every pass, so
				// GetFriendData below is not null when "Load Friend Data" is clicked.
				TESTFriendAttributeData attributeFriend = new TESTFriendAttributeData(user);

				CNGS.ProfileManager.RegisterFriendData(attributeFriend);
				
				if (GUI.Button(new Rect(380, 560, 200, 40), "Load Friend Data")) {
					if (!notifier.loadAllFriendsData)
					{			
						// The registered data is marked as processing before the load starts, so
						// its row shows "loading".
						TESTFriendAttributeData data = (TESTFriendAttributeData)CNGS.ProfileManager.GetFriendData(user);
						data.state = (int)TESTFriendAttributeData.ProccessState.STATE_PROCESSING;
						CNGS.ProfileManager.LoadFriendData(user, false);
					}
				}
				
				
				
				if (GUI.Button(new Rect(380, 620, 200, 40), "Send Gift")) {
					user.SendGift("Test Gift", 0, 1, 10, 5, 100);					
				}
				if (GUI.Button(new Rect(380, 680, 200, 40), "Send Message Hello")) {
					user.SendMessage("Hello", 86400, 20);					
				}
				
				if (GUI.Button(new Rect(380, 740, 200, 40), "Get Friend\'s File")) {
					if (!notifier.contentProccessing)
					{
						// Fetches the file named in the Content tab's field from the selected
						// friend, using the same busy flag and status message as that tab.
						CNGSContentManager.GetContentFriend(user.GetClientID(), tempFilename);
						notifier.contentTestMessage = "Downloading Content File: " + tempFilename;
						notifier.contentProccessing = true;
					}
				}
				
				// The Facebook post button is drawn only for friends who come from Facebook.
				if (user.IsFromSocialNetwork(CNGSConst.SocialNetworkType.Facebook)) {
					if (GUI.Button(new Rect(380, 800, 200, 40), "Post to facebook")) {
						facebook.PostMessage(messageText, user, gameLink, linkDescription, imageUrl);
					}
				}
			}
		}
	}
	
	#region Platform_API	
	
	private void GameCenterTest() {
		int networkId = (int)CNGSConst.SocialNetworkType.GameCenter;
		// isLogin is read once, so the login or logout button and the extra controls drawn in this
		// pass all reflect the same state.
		bool isLogin = notifier.loginState[networkId];
		if (!isLogin) {
			if (GUI.Button(new Rect(220, 250, 180, 50), "Login GameCenter")) {
				CNGS.LocalUser.Login(networkId);
				// The label shows "Logging in" until the notifier writes a new message for this
				// network.
				notifier.loginMessage[networkId] = "Logging in";
			}
		}
		
		if (isLogin) {
			if (GUI.Button(new Rect(220, 250, 180, 50), "Logout GameCenter")) {
				// Have to logout from GameCenter App.
				CNGSPlatform.ShowGenericAlertPopup("Have to logout from GameCenter App");
				// Logging out of GameCenter cannot be done from here, so the button shows a popup
				// and opens the GameCenter app through its URL scheme.
				Application.OpenURL("gamecenter:");
			}
		}
		
		GUI.Label (new Rect(410, 270, Screen.width, 50), notifier.loginMessage[networkId]);
		
		
		if (isLogin) {
			if (GUI.Button(new Rect(500, 260, 100, 35), "Disassocialte")) {
				// DisassociateUser is called before RemoveUserAttribute for the same network, in
				// all four network panels.
				CNGS.LocalUser.DisassociateUser(networkId);
				CNGS.LocalUser.RemoveUserAttribute(networkId);
			} 
		}
		
		// These GameCenter buttons are drawn whether or not the user is logged in.
		GUI.Box (new Rect(20, 200, 190, 270), "GameCenter functions");
		
		if (GUI.Button(new Rect(30, 220, 170, 40), "Show Leaderboard")) {
			gamecenter.ShowLeaderboard();
		} 
		
		if (GUI.Button(new Rect(30, 270, 170, 40), "Show Achievement")) {
			gamecenter.ShowAchievement();
		} 
		
		if (GUI.Button(new Rect(30, 320, 170, 40), "Friend Request")) {
			gamecenter.ShowFriendRequestScreen();
		} 
		
		if (GUI.Button(new Rect(30, 370, 170, 40), "ReportAchievement")) {
			// Reports progress 50 for this achievement id and score 100 on the "Level1" board;
			// both are fixed test values.
			gamecenter.ReportAchievement(50, "GUNBROS_ACHIEVE_UNLOCK_ZOMBIES");
		} 
		
		if (GUI.Button(new Rect(30, 420, 170, 40), "ReportScore")) {
			gamecenter.ReportScore(100, "Level1");
		} 
	}
	
	private void FacebookTest() {
		
		int networkId = (int)CNGSConst.SocialNetworkType.Facebook;
		bool isLogin = notifier.loginState[networkId];
		if (!isLogin) {
			if (GUI.Button(new Rect(220, 330, 180, 50), "Login Facebook")) {
				CNGS.LocalUser.Login(networkId);
				notifier.loginMessage[networkId] = "Logging in";
			}
		}
		
		if (isLogin) {
			if (GUI.Button(new Rect(220, 330, 180, 50), "Logout Facebook")) {
				CNGS.LocalUser.Logout(networkId);
				notifier.loginMessage[networkId] = "Logging out";
			}
		}
		
		GUI.Label (new Rect(410, 350, Screen.width, 50), notifier.loginMessage[networkId]);
		
		if (isLogin) {
			if (GUI.Button(new Rect(500, 340, 100, 35), "Disassocialte")) {
				CNGS.LocalUser.DisassociateUser(networkId);
				CNGS.LocalUser.RemoveUserAttribute(networkId);
			} 
		}
		
		// The Facebook post button is drawn even when logged out. The post text goes under the
		// "message" key.
		if (GUI.Button(new Rect(410, 380, 150, 30), "Post to facebook")) {
			CNGSSocialMessage message = new CNGSSocialMessage(CNGSConst.SocialNetworkType.Facebook);
			message.SetParam("message", "Test Post brags");
			facebook.PostMessage(message);	
		}
	}
	
	private void TwitterTest() {
		
		int networkId = (int)CNGSConst.SocialNetworkType.Twitter;
		bool isLogin = notifier.loginState[networkId];
		if (!isLogin) {
			if (GUI.Button(new Rect(220, 410, 180, 50), "Login Twitter")) {
				CNGS.LocalUser.Login(networkId);
				notifier.loginMessage[networkId] = "Logging in";
			}
		}
		
		if (isLogin) {
			if (GUI.Button(new Rect(220, 410, 180, 50), "Logout Twitter")) {
				CNGS.LocalUser.Logout(networkId);
				notifier.loginMessage[networkId] = "Logging out";
			}
		}
		
		GUI.Label (new Rect(410, 430, Screen.width, 50), notifier.loginMessage[networkId]);
		
		if (isLogin) {
			if (GUI.Button(new Rect(500, 420, 100, 35), "Disassocialte")) {
				CNGS.LocalUser.DisassociateUser(networkId);
				CNGS.LocalUser.RemoveUserAttribute(networkId);
			} 
		}
		
		if (GUI.Button(new Rect(410, 460, 150, 30), "Post to twitter")) {
			CNGSSocialMessage message = new CNGSSocialMessage(CNGSConst.SocialNetworkType.Twitter);
			// Twitter messages carry their text under the "text" key.
			message.SetParam("text", "Test Post brags");
			twitter.PostMessage(message);
		}
	}
	
	private void MySpaceTest() {
		
		int networkId = (int)CNGSConst.SocialNetworkType.MySpace;
		bool isLogin = notifier.loginState[networkId];
		if (!isLogin) {
			if (GUI.Button(new Rect(220, 490, 180, 50), "Login MySpace")) {
				CNGS.LocalUser.Login(networkId);
				notifier.loginMessage[networkId] = "Logging in";
			}
		}
		
		if (isLogin) {
			if (GUI.Button(new Rect(220, 490, 180, 50), "Logout MySpace")) {
				CNGS.LocalUser.Logout(networkId);
				notifier.loginMessage[networkId] = "Logging out";
			}
		}
		
		GUI.Label (new Rect(410, 510, Screen.width, 50), notifier.loginMessage[networkId]);
		
		if (isLogin) {
			if (GUI.Button(new Rect(500, 500, 100, 35), "Disassocialte")) {
				CNGS.LocalUser.DisassociateUser(networkId);
				CNGS.LocalUser.RemoveUserAttribute(networkId);
			} 
		}
		
		if (GUI.Button(new Rect(410, 540, 150, 30), "Post to myspace")) {
			CNGSSocialMessage message = new CNGSSocialMessage(CNGSConst.SocialNetworkType.MySpace);
			// MySpace messages carry their text under the "status" key.
			message.SetParam("status", "Test Post brags");
			myspace.PostMessage(message);
		}
	}
	
	#endregion
	
	#region Test_Data
	/// <summary>
	/// The labels for the friend-list selector; the selected index is the friendListType checked in
	/// FriendsListTest.
	/// </summary>
	private string[] tableFriendList = {"Friends All", "Friends ZENMETOR", "Friends Game", "NonFriends Random" };
	/// <summary>
	/// Starts on index 1, so the first visit to the Friends tab shows the local user's list instead
	/// of the four social lists.
	/// </summary>
	private int friendListType = 1;
	
	/// <summary>
	/// Reassigned every pass by FriendsListTest and IncentiveOfferTest, so it holds whichever list
	/// the active tab last fetched.
	/// </summary>
	private CNGSRemoteUserList friendList;
	/// <summary>
	/// -1 means no friend is selected; the detail panel is drawn only for a valid index.
	/// </summary>
	private int selectedFriend = -1;
	/// <summary>
	/// One entry per friend in the current list, kept the same length by the size check in
	/// FriendsListTest.
	/// </summary>
	private bool[] toggleFriends = new bool[0];
	
	// Test Attribute
	TESTAttributeData attributeData, attributeDataLocal, attributeDataServer;
	
	// Social Networks
	CNGSSocialInterface gamecenter, facebook, twitter, myspace;
	
	// UI 
	GUIStyle labelStyle;
	/// <summary>
	/// Scroll offsets persist between passes, one per scroll view: the friend list, the four social
	/// lists, the two download lists and the two offer views.
	/// </summary>
	Vector2 scrollPosition;
	
	Vector2 scrollPosition1;
	Vector2 scrollPosition2;
	Vector2 scrollPosition3;
	Vector2 scrollPosition4;
	
	// Toolbar
	int tabIndex = 0;
	
	// Notifier
	TESTCustomNotificationHandler notifier;
	
	// Chat/Gift
	string gameLink = "http://store.example/app?t=game&src=game&p=iphone";
	/// <summary>
	/// The link name, caption, description, image and message text are sent with invitations, posts
	/// and offer invites on the friend and offer tabs.
	/// </summary>
	string linkName = "GServe Demo";
	string linkCaption = "The brotherhood welcomes you.";
	string linkDescription = "Be a T.O.O.L and join the largest brotherhood.";
	string messageText = "Get this awesome game!";
	string imageUrl = "http://game-stage.example/images/game_icon_114x114.png";
	
	// Push notification
	string PUSHNOTIFICATION_KEY = "YOUR_PUSH_NOTIFICATION_KEY";
	string PUSHNOTIFICATION_SECRET = "YOUR_PUSH_NOTIFICATION_SECRET";
	
	
	// Direct Download Test
	string directFilename = "file_0001.jpg";
	string directUri = "0001.jpg";
	Vector2 scrollRequestsPosition1, scrollRequestsPosition2;
	
	/// <summary>
	/// Maps a cached file path to its decoded Texture2D, and is emptied when the completed list is
	/// cleared.
	/// </summary>
	Hashtable downloadImages = new Hashtable();
	string selectedDownloadPath = string.Empty;
	
	// Content manager
	string tempFilename = "test.file";
	
	// ProfileData
	string tempLevel = string.Empty;
	string tempScore = string.Empty;
	
	// Friend Picture
	private Hashtable friendPicHash = new Hashtable();
	
	// Offer Manager
	Vector2 scrollPositionOffer1, scrollPositionOffer2;
	/// <summary>
	/// Stays at its last value after an offer refresh; the offer panel resets the cursor to it on
	/// every pass.
	/// </summary>
	int selectedOfferIndex = 0;
	
	#endregion
}
