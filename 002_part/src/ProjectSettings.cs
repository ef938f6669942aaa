/*
 * Static read-only settings read directly as fields across the game: the game code and numeric app
 * id, ids, keys and secrets for the social, push, advertising and analytics services, and the
 * image, store and server addresses. Advertising zones are kept separately for iPad and iPhone and
 * for banner and video. Nothing here loads or checks the values, so a change only takes effect
 * when the code is rebuilt.
 */
using UnityEngine;

public class ProjectSettings
{
	public static readonly string GameCode = "circus";
	public static readonly int GameAppID = 610;

	public static readonly string FacebookAppID = "YOUR_FACEBOOK_APP_ID";
	public static readonly string FacebookAppSecret = "YOUR_FACEBOOK_APP_SECRET";
	public static readonly string FacebookAPIKey = "YOUR_FACEBOOK_API_KEY";

	public static readonly string FacebookBragAppImageURL = "http://cdn.example/images/CircusCity_FBicon_merged.png";

	public static readonly string AppleStoreAppLink = "http://store.example/iphone/iphone.jsp?t=circus&src=forcedUpgrade&p=iphone";

	public static readonly string PushNotificationKey = "YOUR_PUSH_NOTIFICATION_KEY";
	public static readonly string PushNotificationSecret = "YOUR_PUSH_NOTIFICATION_SECRET";

	public static readonly string GServeServerURL = "http://game-server.example/circus/";
	public static readonly string GOffersServerURL = "http://offers.example/gOffer/";

	public static readonly string AdColonyAppID="YOUR_ADCOLONY_APP_ID";

	public static readonly string AdColonyBannerZoneiPad="YOUR_ADCOLONY_ZONE_ID";
	public static readonly string AdColonyBannerZoneiPhone="YOUR_ADCOLONY_ZONE_ID";
	public static readonly string AdColonyVideoZoneiPad="YOUR_ADCOLONY_ZONE_ID";
	public static readonly string AdColonyVideoZoneiPhone="YOUR_ADCOLONY_ZONE_ID";

	public static readonly string TapjoyID="YOUR_TAPJOY_ID";

	public static readonly string FlurryAPIKey="YOUR_FLURRY_API_KEY";
}
