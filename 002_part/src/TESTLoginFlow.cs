/*
 * Unity entry script that sets up the game service plugin in Awake, then drives it through the
 * Unity lifecycle. Start puts the game in the loading state, OnGUI hands drawing to
 * SimpleGuiLayer, and Update ticks the plugin every frame. Pause, resume and quit are forwarded to
 * the plugin, and native messages come back through NotifyHandler.
 */
using System;
using UnityEngine;

/**
 * Description:
 * This is the Unity3D game entry, 
 * Notes:
 * 1. implement your game start flow here 
 * 2. responsible for login flow setup.
 */ 
public class TESTLoginFlow : MonoBehaviour
{    
    // change to your own test server
    private static int GAME_APP_ID = 42;
    private static string GAME_VERSION_MAJOR = "1";
    private static string GAME_VERSION_MINOR = "0";
    private static string GAME_VERSION_MICRO = "0";
    private static string GAME_SERVER_URL = "http://game-stage.example/game/";
    private static string GOFFER_SERVER_URL = "http://offers-stage.example:8080/gOffer/";
    
    private static string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
    
	private static string OPENFEINT_GAME_NAME = "GServe Test";
	private static string OPENFEINT_APP_ID = "YOUR_OPENFEINT_APP_ID";
	/// <summary>
	/// The key joins three parts with '##' separators; it is passed with the secret to the Game
	/// Center social interface below.
	/// </summary>
	private static string OPENFEINT_CONSUMER_KEY = "YOUR_OPENFEINT_CONSUMER_KEY##" + OPENFEINT_APP_ID + "##" + OPENFEINT_GAME_NAME;
	private static string OPENFEINT_CONSUMER_SECRET = "YOUR_OPENFEINT_CONSUMER_SECRET";
    
	void Awake(){	
		// Step-0: init plugin with your game ID	
		CNGS.Init( GAME_APP_ID );
		CNGS.SetClientVersion( GAME_VERSION_MAJOR, GAME_VERSION_MINOR, GAME_VERSION_MICRO );
		CNGS.SetServerURL( GAME_SERVER_URL );
		CNGS.SetGOfferURL( GOFFER_SERVER_URL );
		
		CNGSSocialInterface facebook = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.FACEBOOK);
		facebook.SetAppID( FACEBOOK_APP_ID, "");
		
		CNGSSocialInterface openfeint = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.GAME_CENTER);
		openfeint.SetAppID( OPENFEINT_CONSUMER_KEY, OPENFEINT_CONSUMER_SECRET ); 
		
		// Step-1.2: register your notification handler object	
		CNGS.RegisterNotificationHandler( new TESTNotificationHandler( ));
		
		
		// Step-2: setup game callback object at script obj, via which native code not access your notification handler directly.
		//		see NotifyHandler below
		CNGS.SetNotifyCallBackHandler(gameObject.name, "NotifyHandler");
		
		// Step-3: register your profile management data descriptor, containers at GameLayer.cs
		new GameLayer();
		
		// Schedules a local notification one minute after Awake runs, for example at 10:01 for a
		// launch at 10:00.
		DateTime time = System.DateTime.Now;
		time = time.AddMinutes(1);
		CLocalNotification.ScheduleNotification(time, "One Miniute After Launching", "Test");
	}
	
	/// <summary>
	/// The name passed to SetNotifyCallBackHandler in Awake must match this method's name and the
	/// game object's name, so renaming either stops message delivery.
	/// </summary>
	private void NotifyHandler( string msg )
	{
		CNGS.NotifyHandler( msg );
	}

	// Use this for initialization
	void Start()
	{
		// Step-4: enter loading state; the login flow is started from the game layer.
		LoginFlowSetup.gameState = LoginFlowSetup.GameState.Loading;
	}

	void OnGUI()
	{
		// Step-5: implement your game layouts, handle data UI, game logics
		// see demo GameLayer concept
		
		SimpleGuiLayer.OnGUI();
	}
	
	// Add Update method to update gServe plugin every frame. this is important for gServe to trigger queued operations
	void Update()
	{
		// Step-6: add update to gServe platform to handle network operation
		CNGS.Update(Time.deltaTime);
	}
	
	/// <summary>
	/// Each pause change is forwarded: true calls Pause, false calls Resume.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			CNGS.Pause();
		}
		else
		{
			CNGS.Resume();
		}
	}

	void OnApplicationQuit()
    {
		CNGS.Destory();
    }
	
} // endof TESTLoginFlow
