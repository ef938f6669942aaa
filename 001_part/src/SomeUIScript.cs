/*
 * A test screen that drives CAdManager. Start adjusts the config and calls Init. OnGUI draws
 * buttons that cycle ad positions, hide the ad and toggle test mode. FixedUpdate follows the
 * device rotation and ticks the ad layer. Test mode is switched by Destroy, a config change and
 * then Init, because config is read only at Init. OnApplicationQuit tears the layer down.
 */
using UnityEngine;


public class SomeUIScript : MonoBehaviour 
{
    /// <summary>
    /// Index 0 to 4 of the position the next Show press uses; it wraps to 0 after 4.
    /// </summary>
    int     m_showAds = 0;
    bool    m_testAds = false;

    // Use this for initialization
    void Start () 
    {
        // Config edits must come before Init, which is where they are read.
        CAdManagerConfig.AdRotationTime = 15000;
        // Dictionary.Add throws if the key already exists, so running this twice in one process
        // would fail. The toggle below calls Init again without adding.
        CAdManagerConfig.AdTargetingParams.Add(CAdManagerConfig.TARGETING_PARAM_GENDER, "male");

        CAdManager.Init();
        Debug.Log("SomeUIScript GetSDKVersion() - " + CAdManager.GetSDKVersion());
        iPhoneKeyboard.autorotateToPortrait             = false;
        iPhoneKeyboard.autorotateToPortraitUpsideDown   = false;
        iPhoneKeyboard.autorotateToLandscapeRight       = false;
        iPhoneKeyboard.autorotateToLandscapeLeft        = false;

        m_showAds = 0;
    }

    void onGui ()
    {
    }

    void OnGUI()
    {
        string testButtonText;
        if( m_testAds )
        {
            testButtonText = "Test enabled";
        }
        else 
        {
            testButtonText = "Test disabled";
        }

        // Each press shows the current slot's position and then advances. Presses go top-left,
        // bottom-left, bottom-right, top-right and center, then repeat.
        if (GUI.Button(new Rect(10, 40, 250, 40), "Show Ads")) 
        {
            switch(m_showAds)
            {
                case 0:
                    CAdManager.ShowAd( CAdManager.AdType.AdMarvel, CAdManager.AdPosition.HLeft | CAdManager.AdPosition.VTop );
                    break;
                case 1:
                    CAdManager.ShowAd( CAdManager.AdType.AdMarvel, CAdManager.AdPosition.HLeft | CAdManager.AdPosition.VBottom );
                    break;
                case 2:
                    CAdManager.ShowAd( CAdManager.AdType.AdMarvel, CAdManager.AdPosition.HRight | CAdManager.AdPosition.VBottom );
                    break;
                case 3:
                    CAdManager.ShowAd( CAdManager.AdType.AdMarvel, CAdManager.AdPosition.HRight | CAdManager.AdPosition.VTop );
                    break;
                case 4:
                    CAdManager.ShowAd( CAdManager.AdType.AdMarvel, CAdManager.AdPosition.Center );
                    break;
            }

            m_showAds++;
            if( m_showAds > 4 )
            {
                m_showAds = 0;
            }
        }

        if (GUI.Button(new Rect(10, 100, 250, 40), "Hide Ads"))
        {
            CAdManager.HideAd();
        }

        // The label shows the test state worked out above.
        if (GUI.Button(new Rect(10, 160, 250, 40), testButtonText))
        {   
            // Destroy runs before the flag change and Init, so the layer restarts with the new
            // testing value.
            m_testAds = !m_testAds;
            CAdManager.Destroy();

            CAdManagerConfig.AdMarvelTestingEnabled = m_testAds;
            CAdManager.Init();
        }
    }

    void FixedUpdate () 
    {
        // Only the four listed device orientations change the screen; face up, face down and
        // unknown keep the current one.
        switch(Input.deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
                if(Screen.orientation != ScreenOrientation.LandscapeLeft)
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                break;

            case DeviceOrientation.LandscapeRight:
                if(Screen.orientation != ScreenOrientation.LandscapeRight)
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                break;

            case DeviceOrientation.Portrait:
                if(Screen.orientation != ScreenOrientation.Portrait)
                    Screen.orientation = ScreenOrientation.Portrait;
                break;

            case DeviceOrientation.PortraitUpsideDown:
                if(Screen.orientation != ScreenOrientation.PortraitUpsideDown)
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                break;
        }

        // Ticks the ad layer at the fixed step rate; Update compares the screen orientation
        // against the last one sent.
        CAdManager.Update();
    }

    void OnApplicationQuit () 
    {
        CAdManager.Destroy();
    }
}
