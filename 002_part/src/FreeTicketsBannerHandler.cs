/*
 * Handles the free-tickets panel's three buttons through input delegates. They are added in Awake
 * and removed in OnDestroy. A tap on any button first logs an analytics event that carries the
 * player's client ID. Then it plays a rewarded video or reports that none is ready, opens the
 * offer wall, or dismisses the panel. Taps with no target object are ignored.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Free Tickets Banner")]
public class FreeTicketsBannerHandler : MonoBehaviour
{
	public UIButton _buttonWatchVideo;
	public UIButton _buttonOfferWall;	
	public UIButton _buttonClose;
	public UIPanel _panelFreeTickets;
	
	private void Awake()
	{
		_buttonWatchVideo.AddInputDelegate(OnWatchVideo);
		_buttonOfferWall.AddInputDelegate(OnOfferWall);
        _buttonClose.AddInputDelegate(OnClose);
	}
    
    private void OnDestroy()
    {
		_buttonWatchVideo.RemoveInputDelegate(OnWatchVideo);
        _buttonOfferWall.RemoveInputDelegate(OnOfferWall);
        _buttonClose.RemoveInputDelegate(OnClose);
    }
	
	private void OnWatchVideo(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
			return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            string[] paramKeys = new string[] { "PlayerID"};
            string[] paramValues = new string[1];
            // The player ID falls back to "0" when no GServeManager instance exists, so the event
            // is still logged.
            paramValues[0] = GServeManager.Instance == null ? "0" : GServeManager.Instance.LocalUser.GetClientID().ToString();
            GameAnalytics.LogEvent("OPEN_WATCH_VIDEO", paramKeys, paramValues, 1);		
			
			// The controller is found by its scene object name on every tap.
			AdColonyControllerScript adController = GameObject.Find("AdColonyController").GetComponent<AdColonyControllerScript>();
			int videoSlot = 1; // the AdColony slot whose video gives the award
			 
			// If the video for the reward slot can't be played yet, the shop's no-video popup is
			// shown instead.
			if(adController.CanWatchVideoAndGetAward(videoSlot))
			{
				adController.PlayVideoForAward();
			}
			else
			{
				ShopMenu.Instance.ShowPopupNoVideoReady();
			}	
		}
	}

    private void OnOfferWall(ref POINTER_INFO ptr)
    {
		if (ptr.targetObj == null)
			return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Debug.Log("Showing TapJoy!");
            string[] paramKeys = new string[] { "PlayerID"};
            string[] paramValues = new string[1];
            paramValues[0] = GServeManager.Instance == null ? "0" : GServeManager.Instance.LocalUser.GetClientID().ToString();
            GameAnalytics.LogEvent("OPEN_OFFER_WALL", paramKeys, paramValues, 1);			
            TapjoyInterface tapjoyInterface = GameObject.Find("TapjoyInterface").GetComponent<TapjoyInterface>();
            // This uses Unity's object truth test, so the offer wall opens only when the component
            // exists.
            if (tapjoyInterface)
            {
                tapjoyInterface.OpenTapjoyInterface();
            }
        }
    }
    
    private void OnClose(ref POINTER_INFO ptr)
    {
		if (ptr.targetObj == null)
			return;

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            string[] paramKeys = new string[] { "PlayerID"};
            string[] paramValues = new string[1];
            paramValues[0] = GServeManager.Instance == null ? "0" : GServeManager.Instance.LocalUser.GetClientID().ToString();
            GameAnalytics.LogEvent("CLOSE_GET_FREE_TICKETS", paramKeys, paramValues, 1);               
			// Closing only dismisses the panel. The delegates stay attached until the object is
			// destroyed.
			_panelFreeTickets.Dismiss();
        }
    }
}
