/*
 * Keeps one scene-wide banner-ad component that forwards its Unity lifecycle events to CAdManager:
 * Awake sets the rotation time and calls Init, Update calls CAdManager.Update each frame, and
 * OnApplicationQuit calls Destroy. Other scripts reach it through Instance and use the ShowAd
 * overloads, HideAd and IsVisible, which pass straight through to CAdManager.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {

    private static AdManager _instance;

    public static readonly int IPhoneBannerImageWidth = 320;
    public static readonly int IPhoneBannerImageHeight = 50;

    public static readonly int IPadBannerImageWidth = 728;
    public static readonly int IPadBannerImageHeight = 92;

    public static AdManager Instance
    {
        get
        {
            // The first access searches the scene and caches the result; if no AdManager exists
            // this returns null, and it searches again on the next access.
            if (_instance == null)
                _instance = FindObjectOfType(typeof(AdManager)) as AdManager;
            return _instance;
        }
    }

	void Awake () {

        Debug.Log("AdManager::Awake - Start");

        // The rotation time is assigned before Init is called.
        CAdManagerConfig.AdRotationTime = 30000;
        CAdManager.Init();

        Debug.Log("AdManager::Awake - CAdManager.GetSDKVersion(): " + CAdManager.GetSDKVersion());

        Debug.Log("AdManager::Awake - Finish");
	}

	void Update()
	{
		CAdManager.Update();
	}

    void OnApplicationQuit()
    {
        Debug.Log("AdManager::OnApplicationQuit - Start");

        CAdManager.Destroy();

        Debug.Log("AdManager::OnApplicationQuit - Finish");
    }

    public void ShowAd()
    {
        Debug.Log("AdManager::ShowAd");

        int leftPosition = 10;
        // The default places the banner at x 10, the height of an iPad banner above the bottom
        // edge: with a screen height of 768, top is 768 - 92 = 676.
        int topPosition = Screen.height - IPadBannerImageHeight;

        // Heights above 320 and up to 640 put the banner just above the middle of the screen
        // instead: with a height of 480, top is 240 - 50 = 190.
        if (Screen.height > 320 && Screen.height <= 640)
        {
            topPosition = (Screen.height >> 1) - IPhoneBannerImageHeight;
        }

        CAdManager.ShowAd(CAdManager.AdType.AD_BANNER, leftPosition, topPosition);
    }

    public void ShowAd(int x, int y)
    {
        Debug.Log("AdManager::ShowAd - ( " + x + ", " + y + " )");

        CAdManager.ShowAd(CAdManager.AdType.AD_BANNER, x, y);
    }

    public void ShowAd(CAdManager.AdPosition adPosition)
    {
        Debug.Log("AdManager::ShowAd - ( " + adPosition + " )");

        CAdManager.ShowAd(CAdManager.AdType.AD_BANNER, adPosition);
    }

    public void HideAd()
    {
        Debug.Log("AdManager::HideAd");

        CAdManager.HideAd();
    }

    public bool IsVisible()
    {
        return CAdManager.IsVisible();
    }
}
