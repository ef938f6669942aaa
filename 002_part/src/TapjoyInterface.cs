/*
 * Connects the game to Tapjoy through Unity's Android Java interop when running on iPhone or
 * Android, and to a local point simulation otherwise. Public methods check simulationMode and
 * either use local counters or call private static TJ_ helpers, which share one static Java
 * connect object and a set of pending-query flags. Java requests are asynchronous: a helper sends
 * the call and raises a flag, and Update polls the flags each frame through TJ_tick, copying the
 * point total or featured-app data once it arrives. Update then grants any positive server balance
 * as hard currency and spends it on the server.
 */
using UnityEngine;
using System;

public class TapjoyInterface : MonoBehaviour
{
	/// <summary>
	/// TJ_initialize passes the 768X90 size to the Java side, followed by a 520 by 60 rescale.
	/// </summary>
	public static string TJC_AD_BANNERSIZE_320X50 = "320X50";
	public static string TJC_AD_BANNERSIZE_640X100 = "640X100";
	public static string TJC_AD_BANNERSIZE_768X90 = "768X90";


	private const bool SIMULATION_MODE_ON = false;
	private const uint DEFAULT_POINTS_EXCHANGE_RATE = 1u;

	/// <summary>
	/// Bit values for showAd's position, which TJ_showAd forwards to setBannerAdPosition. Vertical
	/// choices use the two low bits and horizontal ones bits 2 and 3, so one of each combines with
	/// OR: VBottom | HRight is 0x3 | 0x8 = 11, the value the test GUI sends.
	/// </summary>
	public enum AdsPosition 
	{
		Center = 0,
		VTop = 0x1,
		VBottom = 0x3,
		HRight = 0x8,
		HLeft = 0xC,
		Fullscreen = 0x10,
    };

	/// <summary>
	/// Members count from 0, so DEVICE_ORIENTATION_0 is 1 and DEVICE_ORIENTATION_270 is 4;
	/// UpdateScreenOrientation sends these ints, not angles.
	/// </summary>
	private enum TJScreenOrientation
	{
		DEVICE_ORIENTATION_UNKNOWN,
		DEVICE_ORIENTATION_0,
		DEVICE_ORIENTATION_90,
		DEVICE_ORIENTATION_180,
		DEVICE_ORIENTATION_270,
		DEVICE_ORIENTATION_DEFAULT
	};
	
	/// <summary>
	/// Starts true and is cleared only by Initialize on iPhone or Android. While true, most public
	/// methods use the local counters or fixed values; GetServerTapjoyPoints,
	/// ConsumeServerTapjoyPoints and UpdateTapjoyPoints do not check it.
	/// </summary>
	private bool simulationMode = true;
	/// <summary>
	/// Local balance used only in simulation: DebugGivePoints adds to it and ConsumeTapjoyPoints
	/// subtracts from it.
	/// </summary>
	private uint simulationPoints = 0;
	private uint prevConsumedSimulationPoints = 0;
	
	private string tapJoyID = string.Empty;
	// accessors
	public string TapJoyID
	{
		get { return tapJoyID; }
    }

    private string tapJoyKey = string.Empty;
	
	private float lastTime = 0;
	
	/// <summary>
	/// Blocks UpdateTapjoyPoints from granting again right after a spend; consumedCounter counts
	/// zero-balance calls until the block lifts.
	/// </summary>
	private bool justConsumed = false;
	private int consumedCounter = 0;

    //-------private static functions and variables-----------------
    private static ScreenOrientation m_prevOrientation;
    /// <summary>
    /// Static, so shared by every instance of the component; TJ_initialize sets them, and
    /// m_tapjoyConnectInstance is the object every Java call goes through.
    /// </summary>
    private static AndroidJavaClass m_tapjoyConnect;
    private static AndroidJavaObject m_tapjoyConnectInstance;
    private static AndroidJavaObject m_currentActivity;

    private static TapjoyFeaturedAppInfo m_featuredAppInfo;

    /// <summary>
    /// Pending-request flags, one per asynchronous Java call: each is set by the helper that sends
    /// the request and cleared by TJ_tick when the reply is ready, or by TJ_hideAd and
    /// TJ_resetFeaturedApp.
    /// </summary>
    private static bool m_queryDisplayAd = false;
    private static bool m_queryGetPoints = false;
    private static bool m_querySpendPoints = false;
    private static bool m_queryAwardPoints = false;
    private static bool m_queryFeaturedApp = false;

    /// <summary>
    /// Cached server balance: set to 0 at initialization, lowered locally by a spend, and
    /// overwritten by TJ_tick with each total the server reports.
    /// </summary>
    private static int m_tapjoyServerPoints = 0;
    /// <summary>
    /// Maps Unity's orientation to the TJScreenOrientation numbering and passes it on; for example
    /// LandscapeLeft becomes DEVICE_ORIENTATION_270, int value 4. Orientations not listed, such as
    /// AutoRotation, map to DEVICE_ORIENTATION_0. Recording m_prevOrientation lets Update call this
    /// again only when the orientation changes.
    /// </summary>
    private static void UpdateScreenOrientation()
    {
        int orientation = (int)TJScreenOrientation.DEVICE_ORIENTATION_0;

        switch (Screen.orientation)
        {
            case ScreenOrientation.Portrait:
                orientation = (int)TJScreenOrientation.DEVICE_ORIENTATION_0;
                break;
            case ScreenOrientation.LandscapeLeft:
                orientation = (int)TJScreenOrientation.DEVICE_ORIENTATION_270;
                break;
            case ScreenOrientation.PortraitUpsideDown:
                orientation = (int)TJScreenOrientation.DEVICE_ORIENTATION_180;
                break;
            case ScreenOrientation.LandscapeRight:
                orientation = (int)TJScreenOrientation.DEVICE_ORIENTATION_90;
                break;
            default:
                orientation = (int)TJScreenOrientation.DEVICE_ORIENTATION_0;
                break;
        }

        TJ_screenOrientation(orientation);
        m_prevOrientation = Screen.orientation;
    }

    /// <summary>
    /// Turns on Java-side logging only in debug builds, takes the current activity from UnityPlayer
    /// and connects with the given app ID and secret key. It then clears the other pending flags
    /// and the cached balance, applies the banner size and rescale, and requests the point total
    /// with m_queryGetPoints set, so the first balance arrives through TJ_tick.
    /// </summary>
    private static void TJ_initialize(string appId, string secretKey)
    {
        Debug.Log("TJ_initialize");

        if (Debug.isDebugBuild)
        {
            AndroidJavaClass tapjoyLogClass = new AndroidJavaClass("com.zenmetor.android.tapjoy.TapjoyLog");
            tapjoyLogClass.CallStatic("enableLogging", true);
        }

        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        m_currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        m_tapjoyConnect = new AndroidJavaClass("com.zenmetor.android.tapjoy.TapjoyConnect");

        m_tapjoyConnect.CallStatic("requestTapjoyConnect", m_currentActivity, appId, secretKey);
        m_tapjoyConnectInstance = m_tapjoyConnect.CallStatic<AndroidJavaObject>("getTapjoyConnectInstance");

        m_queryDisplayAd = false;
        m_querySpendPoints = false;
        m_queryAwardPoints = false;
        m_queryFeaturedApp = false;
        m_tapjoyServerPoints = 0;

        m_tapjoyConnectInstance.Call("setBannerAdSize", TJC_AD_BANNERSIZE_768X90);
        m_tapjoyConnectInstance.Call("setBannerAdRescale", 520, 60);
        m_tapjoyConnectInstance.Call("getTapPoints");
        m_queryGetPoints = true;
    }

    /// <summary>
    /// Drops only the connect object reference; the query flags and cached balance are left as they
    /// are.
    /// </summary>
    private static void TJ_destroy()
    {
        m_tapjoyConnectInstance = null;
    }

    /// <summary>
    /// Requests a fresh point total after a resume; TJ_tick stores it once the reply arrives.
    /// </summary>
    private static void TJ_onResume()
    {
        m_tapjoyConnectInstance.Call("getTapPoints");
        m_queryGetPoints = true;
    }

    /// <summary>
    /// Each flag marks a request still awaiting its reply; because &amp;&amp; short-circuits, the
    /// Java object is asked only while that flag is set, and the flag is cleared once the reply is
    /// reported. Get, spend and award replies all overwrite m_tapjoyServerPoints with the server
    /// total, so the cache can move up or down between frames. A requested banner is shown only
    /// once its ad data arrives.
    /// </summary>
    private static void TJ_tick(int deltaMS)
    {
        if (m_queryDisplayAd && m_tapjoyConnectInstance.Call<bool>("didReceiveDisplayAdData"))
        {
            m_tapjoyConnectInstance.Call("showBannerAd");
            m_queryDisplayAd = false;
        }

        if (m_queryGetPoints && m_tapjoyConnectInstance.Call<bool>("didReceiveGetTapPointsData"))
        {
            m_tapjoyServerPoints = m_tapjoyConnectInstance.Call<int>("getTapPointsTotal");
            m_queryGetPoints = false;
        }
        if (m_querySpendPoints && m_tapjoyConnectInstance.Call<bool>("didReceiveSpendTapPointsData"))
        {
            m_tapjoyServerPoints = m_tapjoyConnectInstance.Call<int>("getTapPointsTotal");
            m_querySpendPoints = false;
        }
        if (m_queryAwardPoints && m_tapjoyConnectInstance.Call<bool>("didReceiveAwardTapPointsData"))
        {
            m_tapjoyServerPoints = m_tapjoyConnectInstance.Call<int>("getTapPointsTotal");
            m_queryAwardPoints = false;
        }

        // The flag is cleared before the fields are copied in the same call, so
        // getFeaturedAppQueryState turns false on the frame these fields are filled.
        if (m_queryFeaturedApp && m_tapjoyConnectInstance.Call<bool>("didReceiveFeaturedAppData"))
        {
            m_queryFeaturedApp = false;

            AndroidJavaObject featuredAppObj = m_tapjoyConnectInstance.Call<AndroidJavaObject>("getFeaturedAppObject");
            m_featuredAppInfo.amount = featuredAppObj.Get<int>("amount");
            m_featuredAppInfo.maxTimesToDisplayThisApp = featuredAppObj.Get<int>("maxTimesToDisplayThisApp");

            m_featuredAppInfo.cost = featuredAppObj.Get<string>("cost");
            m_featuredAppInfo.storeId = featuredAppObj.Get<string>("storeID");
            m_featuredAppInfo.name = featuredAppObj.Get<string>("name");
            m_featuredAppInfo.description = featuredAppObj.Get<string>("description");
            m_featuredAppInfo.iconURL = featuredAppObj.Get<string>("iconURL");
            m_featuredAppInfo.redirectURL = featuredAppObj.Get<string>("redirectURL");
            m_featuredAppInfo.fullScreenAdURL = featuredAppObj.Get<string>("fullScreenAdURL");
        }
    }

    private static string TJ_GetTapjoyID() 
    {
        return m_tapjoyConnectInstance.Call<string>("getAppID");
    }

    private static void TJ_openTapjoyInterface()
    {
        m_tapjoyConnectInstance.Call("showOffers");
    }

    private static void TJ_closeTapjoyInterface()
    {
        return;
    }

    private static bool TJ_canDisplayInterface()
    {
        return true;
    }

    private static bool TJ_interfaceIsOpen()
    {
        return false;
	}
	
    private static uint TJ_getRemainingTapjoyPoints()
    {
        return 0;
    }

    private static bool TJ_consumeTapjoyPoints(uint points)
    {
        return false;
	}
	
    private static uint TJ_getPreviousConsumedThisSession()
    {
        return 0;
    }

    private static uint TJ_getServerTapjoyPoints()
    {
        return (uint)m_tapjoyServerPoints;
    }

    /// <summary>
    /// Deducts from the cache at once and asks the Java side to spend, raising m_querySpendPoints
    /// so TJ_tick later replaces the cache with the server's total. The int-to-uint comparison is
    /// done as long, and once it passes points is no larger than the int balance, so the cast to
    /// int cannot overflow. Returns false with no change when the balance is too low or the connect
    /// object is null; for example, balance 30 with request 50 fails, and balance 50 with request
    /// 50 leaves 0.
    /// </summary>
    private static bool TJ_consumeServerTapjoyPoints(uint points)
    {
        if (m_tapjoyServerPoints >= points && m_tapjoyConnectInstance != null)
        {
            m_tapjoyServerPoints -= (int)points;

            m_tapjoyConnectInstance.Call("spendTapPoints", (int)points);
            m_querySpendPoints = true;

            return true;
        }

        return false;
    }

    private static uint TJ_convertPointsToGameCurrency(uint points)
    {
        return 0;
    }

    private static uint TJ_getExchangeRate()
    {
        return 0;
    }

    /// <summary>
    /// Awards points on the server; the cache changes only when TJ_tick sees the award reply, not
    /// here.
    /// </summary>
    private static void TJ_debugGivePoints(uint points)
    {
        m_tapjoyConnectInstance.Call("awardTapPoints", (int)points);
        m_queryAwardPoints = true;
    }

    /// <summary>
    /// Starts a featured-app request; getFeaturedAppQueryState reports true until TJ_tick has
    /// copied the reply.
    /// </summary>
    private static void TJ_queryFeaturedApp()
    {
        m_tapjoyConnectInstance.Call("getFeaturedApp");
        m_queryFeaturedApp = true;
    }

    private static bool TJ_getFeaturedAppQueryState()
    {
        return m_queryFeaturedApp;
    }

    private static TapjoyFeaturedAppInfo TJ_getFeaturedApp()
    {
        return m_featuredAppInfo;
    }

    private static void TJ_showFeaturedAppFullScreenAd()
    {
        m_tapjoyConnectInstance.Call("showFeaturedAppFullScreenAd");
    }

    /// <summary>
    /// Clearing the flag makes TJ_tick ignore a reply still on the way; every stored featured-app
    /// field is then emptied.
    /// </summary>
    private static void TJ_resetFeaturedApp()
    {
        m_queryFeaturedApp = false;

        m_featuredAppInfo.amount = 0;
        m_featuredAppInfo.maxTimesToDisplayThisApp = 0;
        m_featuredAppInfo.cost = String.Empty;
        m_featuredAppInfo.storeId = String.Empty;
        m_featuredAppInfo.name = String.Empty;
        m_featuredAppInfo.description = String.Empty;
        m_featuredAppInfo.iconURL = String.Empty;
        m_featuredAppInfo.redirectURL = String.Empty;
        m_featuredAppInfo.fullScreenAdURL = String.Empty;
    }

    /// <summary>
    /// Sets the position before requesting ad data; the banner is shown later by TJ_tick once its
    /// data arrives, not by this call.
    /// </summary>
    private static void TJ_showAd(uint pos)
    {
        m_tapjoyConnectInstance.Call("setBannerAdPosition", (int)pos);
        m_tapjoyConnectInstance.Call("getDisplayAd");
        m_queryDisplayAd = true;
    }

    /// <summary>
    /// Clearing m_queryDisplayAd keeps a reply that arrives after hiding from showing the banner
    /// again.
    /// </summary>
    private static void TJ_hideAd()
    {
        m_tapjoyConnectInstance.Call("hideBannerAd");
        m_queryDisplayAd = false;
    }

    private static bool TJ_isVisible()
    {
        return false;
    }

    private static void TJ_screenOrientation(int orientation)
    {
    }
    //--------------------------------------------------

	void OnGUI_test()
	{
		// Debug button column: each button is 350 by 50 pixels and sits 60 pixels below the
		// previous one, starting at y = 30. The first label shows the cached server balance read
		// at the start of the call.
		uint temp = GetServerTapjoyPoints();
		if(GUI.Button(new Rect(10, 30 , 350, 50), "ShowTapjoyInterface - " +temp))
		{
			OpenTapjoyInterface();
    }
		
		if(GUI.Button(new Rect(10, 30+60 , 350, 50), "DebugGivePoints"))
		{
			DebugGivePoints(10);
    }
		
		if(GUI.Button(new Rect(10, 30+120 , 350, 50), "SpendTapjoyPoints"))
		{
			ConsumeServerTapjoyPoints(50);
    }

        if (GUI.Button(new Rect(10, 30 + 180, 350, 50), "ShowBanner"))
        {
            showAd(11);
        }

        if (GUI.Button(new Rect(10, 30 + 240, 350, 50), "HideBanner"))
        {
            hideAd();
        }

        if (GUI.Button(new Rect(10, 30 + 300, 350, 50), "FeaturedApp"))
        {
            queryFeaturedApp();
        }

        if (GUI.Button(new Rect(10, 30 + 360, 350, 50), "FeaturedAppResponse"))
        {
            // While the featured-app query is pending, only a wait message is logged; otherwise
            // the stored info is logged and its full-screen ad is shown.
            if (getFeaturedAppQueryState())
            {
                Debug.Log("FeaturedApp response - wait response");
            }
            else
            {
                TapjoyFeaturedAppInfo info = getFeaturedApp();
                Debug.Log("FeaturedApp response - \n" + 
                    info.amount + "\n" + 
                    info.maxTimesToDisplayThisApp + "\n" + 
                    info.cost + "\n" + 
                    info.storeId + "\n" + 
                    info.name + "\n" + 
                    info.description + "\n" + 
                    info.iconURL + "\n" + 
                    info.redirectURL + "\n" +
                    info.fullScreenAdURL);

                showFeaturedAppFullScreenAd();
            }
        }
	}
	
	/// <summary>
	/// Initializes first, then logs a TAPJOY_ID analytics event that pairs the local client ID with
	/// the app ID used for initialization; the client ID is "0" when GServeManager.Instance is
	/// null.
	/// </summary>
	void Start()
	{
        tapJoyID = "YOUR_TAPJOY_APP_ID";
        tapJoyKey = "YOUR_TAPJOY_SECRET_KEY";
		
		Initialize(tapJoyID, tapJoyKey);


		string[] keys = {"PlayerID", "TapJoyID"};
		string[] values = new string[2];
		if(GServeManager.Instance != null)
		{
			
			values[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
			
		}
		else
		{
			values[0] = "0";
		}
		values[1] = tapJoyID;
		GameAnalytics.LogEvent("TAPJOY_ID", keys, values, keys.Length);
    }

    /// <summary>
    /// The first argument reaches the Java side as the app ID and the second as the secret key. The
    /// orientation is sent before TJ_initialize runs.
    /// </summary>
    public void Initialize ( string loResId, string hiResId )
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
        {
            simulationMode = false;
        }

        UpdateScreenOrientation();

        if (!simulationMode)
        {
            TJ_initialize ( loResId, hiResId );
        }

        m_prevOrientation = Screen.orientation;
    }
    
    public void OnResume ()
    {
        if (!simulationMode)
        {
            TJ_onResume ();
        }
    }

    /// <summary>
    /// Grants the cached server balance as HardCurrency, spends that whole balance on the server,
    /// and sets justConsumed from the spend result. While justConsumed is true nothing is granted:
    /// each call seeing a zero balance raises consumedCounter from 0 up to 11, and the twelfth such
    /// call clears both; calls that see a positive balance leave the counter unchanged. Example:
    /// balance 40 grants 40, the cache drops to 0 at once, and a new positive balance is granted
    /// only after that window.
    /// </summary>
    public void UpdateTapjoyPoints()
    {
        if (GetServerTapjoyPoints() == 0 && justConsumed == true)
        {
            if (consumedCounter <= 10)
            {
                consumedCounter++;
            }
            else
            {
                justConsumed = false;
                consumedCounter = 0;
            }
        }

        if (GetServerTapjoyPoints() > 0 && justConsumed == false)
        {
            Reward reward = new Reward(false);
            reward.HardCurrency = (int)GetServerTapjoyPoints();
            GameManager.Instance.LocalPlayer.ApplyReward(reward);
            justConsumed = ConsumeServerTapjoyPoints(GetServerTapjoyPoints());
        }
    }
    
    /// <summary>
    /// Outside simulation, pending replies are polled before UpdateTapjoyPoints runs, so the reward
    /// logic sees any total that arrived this frame. lastTime is updated every frame, in simulation
    /// too, and the orientation is sent again only when it differs from the last one recorded.
    /// </summary>
    public void Update ()
    {
        if (!simulationMode)
        {
            int deltaMS = (int) ((Time.realtimeSinceStartup - lastTime) * 1000);
            TJ_tick(deltaMS);
            UpdateTapjoyPoints();
        }
        lastTime = Time.realtimeSinceStartup;

        if (Screen.orientation != m_prevOrientation)
        {
            UpdateScreenOrientation ();
        }
    }

    public void Destroy ()
    {
        if (!simulationMode)
        {
            TJ_destroy();
        }
    }
    
	/// <summary>
	/// Outside simulation, asks the Java object for its app ID rather than returning the tapJoyID
	/// field.
	/// </summary>
	public string GetTapjoyID ()
	{
        if (!simulationMode)
        {
            return TJ_GetTapjoyID();
        }
        return "TestTapjoyID";
    }

	public void OpenTapjoyInterface ()
	{
		if (!simulationMode)
        {
			TJ_openTapjoyInterface ();
		}
	}
	
	public void CloseTapjoyInterface ()
	{
		if (!simulationMode)
        {
			TJ_closeTapjoyInterface ();
		}
	}
	
	public bool CanDisplayInterface ()
	{
		if (simulationMode)
        {
			return false;
		}
			
		return TJ_canDisplayInterface ();
	}
	
	public bool InterfaceIsOpen ()
	{
		if (simulationMode)
        {
			return false;
		}
		
		return TJ_interfaceIsOpen ();
	}

    public uint GetRemainingTapjoyPoints()
    {
        if (simulationMode)
        {
            return simulationPoints;
        }

        Debug.Log("STILL HAVE " + TJ_getRemainingTapjoyPoints() + " TAPJOY POINTS!");

        return TJ_getRemainingTapjoyPoints();
    }

    /// <summary>
    /// In simulation, deducts only when enough points remain and records only this amount, not a
    /// running total. Example: with 100 points, consuming 30 leaves 70 and records 30; consuming 80
    /// next returns false and changes nothing.
    /// </summary>
    public bool ConsumeTapjoyPoints(uint points)
    {
        if (simulationMode)
        {
            if (simulationPoints >= points)
            {
                simulationPoints -= points;
                prevConsumedSimulationPoints = points;
                return true;
            }
            return false;
        }
        
        Debug.Log("CONSUMING " + (points) + " POINTS!");

        return TJ_consumeTapjoyPoints(points);
	}

    public uint GetPreviousConsumedThisSession()
    {
        if (simulationMode)
        {
            return prevConsumedSimulationPoints;
        }
        
        return TJ_getPreviousConsumedThisSession();
    }

    /// <summary>
    /// Reads the cached static balance in every mode; in simulation nothing in this class changes
    /// it, so it keeps its starting value of 0.
    /// </summary>
    public uint GetServerTapjoyPoints()
    {
        return TJ_getServerTapjoyPoints();
    }

    public bool ConsumeServerTapjoyPoints(uint points)
    {
        Debug.Log("CONSUMING " + (points) + " POINTS!");
        return TJ_consumeServerTapjoyPoints(points);
    }
	
	/// <summary>
	/// In simulation, multiplies by DEFAULT_POINTS_EXCHANGE_RATE, so 25 points give 25 currency.
	/// </summary>
	public uint ConvertPointsToGameCurrency( uint points )
	{
		if (simulationMode)
        {
			return DEFAULT_POINTS_EXCHANGE_RATE * points;
		}
		return TJ_convertPointsToGameCurrency( points );
	}
	
	public uint GetExchangeRate ()
	{
		if (simulationMode)
        {
			return DEFAULT_POINTS_EXCHANGE_RATE;
		}
		
		return TJ_getExchangeRate ();
	}
	
	/// <summary>
	/// In simulation, the points go into simulationPoints, which GetServerTapjoyPoints does not
	/// read; otherwise they go through the server award.
	/// </summary>
	public void DebugGivePoints ( uint points )
	{
		if (simulationMode)
        {
			simulationPoints += points;
		}
		else
        {
			TJ_debugGivePoints ( points );
		}
    }

    public void queryFeaturedApp()
    {
        if (!simulationMode)
        {
            TJ_queryFeaturedApp();
        }
    }

    /// <summary>
    /// In simulation there is never a pending query, so this returns false.
    /// </summary>
    public bool getFeaturedAppQueryState()
    {
        if (!simulationMode)
        {
            return TJ_getFeaturedAppQueryState();
        }
        return false;
    }

    public TapjoyFeaturedAppInfo getFeaturedApp()
    {
        if (!simulationMode)
        {
            return TJ_getFeaturedApp();
        }

        return default(TapjoyFeaturedAppInfo);
    }

    public void showFeaturedAppFullScreenAd()
    {
        if (!simulationMode)
        {
            TJ_showFeaturedAppFullScreenAd();
        }
    }

    public void resetFeaturedApp()
    {
        if (!simulationMode)
        {
            TJ_resetFeaturedApp();
        }
    }

    public void showAd(uint pos)
    {
        if (!simulationMode)
        {
            TJ_showAd(pos);
        }
    }

    public void hideAd()
    {
        if (!simulationMode)
        {
            TJ_hideAd();
        }
    }

    public bool isVisible()
    {
        if (!simulationMode)
        {
            return TJ_isVisible();
        }
        return false;
    }
}
