/*
 * Wraps a native ad layer behind static calls. Init pushes the IDs, flags, timers and targeting
 * pairs from CAdManagerConfig into that layer, starts it and then sends the current screen
 * orientation. After Init, Update must be called every frame or fixed step: it resends the
 * orientation when the screen rotates and passes on the elapsed real time in milliseconds.
 * m_isInitialized gates Update, HideAd and IsVisible, so those calls do nothing before Init or
 * after Destroy. Config changes reach the layer only through Destroy followed by Init.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CAdManager
{
    /// <summary>
    /// Values are bit flags meant to be ORed: HLeft | VTop gives 12 | 1 = 13 and HRight | VBottom
    /// gives 8 | 3 = 11. VBottom contains VTop's bit and HLeft contains HRight's bit, so a
    /// combination is not a named member. It is passed on only as its int value.
    /// </summary>
    public enum AdPosition
    {
        Center = 0,
        VTop = 1,
        VBottom = 3,
        HRight = 8,
        HLeft = 12,
        Fullscreen = 16
    }

    public enum AdType
    {
        AdMarvel = 0,
        AD_BANNER = AdMarvel
    }

    // Function Prototypes
    private static void AdManager_ConfigIDs(String iphone, String ipad, String interstitial, String partner) {}
    private static void AdManager_UpdateScreenOrientation(int orientation) {}
    private static void AdManager_ConfigTestingEnabled(bool enabled) {}
    private static void AdManager_ConfigInterstitialsEnabled(bool enabled) {}
    private static void AdManager_ConfigTimers(uint adRotation, uint adWaitInterstitial, uint adBrowser, uint adRetry) {}
    private static void AdManager_ConfigAddTargetingParam(String key, String value) {}
    private static void AdManager_Init() {}
    private static void AdManager_ShowAd(int system, int pos, int ad_x, int ad_y) {}
    private static void AdManager_Update(uint timeDeltaMS) {}
    private static void AdManager_Destroy() {}
    private static void AdManager_HideAd() {}
    private static bool AdManager_IsVisible() { return false; }
    private static bool AdManager_IsFullScreen() { return false; }
    private static void AdManager_GetSDKVersion(StringBuilder dest, int n) { }

    // Controls AdManager CPP
    static float m_prevFrameTime = Time.realtimeSinceStartup;
    /// <summary>
    /// Orientation last sent to the native layer; Update compares the screen against it so it
    /// resends only on a change.
    /// </summary>
    static ScreenOrientation m_screenOrientation;
    static bool m_isInitialized  = false;

    /// <summary>
    /// Sent as its int value 0 to 3, one step per 90 degrees as the names give.
    /// </summary>
    private enum AdScreenOrientation
    {
        DEVICE_ORIENTATION_0 = 0,
        DEVICE_ORIENTATION_90,
        DEVICE_ORIENTATION_180,
        DEVICE_ORIENTATION_270
    }

    /// <summary>
    /// Order matters here: every configuration call comes before AdManager_Init, and the
    /// orientation is sent after it. Calling Init twice without Destroy repeats all config calls,
    /// including every targeting pair.
    /// </summary>
    public static void Init()
    {
        // Config based on configs
        AdManager_ConfigIDs(
            CAdManagerConfig.AdMarvelSiteIdIPhone,
            CAdManagerConfig.AdMarvelSiteIdIPad,
            CAdManagerConfig.AdMarvelSiteIdInterstitial,
            CAdManagerConfig.AdMarvelPartnerId);

        AdManager_ConfigTestingEnabled(CAdManagerConfig.AdMarvelTestingEnabled);
        AdManager_ConfigInterstitialsEnabled(CAdManagerConfig.AdMarvelInterstitialsEnabled);

        AdManager_ConfigTimers(
            CAdManagerConfig.AdRotationTime,
            CAdManagerConfig.AdMaxInterstitialWaitTime,
            CAdManagerConfig.AdWebBrowserSanityTimer,
            CAdManagerConfig.AdRetryGetAdTimer);

        // Add Targeting Parameters
        foreach (KeyValuePair<String,String> entry in CAdManagerConfig.AdTargetingParams)
        {
            AdManager_ConfigAddTargetingParam(entry.Key, entry.Value);
        }

        AdManager_Init();
        UpdateScreenOrientation();
        m_isInitialized = true;
        m_prevFrameTime = Time.realtimeSinceStartup;
    }

    public static void Destroy()
    {
        // Cleared before the native teardown, so Update, HideAd and IsVisible stop calling in
        // straight away.
        m_isInitialized = false;
        AdManager_Destroy();
    }

    public static void Update()
    {   
        if ( m_isInitialized ) {
            if ( Screen.orientation != m_screenOrientation ) {
                UpdateScreenOrientation();
            }

            // Update the SDK
            float frameTime = Time.realtimeSinceStartup;
            // The delta is in whole milliseconds, truncated by the cast; for example, 10.52 s
            // after 10.50 s gives 0.02 * 1000 = 20.
            AdManager_Update( (uint)((frameTime - m_prevFrameTime) * 1000) );
            m_prevFrameTime = frameTime;
        }
    }

    public static void ShowAd( AdType adSystem, AdPosition adPosition )
    {
        // Passes -1 for both coordinates; only the overload below sends real x and y.
        AdManager_ShowAd( (int)adSystem, (int)adPosition, -1, -1 );
    }

    public static void ShowAd( AdType adSystem, int x, int y )
    {
        // The coordinates go out with VTop as the position value.
        AdManager_ShowAd( (int)adSystem, (int)AdPosition.VTop, x, y );
    }

    public static bool IsAvailable( AdType adSystem )
    {
        if(adSystem == AdType.AdMarvel)
            return true;
        else
            return false;
    }

    public static bool IsVisible()
    {
        // Reports false before Init and after Destroy without asking the native layer.
        return m_isInitialized && AdManager_IsVisible();
    }

    public static bool IsFullScreen()
    {
        return AdManager_IsFullScreen();
    }

    public static string GetSDKVersion()
    {
        StringBuilder ver = new StringBuilder(256);
        
        // The builder's capacity of 256 is passed as the length limit for the native side to write
        // into.
        AdManager_GetSDKVersion(ver, ver.Capacity);
        
        return ver.ToString();
    }

    public static void HideAd()
    {
        if ( m_isInitialized ) {
            AdManager_HideAd();
        }
    }

    private static void UpdateScreenOrientation()
    {
        int pOrientation = (int)AdScreenOrientation.DEVICE_ORIENTATION_0; // Portrait
        switch( Screen.orientation ) 
        {
            // LandscapeLeft maps to 270 and LandscapeRight to 90. Any value not listed, such as
            // AutoRotation, falls through to 0 like Portrait.
            case ScreenOrientation.LandscapeLeft:
                pOrientation = (int)AdScreenOrientation.DEVICE_ORIENTATION_270;
                break;

            case ScreenOrientation.LandscapeRight:
                pOrientation = (int)AdScreenOrientation.DEVICE_ORIENTATION_90;
                break;

            case ScreenOrientation.PortraitUpsideDown:
                pOrientation = (int)AdScreenOrientation.DEVICE_ORIENTATION_180;
                break;

            case ScreenOrientation.Portrait:
            default:
                pOrientation = (int)AdScreenOrientation.DEVICE_ORIENTATION_0;
                break;
        }

        AdManager_UpdateScreenOrientation( pOrientation );
        // Stored after sending, so Update sees no change until the screen rotates again.
        m_screenOrientation = Screen.orientation;
    }
}
