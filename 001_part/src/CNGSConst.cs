using UnityEngine;

public class CNGSConst {
	
	public enum SocialNetworkType : int
	{
		RANDOM = -2,					//used for random match OpenChallenge. Not a value u can set with GetOnlineProfile
		UNDEFINED = -1,
		ZENMETOR,		//exname: ZENMETOR, windows zenmetor profile
		_GAMECENTER_,		//exname: GAMECENTER, apple zenmetor style profile. user for registration and handling of local file
		FACEBOOK,		//exname: FACEBOOK, windows facebook profile
		TWITTER,		//exname: TWITTER, windows twitter profile
		MYSPACE,		//exname: MYSPACE, windows myspace profile
		GAMECENTER,		//exname: GCENTER, apple gamecenter profile
		COUNT,
		Facebook = FACEBOOK,
		Twitter = TWITTER,
		MySpace = MYSPACE,
		GameCenter = GAMECENTER,
		GAME_CENTER = GAMECENTER,
		GAMECENTER_APP = GAMECENTER
	};
	
	public enum SocialConnectionState : int
	{
		IDLE,
		CONNECTING,
		COMPLETE,
		FAIL,
		CANCEL
	};
	
	public enum BackingStoreType : int
	{
		BST_UNSPECIFIED = 0,
		BST_ATTRIBUTE = 1,
		BST_FILE = 2,
		NUM_BST = 3,
		BST_UNKNOWN = 4,
		FILE_SYSTEM = BST_FILE
	};
	
	public enum AttributeCollectionTypes : int
	{
		//FOR ZENMETOR STUFF 900-xxx
		ACT_SKU_BONUS = 900,
		ACT_LAST_FRIEND_MESSAGE,
		ACT_BONUS_ITEM,
		BASE_ACT = 900,
		MAX_ACT = 999,
		//FOR GAME STUFF 1000+
		ACT_GAME_COLLECTION_TYPES_BEGIN = 1000
	};
	
	public enum NetworkConnectionState : int
	{
		ERROR_NULL_RESPONSE = -2,
		ERROR_UNKNOWN = -1,
		CONNECTED = 0,
		DISCONNECTED,
		ERROR_GENERIC,
		ERROR_SESSION,
		ERROR_VERSION,
		ERROR_GAMECENTER,
		ERROR_FACEBOOK,
		ERROR_ZENMETOR,
		ERROR_TWITTER,
		ERROR_MYSPACE	// Always last elemnt
	};

	// Consts
	public static uint NGS_POLL_FOR_MESSAGES_PERIOD = 120000; // default is 2 minutes
	public static int NETWORK_ERROR_NONE = 0;
	public static int NETWORK_ERROR_GENERIC = -1;
	public static int NETWORK_ERROR_CANCEL = 10;
	public static int NETWORK_ERROR_AUTHENTICATION_FAIL = 11;
	public static int NETWORK_ERROR_MISSING_REQUIRED_INFORMATION = 1001;
	public static int NETWORK_ERROR_GAMER_TAG_OR_EMAIL_EXISTS = 1002;
	public static int NETWORK_ERROR_REGISTER_DUPLICATE_GAMER_TAG = 10021;
	public static int NETWORK_ERROR_REGISTER_DUPLICATE_EMAIL_TAG = 10022;
	public static int NETWORK_ERROR_SYSTEM = 1003;
	public static int NETWORK_ERROR_DATABASE = 1004;
	public static int NETWORK_ERROR_JSON_FORMAT_EXCEPTION = 1005;
	public static int NETWORK_ERROR_USER_IS_NOT_FRIEND = 1006;
	public static int NETWORK_ERROR_TOURNAMENT_ALREADY_STARTED = 1007;
	public static int NETWORK_ERROR_INVALID_VERSION = 1008;
	public static int NETWORK_ERROR_SESSION_INVALD = 1009;
	public static int NETWORK_ERROR_ATTRIBUTE_USED = 1010;
	public static int NETWORK_ERROR_ATTRIBUTE_DUPLICATE = 1011;
	public static int NETWORK_ERROR_FILE_NOT_FOUND = 1017;
	public const int CP_PROFILE_COLLECTION_FLAG_A = 'A';
	public const int CP_PROFILE_COLLECTION_FLAG_B = 'B';
	
	public enum GOfferErrorCode : int
	{
		GOFFER_SUCCESS = 0,
		GOFFER_ERROR_UNINITIALIZED,
		GOFFER_ERROR_INVALID_USER,
		GOFFER_ERROR_BUSY,
		GOFFER_ERROR_INVALID_OFFER_ID,
		GOFFER_ERROR_INVALID_MESSAGE_TO_POST,
		GOFFER_ERROR_NO_QUEUED_INVITES,
		GOFFER_ERROR_NO_INVITES_POSTED,
		GOFFER_ERROR_FRIEND_PREVIOUSLY_INVITED,
		GOFFER_ERROR_FRIEND_ALREADY_PLAYING_GAME,
		GOFFER_ERROR_UNEXPECTED_REQUEST,
		GOFFER_ERROR_SERVER_ERROR,
		GOFFER_ERROR_MAX_QUEUED_INVITATIONS_REACHED,
		GOFFER_ERROR_UNKNOWN,	//last value in the enum used as error checking
		SUCCESS = GOFFER_SUCCESS
	};
}

// 002 writes `using CNGSDefines;`; a namespace reaches another assembly only through a type in it.
namespace CNGSDefines { internal static class Namespace {} }
