/*
 * Holds the settings CAdManager.Init reads: site and partner IDs, the test and interstitial
 * switches, four timers in milliseconds and the targeting key-value pairs. The fields are static
 * and writable, so game code can change them before Init. A value changed later reaches the ad
 * layer only when Init runs again. The string constants are the keys used in AdTargetingParams.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Every member is static or const, so there is no instance state. One set of settings is shared by
/// all callers and read afresh on each Init.
/// </summary>
public class CAdManagerConfig
{
    // Targeting Parameters

	// API Level 10
	public const String TARGETING_PARAM_APP_VERSION	        = "APP_VERSION";	// (OPTIONAL) Developer-specified App version
	/// <summary>
	/// These keys serve only as dictionary keys in AdTargetingParams. Init sends every pair
	/// present, in the dictionary's enumeration order, one call per pair.
	/// </summary>
	public const String TARGETING_PARAM_MSISDN              = "MSISDN";			// (OPTIONAL) Mobile Subscriber Integrated Services Digital Network Number
	public const String TARGETING_PARAM_CARRIER             = "CARRIER";		// (OPTIONAL) Carrier
	public const String TARGETING_PARAM_AGE                 = "AGE";			// (OPTIONAL) Age
	public const String TARGETING_PARAM_DOB                 = "DOB";			// (OPTIONAL) Date of Birth
	public const String TARGETING_PARAM_AREA_CODE           = "AREA_CODE";		// (OPTIONAL) Area Code
	public const String TARGETING_PARAM_POSTAL_CODE         = "POSTAL_CODE";	// (OPTIONAL) Postal Code
	public const String TARGETING_PARAM_GENDER              = "GENDER";			// (OPTIONAL) Gender
	public const String TARGETING_PARAM_GEOLOCATION         = "GEOLOCATION";	// (OPTIONAL) Geographic Location
	public const String TARGETING_PARAM_DMA                 = "DMA";			// (OPTIONAL) Direct Marketing Association
	public const String TARGETING_PARAM_ETHNICITY           = "ETHNICITY";		// (OPTIONAL) Ethnicity
	public const String TARGETING_PARAM_SEEKING             = "SEEKING";		// (OPTIONAL) Seeking
	public const String TARGETING_PARAM_INCOME              = "INCOME";			// (OPTIONAL) Income
	public const String TARGETING_PARAM_MARITAL             = "MARITAL";		// (OPTIONAL) Marital Status
	public const String TARGETING_PARAM_EDUCATION           = "EDUCATION";		// (OPTIONAL) Education
	public const String TARGETING_PARAM_KEYWORDS            = "KEYWORDS";		// (OPTIONAL) Keywords
	public const String TARGETING_PARAM_SEARCH              = "SEARCH";			// (OPTIONAL) Search
	public const String TARGETING_PARAM_INT_TYPE            = "INT_TYPE";		// (OPTIONAL) Interstitial Triggers

    // AdMarvel IDs
    public static String AdMarvelSiteIdIPhone       = "YOUR_SITE_ID_IPHONE";             // (REQUIRED) Site ID for iPhone
    /// <summary>
    /// Init passes the iPhone, iPad and interstitial site IDs and then the partner ID, in that
    /// order, in a single call before the native layer starts.
    /// </summary>
    public static String AdMarvelSiteIdIPad         = "YOUR_SITE_ID_IPAD";               // (REQUIRED) Site ID for iPad
    public static String AdMarvelSiteIdInterstitial = "YOUR_SITE_ID_INTERSTITIAL";       // (REQUIRED) Site ID for interstitials
    public static String AdMarvelPartnerId          = "YOUR_PARTNER_ID";                 // (REQUIRED) Partner ID

    // Should be set to true to enable interstitial
    public static bool AdMarvelInterstitialsEnabled = false;

    // Should be set to true during Dev/QA so mock ad server can be used
    public static bool AdMarvelTestingEnabled       = false;

    // timer overrides
    public static uint AdRotationTime               = 30000;                            // 30sec rotation by default
    /// <summary>
    /// All four timers are milliseconds handed to Init in one call, in the order rotation,
    /// interstitial wait, browser, retry; 3000 here is 3 s. SomeUIScript lowers the rotation time
    /// to 15000 before Init.
    /// </summary>
    public static uint AdMaxInterstitialWaitTime    = 3000;                             // 3sec wait time
    public static uint AdWebBrowserSanityTimer      = 3000;                             // 3sec retry time for opening of an exernal browser
    /// <summary>
    /// Being uint, each timer can range from 0 to about 4.29 billion ms and is passed on unchanged.
    /// </summary>
    public static uint AdRetryGetAdTimer            = 15000;                            // 15sec retry for ad call when no ads are returned.

    // Send defaults
    public static Dictionary<string, string> AdTargetingParams = new Dictionary<string, string>
    {
        {TARGETING_PARAM_KEYWORDS,     "Circus City"},
        {TARGETING_PARAM_APP_VERSION,  "1.2.0"}
    };
}
