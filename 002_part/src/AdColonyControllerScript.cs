using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;

public class AdColonyControllerScript : MonoBehaviour
{
	private bool _wasSoundPlaying;
	private int _rewardValue;
	
	public Version Version {
		get {
			return new Version(1, 0, 5);
		}
	}
	
#if UNITY_IOS
    // UNITY CALLS - METHODS ARE AVAILABLE ONLY TO BE INVOKED BY UNITY!
    [DllImport ("__Internal")]
	public static extern void addVideoZone (string zoneId);
	
	[DllImport ("__Internal")]
	public static extern void startAdColony (string appId);
 
	[DllImport ("__Internal")]
	public static extern bool canWatchVideoAndGetAward (int slotNumber);
	
	[DllImport ("__Internal")]
	public static extern int getAwardAmount (int slotNumber); 
	
	[DllImport ("__Internal")]
 	public static extern void getAwardCurrency(int slotNumber, System.Text.StringBuilder sb, int size);

 	[DllImport ("__Internal")]
	public static extern void showVideoForAward (int slotNumber, bool prePopUp, bool postPopUp);
	
#elif UNITY_ANDROID
	[DllImport("ADC")]
	public static extern void addVideoZone (string zoneId);
	[DllImport("ADC")]
	public static extern void startAdColony (string appId);
	[DllImport("ADC")]
	public static extern bool canWatchVideoAndGetAward (int slotNumber);
	[DllImport("ADC")]
	public static extern int getAwardAmount (int slotNumber); 
	[DllImport("ADC")]
	public static extern void getAwardCurrency(int slotNumber, System.Text.StringBuilder sb, int size);
	[DllImport("ADC")]
	public static extern void showVideoForAward (int slotNumber, bool prePopUp, bool postPopUp);
#else
	public static void addVideoZone (string zoneId) {
	}
	public static void startAdColony (string appId) {
	}
	public static bool canWatchVideoAndGetAward (int slotNumber) {
		return false;
	}
	public static int getAwardAmount (int slotNumber) {
		return 0;
	}
	public static void getAwardCurrency(int slotNumber, System.Text.StringBuilder sb, int size) {
	}
	public static void showVideoForAward (int slotNumber, bool prePopUp, bool postPopUp) {
	}
#endif

	// EVENT HANDLERS
	
    void Start () {
        Debug.Log ("U: Initializing AdColony");
		
		addVideoZone ("YOUR_ADCOLONY_ZONE_ID");

        startAdColony ("YOUR_ADCOLONY_APP_ID");
    }
	
    public void PlayVideoForAward() {
        Debug.Log ("U: showVideoForAward");	
		
		_rewardValue = 0;
		
		var reward = new Reward(false);
		
		var slot = 1;
		
		reward.HardCurrency = getAwardAmount(slot);
		
		if (reward.HardCurrency <= 0)
		{
			return;
		}
		
		_rewardValue = reward.HardCurrency;
		
		var music = GameObject.Find("Music").GetComponent<AudioSource>();
		
		if (music.isPlaying)
		{
			_wasSoundPlaying = true;	
			
			music.Pause();
		}
		else
		{
			_wasSoundPlaying = false;		
		}
		
		var slotToUse = 1;
		if (canWatchVideoAndGetAward(slotToUse)) {
			if (slotToUse == 1)
				showVideoForAward(slotToUse, true, true);
		}
    }

    public bool CanWatchVideoAndGetAward(int slotnumber)
	{
		return canWatchVideoAndGetAward(slotnumber);
	}

    void OnVideoReadyForSlot(string message) {
        Debug.Log ("U: AdColony is ready to show video for slot " + message);
    }
    void OnVideoEnded(string message) {
		var slotNumber = Convert.ToInt32(message);
        Debug.Log ("U: AdColony has finished showing video");
		if (slotNumber > 0) 
		{
			Debug.Log ("U: Award amount is " + getAwardAmount(slotNumber) + " " + GetAwardCurrency(slotNumber));
		}
		else 
		{ 
			Debug.Log ("U: With no award"); 
		}
		
		var reward = new Reward(false);
		
		reward.HardCurrency = slotNumber > 0 ? _rewardValue : 0;
		
		GameManager.Instance.LocalPlayer.ApplyReward(reward);
		
		var music = GameObject.Find("Music").GetComponent<AudioSource>();

		if (_wasSoundPlaying) {
			music.Play();
			_wasSoundPlaying = false;
		}
		
		if (reward.HardCurrency > 0)
		{
			ShopMenu.Instance.ShowPopupAdColonyReward(reward.HardCurrency);
		}
    }
	
	// UTILITIES
	
	public string GetAwardCurrency(int slotNumber)
	{
		StringBuilder sb = new StringBuilder(256);
		getAwardCurrency (slotNumber, sb, sb.Capacity);
		return sb.ToString();
	}
}
