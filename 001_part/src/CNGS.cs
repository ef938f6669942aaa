/*
 * Static bridge between the game and the native ngserv library. Init starts the native side with a
 * game id, then wraps the native local user and profile manager pointers; most other public
 * methods forward settings, version queries and update, pause and resume calls unchanged.
 * Notifications arrive as short strings at NotifyHandler. The first character selects an entry in
 * a delegate table and the second becomes that entry's int value. Each entry can fetch extra
 * details from the native library, then passes the event to Handler, ProfileManager or
 * CNGSLoginFlow, so Init must run before any notification is dispatched.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections;

public class CNGS {

	// This const MUST match the dll !!! IMPORTANT!
	private const string m_ExternalFileName = "ngserv";

	///////////////////////////////////////////////////////
	// Interface to the ngsSDK as part of the NGS Singleton 
	public static CNGSLocalUser LocalUser;
	/// <summary>
	/// Wraps the native profile manager pointer fetched in Init; InvalidateLocalData and the
	/// dispatch entries from 0x21 to 0x27 call into it.
	/// </summary>
	public static CProfileManager ProfileManager;
	/// <summary>
	/// Receives most dispatched notifications. Init sets a fresh default CNotificationHandler and
	/// RegisterNotificationHandler can replace it, so calling Init again after registering swaps a
	/// registered handler back to a new default.
	/// </summary>
	public static CNotificationHandler Handler;

	// These are the methods of the NGS Singleton that need to be visible for interoperating with mobilesource. 
	/////////////////////////////////////////////////////////////////////////////////
	// NGS Operations
	//
	[DllImport(m_ExternalFileName)] private static extern void NGS_Init(int gameId);
	[DllImport(m_ExternalFileName)] private static extern void NGS_Destory();
	[DllImport(m_ExternalFileName)] private static extern void NGS_SetClientVersion(string major, string minor, string micro);
	[DllImport(m_ExternalFileName)] private static extern string NGS_GetClientVerson();
	[DllImport(m_ExternalFileName)] private static extern int NGS_GetGameID();
	[DllImport(m_ExternalFileName)] private static extern void NGS_SetServerURL(string serverURL);
	[DllImport(m_ExternalFileName)] private static extern string NGS_GetServerURL();
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr NGS_GetLocalUser();
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr NGS_GetProfileManager();
	[DllImport(m_ExternalFileName)] private static extern CNGSConst.NetworkConnectionState NGS_GetNetworkConnectionState();
	[DllImport(m_ExternalFileName)] private static extern void NGS_Update(float deltaTime);
	[DllImport(m_ExternalFileName)] private static extern void NGS_Pause();
	[DllImport(m_ExternalFileName)] private static extern void NGS_Resume();
	[DllImport(m_ExternalFileName)] private static extern string NGS_GetPluginLibraryVersoin();
	[DllImport(m_ExternalFileName)] private static extern string NGS_GetGOfferURL();
	[DllImport(m_ExternalFileName)] private static extern void NGS_SetGOfferURL(string url);
	[DllImport(m_ExternalFileName)] private static extern void NGS_SetMessagePollPeriod(uint period);
	[DllImport(m_ExternalFileName)] private static extern uint NGS_GetMessagePollPeriod();
	[DllImport(m_ExternalFileName)] private static extern void NGS_SetCallBackHandler(string objectName, string methodName);

	/// <summary>
	/// These four read a notification's details from the native library; the dispatch entries call
	/// them while handling a message, because the message string itself carries only an id and one
	/// value.
	/// </summary>
	[DllImport (m_ExternalFileName)] private static extern int NGSNotify_code ();
	[DllImport (m_ExternalFileName)] private static extern int NGSNotify_snType ();
	[DllImport (m_ExternalFileName)] private static extern int NGSNotify_senderId ();
	[DllImport (m_ExternalFileName)] private static extern string NGSNotify_message ();

	/////////////////////////////////////////////////////////////////////////////////
	// Control Methods
	public static void Init(int gameId)
	{
		// Runs before the two pointer requests below, so the local user and profile manager are
		// fetched only after the native side has been set up with the game id.
		NGS_Init(gameId);
		LocalUser = new CNGSLocalUser(NGS_GetLocalUser());
		ProfileManager = new CProfileManager(NGS_GetProfileManager());
		Handler = new CNotificationHandler();
	}
	
	public static void Destory()
	{
		NGS_Destory();
	}
	
	/// <summary>
	/// The three version parts are forwarded as separate strings, with no parsing or checking here.
	/// </summary>
	public static void SetClientVersion(string major, string minor, string micro)
	{
		NGS_SetClientVersion(major, minor, micro);
	}
	
	public static string GetClientVerson()
	{
		return NGS_GetClientVerson();
	}
	
	public static int GetGameID()
	{
		return NGS_GetGameID();
	}
	
	public static void SetServerURL(string serverURL)
	{
		NGS_SetServerURL(serverURL);
	}
	
	public static string GetServerURL()
	{
		return NGS_GetServerURL();
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Local User and Networkstate methods
	public static CNGSConst.NetworkConnectionState GetNetworkConnectionState()
	{
		return NGS_GetNetworkConnectionState();
	}
	
	/// <summary>
	/// The period goes to the native library unchanged as an unsigned value; nothing here checks
	/// its range.
	/// </summary>
	public static void SetMessagePollPeriod(uint period)
	{
		NGS_SetMessagePollPeriod(period);
	}
	
	public static uint GetMessagePollPeriod()
	{
		return NGS_GetMessagePollPeriod();
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Misc
	public static void Update(float deltaTime)
	{
		// The elapsed time is forwarded as given; no timing state is kept on the managed side.
		NGS_Update(deltaTime);
	}
	
	/// <summary>
	/// Pause and Resume keep no state here; each is a single native call.
	/// </summary>
	public static void Pause()
	{
		NGS_Pause();
	}
	
	public static void Resume()
	{
		NGS_Resume();
	}
	
	public static string GetPluginLibraryVersoin()
	{
		return NGS_GetPluginLibraryVersoin();
	}
	
	public static string GetGOfferURL()
	{
		return NGS_GetGOfferURL();
	}
	
	public static void SetGOfferURL(string url)
	{
		NGS_SetGOfferURL(url);
	}

	/////////////////////////////////////////////////////////////////////////////////
	// Notification Handler registration
	public static void RegisterNotificationHandler(CNotificationHandler handler) {
		// Replaces the receiver for all later Handler-routed notifications; one already being
		// dispatched keeps the handler it started with.
		Handler = handler;
	}
	/////////////////////////////////////////////////////////////////////////////////
	// ExpBridge
	public static void SetNotifyCallBackHandler(string objectName, string methodName) 
	{
		// Only forwards the object and method names to the native library; nothing else here
		// depends on them.
		NGS_SetCallBackHandler (objectName, methodName);
	}
	
	/// <summary>
	/// Signature shared by every table entry; the int is the second character code of the message,
	/// which most entries reduce to a true/false flag.
	/// </summary>
	private delegate void MessageDelegate(int msg);
	/// <summary>
	/// Table index used when a message is too short to decode, so such messages reach
	/// HandleMsgUnknown.
	/// </summary>
	private static int MSG_UnKnown = 0;
	/// <summary>
	/// Handlers compare msg against this, so a value of 1 gives true and 0 or any other value gives
	/// false.
	/// </summary>
	private static int MSG_TRUE = 1;

	//will be using this delegate array
	private static MessageDelegate []m_msgDelegate = new MessageDelegate[]
	{
		new MessageDelegate(HandleMsgUnknown),
		new MessageDelegate(HandleContentFileUploaded),	//1
		new MessageDelegate(HandleContentFileDeleted),	//2
		new MessageDelegate(HandleContentFileDownloadedSelf),	//3
		new MessageDelegate(HandleContentFileDownloadedFriend),	//4
		new MessageDelegate(HandlePostMessage),	//5
		new MessageDelegate(HandleFriendPicUpdate),	//6
		new MessageDelegate(HandleReportAchievement),	//7
		new MessageDelegate(HandleReportScore),	//8
		new MessageDelegate(HandleUserLogin),	//9
		new MessageDelegate(HandleUserLogout),	//0x0a
		new MessageDelegate(HandlePrimaryUserLogout),	//0x0b
		new MessageDelegate(HandlePrimaryUserChanged),	//0x0c
		new MessageDelegate(HandleFriendListUpdate),	//0x0d
		new MessageDelegate(HandleRandomNonFriendListUpdate),	//0x0e
		new MessageDelegate(HandleSessionInvalid),	//0x0f
		new MessageDelegate(HandleSessionError),	//0x10
		new MessageDelegate(HandleGenericServerError),	//0x11
		new MessageDelegate(HandleServerConnectionError),	//0x12
		new MessageDelegate(HandleServerConnectionRestore),	//0x13
		new MessageDelegate(HandleVersionInvalid),	//0x14
		new MessageDelegate(HandleVersionSuccess),	//0x15
		new MessageDelegate(HandleGenericNotifyMessage),	//0x16
		new MessageDelegate(HandleInitializeZenmetorOffers),	//0x17
		new MessageDelegate(HandleSendInvite),	//0x18
		new MessageDelegate(HandleIncentive),	//0x19
		new MessageDelegate(HandleReceivedEnvelope),	//0x1a
		new MessageDelegate(HandlePostEnvelope),	//0x1b
		new MessageDelegate(HandleAutoPollStart),	//0x1c
		new MessageDelegate(InvalidateLocalData),	//0x1d
		new MessageDelegate(ReceiveLocalNotification),	//0x1e
		new MessageDelegate(ReceivePushNotification),	//0x1f
		new MessageDelegate(HandleGameCenterAppLogin),	//0x20
		new MessageDelegate(HandleResponseLoadFromServer),	//0x21
		new MessageDelegate(HandleResponseSaveToServer),	//0x22
		new MessageDelegate(HandleResponseLoadFriendData),	//0x23
		new MessageDelegate(HandleResponseResolveLocalServerDataConflicts),	//0x24
		new MessageDelegate(ProfileHandleContentFileUploaded),	//0x25
		new MessageDelegate(ProfileHandleContentFileDownloadedSelf),	//0x26
		new MessageDelegate(ProfileHandleContentFileDownloadedFriend),	//0x27
		new MessageDelegate(HandleLoginFlowEvent),	//0x28
		new MessageDelegate(HandleMsgUnknown),	//0x29
	};
	
	/// <summary>
	/// Decodes a notification string and runs its entry in m_msgDelegate, where an entry's position
	/// equals its message id, so entries must stay in id order and inserting one shifts every later
	/// id. For example, a message whose first two character codes are 9 and 1 calls HandleUserLogin
	/// with 1. An empty or one-character message uses index 0 and value 0 and reaches
	/// HandleMsgUnknown. Characters after the second are ignored, and the method returns true
	/// whenever it returns.
	/// </summary>
	public static bool NotifyHandler(string message)
	{
		int msgIdx = MSG_UnKnown;
		int msgVal = 0;
		
		// Both characters are read, so the length must exceed one before either is used.
		if (message.Length > 1) {
			char []cMessage = message.ToCharArray();
			// Ids are carried as raw character codes, not digits; for example code 0x1d (29)
			// selects InvalidateLocalData.
			msgIdx = (int)(cMessage[0]);
			msgVal = (int)(cMessage[1]);
		}
		m_msgDelegate[msgIdx].Invoke(msgVal);
		return true;
	}
	
	/// <summary>
	/// Entry for ids 0 and 0x29 and for messages too short to decode; it only logs and ignores msg.
	/// </summary>
	private static void HandleMsgUnknown(int msg)
	{
		Debug.Log ("Handle Unknown Message");
	}
	
	private static void HandleUserLogin(int msg)
	{
		// Login ignores msg and passes the handler the raw native result code rather than a flag,
		// together with the network type.
		int code = NGSNotify_code();
		int snType = NGSNotify_snType();
		CNGS.Handler.HandleUserLogin(code, snType);
	}
	/// <summary>
	/// The flag is msg compared with MSG_TRUE, and the network type is read from the native side at
	/// dispatch time.
	/// </summary>
	private static void HandleUserLogout(int msg)
	{
		int snType = NGSNotify_snType();
		CNGS.Handler.HandleUserLogout(MSG_TRUE==msg, snType);
	}
	private static void HandlePrimaryUserLogout(int msg)
	{
		CNGS.Handler.HandlePrimaryUserLogout();
	}
	private static void HandlePrimaryUserChanged(int msg)
	{
		int snType = NGSNotify_snType();
		CNGS.Handler.HandlePrimaryUserChanged(snType);
	}
	private static void HandleFriendListUpdate(int msg)
	{
		int snType = NGSNotify_snType();
		CNGS.Handler.HandleFriendListUpdate(MSG_TRUE==msg, snType);
	}
	private static void HandleRandomNonFriendListUpdate(int msg)
	{
		int snType = NGSNotify_snType();
		CNGS.Handler.HandleRandomNonFriendListUpdate(MSG_TRUE==msg, snType);
	}
	/// <summary>
	/// This entry and the other parameterless forwards ignore msg entirely; the id alone carries
	/// the event.
	/// </summary>
	private static void HandleSessionInvalid(int msg)
	{
		CNGS.Handler.HandleSessionInvalid();
	}
	private static void HandleSessionError(int msg)
	{
		CNGS.Handler.HandleSessionError();
	}
	private static void HandleGenericServerError(int msg)
	{
		CNGS.Handler.HandleGenericServerError();
	}
	private static void HandleServerConnectionError(int msg)
	{
		CNGS.Handler.HandleServerConnectionError();
	}
	private static void HandleServerConnectionRestore(int msg)
	{
		CNGS.Handler.HandleServerConnectionRestore();
	}
	private static void HandleVersionInvalid(int msg)
	{
		CNGS.Handler.HandleVersionInvalid();
	}
	private static void HandleVersionSuccess(int msg)
	{
		CNGS.Handler.HandleVersionSuccess();
	}
	private static void HandlePostMessage(int msg)
	{
		int snType = NGSNotify_snType();
		CNGS.Handler.HandlePostMessage (MSG_TRUE==msg, snType);
	}
	private static void HandleFriendPicUpdate(int msg)
	{
		int snType = NGSNotify_snType();
		CNGS.Handler.HandleFriendPicUpdate (MSG_TRUE==msg, snType);
	}
	private static void HandleReportAchievement(int msg)
	{
		CNGS.Handler.HandleReportAchievement (MSG_TRUE==msg);
	}
	private static void HandleReportScore(int msg)
	{
		CNGS.Handler.HandleReportScore (MSG_TRUE==msg);
	}
	/// <summary>
	/// Fills a fresh list from GetAllRegisteredCollections, so every collection the profile manager
	/// reports is passed in one call together with the msg flag.
	/// </summary>
	private static void InvalidateLocalData(int msg)
	{
		
		System.Collections.ArrayList profileCollectionList = new System.Collections.ArrayList();
		ProfileManager.GetAllRegisteredCollections(profileCollectionList);
		ProfileManager.InvalidateLocalData(profileCollectionList, MSG_TRUE==msg);
	}
	private static void HandleContentFileUploaded(int msg)
	{
		CNGS.Handler.HandleContentFileUploaded (MSG_TRUE==msg);
	}
	private static void HandleContentFileDeleted(int msg)
	{
		CNGS.Handler.HandleContentFileDeleted (MSG_TRUE==msg);
	}
	private static void HandleContentFileDownloadedSelf(int msg)
	{
		CNGS.Handler.HandleContentFileDownloadedSelf (MSG_TRUE==msg);
	}
	private static void HandleContentFileDownloadedFriend(int msg)
	{
		// Friend downloads are the only content entry that also reads a sender id and passes it
		// alongside the flag.
		int snId = NGSNotify_senderId();
		CNGS.Handler.HandleContentFileDownloadedFriend (MSG_TRUE==msg, snId);
	}
	/// <summary>
	/// Has no flag: both the sender id and the text come from the native library, and msg is
	/// ignored.
	/// </summary>
	private static void HandleGenericNotifyMessage(int msg)
	{
		int snID = NGSNotify_senderId();
		string thisMessage = NGSNotify_message();
		CNGS.Handler.HandleGenericNotifyMessage (snID, thisMessage);
	}
	private static void HandleInitializeZenmetorOffers(int msg)
	{
		// The handler gets the native result code as well as the flag, so outcomes can be told
		// apart beyond true and false.
		int code = NGSNotify_code();
		CNGS.Handler.HandleInitializeZenmetorOffers (MSG_TRUE==msg, code);
	}
	private static void HandleSendInvite(int msg)
	{
		int code = NGSNotify_code();
		CNGS.Handler.HandleSendInvite (MSG_TRUE==msg, code);
	}
	private static void HandleIncentive (int msg)
	{
		CNGS.Handler.HandleIncentive (MSG_TRUE==msg);
	}
	private static void HandleReceivedEnvelope(int msg)
	{
		CNGS.Handler.HandleReceivedEnvelope ();
	}
	private static void HandlePostEnvelope(int msg)
	{
		CNGS.Handler.HandlePostEnvelope (MSG_TRUE==msg);
	}
	/// <summary>
	/// The payload comes from CLocalNotification rather than the NGSNotify calls; push
	/// notifications below take theirs from CPushNotification in the same way.
	/// </summary>
	private static void ReceiveLocalNotification(int msg)
	{
		string payLoad = CLocalNotification.LocalNotification_GetPayLoad();
		CNGS.Handler.HandleReceiveLocalNotification( MSG_TRUE==msg, payLoad);
	}
	
	private static void ReceivePushNotification(int msg)
	{
		string payLoad = CPushNotification.PushNotification_GetPayLoad();
		CNGS.Handler.HandleReceivePushNotification( MSG_TRUE==msg, payLoad);
	}
	private static void HandleAutoPollStart(int msg)
	{
		CNGS.Handler.HandleAutoPollStart();
	}
	private static void HandleGameCenterAppLogin(int msg)
	{
		CNGS.Handler.HandleGameCenterAppLogin( MSG_TRUE==msg);
	}
	/// <summary>
	/// Entries 0x21 to 0x27 go to ProfileManager instead of Handler, passing only the msg flag.
	/// </summary>
	private static void HandleResponseLoadFromServer(int msg)
	{
		CNGS.ProfileManager.HandleResponseLoadFromServer( MSG_TRUE==msg);
	}
	private static void HandleResponseSaveToServer(int msg)
	{
		CNGS.ProfileManager.HandleResponseSaveToServer( MSG_TRUE==msg);
	}
	private static void HandleResponseLoadFriendData(int msg)
	{
		CNGS.ProfileManager.HandleResponseLoadFriendData( MSG_TRUE==msg);
	}
	private static void HandleResponseResolveLocalServerDataConflicts(int msg)
	{
		CNGS.ProfileManager.HandleResponseResolveLocalServerDataConflicts( MSG_TRUE==msg);
	}
	/// <summary>
	/// These three mirror the names of Handler's content entries 1, 3 and 4 but have their own ids,
	/// 0x25 to 0x27, and reach ProfileManager.
	/// </summary>
	private static void ProfileHandleContentFileUploaded(int msg)
	{
		CNGS.ProfileManager.HandleContentFileUploaded( MSG_TRUE==msg);
	}
	private static void ProfileHandleContentFileDownloadedSelf(int msg)
	{
		CNGS.ProfileManager.HandleContentFileDownloadedSelf( MSG_TRUE==msg);
	}
	private static void ProfileHandleContentFileDownloadedFriend(int msg)
	{
		CNGS.ProfileManager.HandleContentFileDownloadedFriend( MSG_TRUE==msg);
	}
	/// <summary>
	/// The only entry that keeps msg as a value: the second character's code is cast to a
	/// CNGSLoginFlow.EventID.
	/// </summary>
	private static void HandleLoginFlowEvent(int msg)
	{
		CNGSLoginFlow.OnEvent((CNGSLoginFlow.EventID)msg);
	}
}
