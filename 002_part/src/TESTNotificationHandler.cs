/*
 * Receives the game service's callbacks and turns them into dialogs, login-flow events and friend,
 * gift and offer views. Profile loading, a load without conflicts and offer setup all send
 * PROFILE_LOADED to the login flow; a conflict shows a choice dialog instead. Dialogs left open by
 * other code, such as the saving dialog and friend loading, are closed here when the matching
 * result arrives. Every handler returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Please handle all callback here.
 */ 
public class TESTNotificationHandler : CNotificationHandler
{
	/// <summary>
	/// Network type number used for the Game Center authentication checks and login steps below.
	/// </summary>
	private const int SOCIAL_NETWORK_GAME_CENTER = (int)CNGSConst.SocialNetworkType.GAMECENTER;

    #region Profile Management handling
	
    public override bool HandlePrimaryUserChanged( int snType )
    {
		// implement your account switch dialog here, or simply warn and reset
		new SimpleDialogBox("Account Changed!", "Your active account has changed.\nThe game will now restart.", 
						"OK", null, DialogHandler.OnAccountChangedDialog);       
	
	    return true;
    }
	
    public override bool HandleSessionInvalid(){
		new SimpleDialogBox( "Device Changed!", "Login another device with this account.\nThe game will now restart.", 
					"OK", null, DialogHandler.OnDeviceChangedDialog);
		
		return true;
	}
	
    // New Game client version available, restart required.
	public override bool HandleVersionInvalid()
	{
		if ( CNGSLoginFlow.IsRunning() == false )
		{
			new SimpleDialogBox("New update is available!", "The game you currently have installed is not up to date!", 
					"OK", null, DialogHandler.OnNewVersionDialog);
		}
		return true;
	}
	
    // notification about profile load process finished, eg. login or restore or load.
    public override bool HandleProfileLoaded( bool success, ArrayList dataConflictCollections )
    {
        // The event is sent whether or not loading succeeded, and the conflict list is not read
        // here.
        CNGSLoginFlow.OnEvent( CNGSLoginFlow.EventID.PROFILE_LOADED );
        return true;
    }
	
    // response to data conflict sync, default implementation will use latest data.
    public override  bool HandleProfileDataConflict( ArrayList collectionsWithConflicts )
    {
        // condition: login scenario game data conflict pop up
        if( collectionsWithConflicts.Count > 0 )
        {
            // interpret the collection according to cgsdk initiatlize, and implement your resolving logic
            TESTAttributeData localData = (TESTAttributeData)CNGS.ProfileManager.GetGameData(TESTAttributeData.COLLECTION_TYPE, CProfileManager.GameDataSource.Local);
            TESTAttributeData serverData = (TESTAttributeData)CNGS.ProfileManager.GetGameData(TESTAttributeData.COLLECTION_TYPE, CProfileManager.GameDataSource.Server);
            
            // Only the attribute collection is shown, whatever collections are in the list; the
            // player's choice of Device or Online is handled by
            // DialogHandler.OnDataConflictDialog.
            new SimpleDialogBox( "Game Data Conflict!", "Your device's save is out of sync with your online save.\nPlease select your latest save data below:\n" + 
					"\tDevice Save  \t\t\t  OnlineSave\n" +
					"Name:\t" + localData.m_name + "\t\t\t" + serverData.m_name + "\n" + 
					"Level:\t" + localData.m_level + "\t\t\t" + serverData.m_level + "\n" + 
					"Score:\t" + localData.m_score + "\t\t\t" + serverData.m_score, 
				"Device", "Online", DialogHandler.OnDataConflictDialog);
							}
				
        else
        {
            // for logging in context, a valid game data profile is loaded
            CNGSLoginFlow.OnEvent( CNGSLoginFlow.EventID.PROFILE_LOADED );
        }
				
        return true;
    }
	
    public override bool HandleProfileSaved( bool success, ArrayList collections )
    {
		// Closes the waiting dialog opened by Save Data in GameLayer, on success and on failure
		// alike.
		SimpleGuiLayer.DestroyDialogs();
        return true;
    }

	// Game callback:  Game Center response with game initialize status
    public override bool HandleGameCenterAppLogin( bool isAuthenticated )
    {
		Debug.Log("HandleGameCenterAppLogin");
       	if( isAuthenticated )
        {
			// When the flow is not running this is a re-login: a Game Center login starts only if
			// the service does not yet count the user as authenticated there.
			if( CNGSLoginFlow.IsRunning() == false ) // re-login scenario
	        {
	            if ( CNGS.LocalUser.IsAuthenticated( SOCIAL_NETWORK_GAME_CENTER ) == false )
	            {
					LoginFlowSetup.GServeStart( LoginFlowSetup.LoginType.GameCenterAppLogin );
	            }
	        }
			// while login flow is running
			else
			{
				// The flag is cleared before restarting, so the flow restarts only once, with the
				// GameCenterAppLogin type.
				if ( LoginFlowSetup.OpenGameCenterAppFlag  == true )
				{
					LoginFlowSetup.OpenGameCenterAppFlag = false;
					LoginFlowSetup.GServeStart( LoginFlowSetup.LoginType.GameCenterAppLogin );
				}
				else
				{
					// check debug log: the GC logs are not combined yet for current game step
		            if ( CNGS.LocalUser.IsAuthenticated( SOCIAL_NETWORK_GAME_CENTER ) == false )
		            {
		              	CNGSLoginStep currentStep = CNGSLoginFlow.GetCurrentStep();
						// Game Center steps are queued only when both the current step and the
						// step at count-2 are social logins for another network; with 5 steps it
						// also checks step 3. A null or non-social step in either place queues
						// nothing.
						if ( currentStep != null && currentStep is SocialNetworkLoginStep 
								&& ((SocialNetworkLoginStep)currentStep).GetSnType() != SOCIAL_NETWORK_GAME_CENTER )
						{
							currentStep = CNGSLoginFlow.GetStep( (CNGSLoginFlow.GetStepCount() - 2) );
							if ( currentStep != null && currentStep is SocialNetworkLoginStep 
									&& ((SocialNetworkLoginStep)currentStep).GetSnType() != SOCIAL_NETWORK_GAME_CENTER )
							{
								CNGSLoginFlow.Queue( new SocialNetworkLoginStep( SOCIAL_NETWORK_GAME_CENTER ) );
								CNGSLoginFlow.Queue( new LoadFriendsListStep( SOCIAL_NETWORK_GAME_CENTER ) );
							}
						}
		            }
				}
			}
        }
        else
        {
        	// When not authenticated, nothing happens unless the flag was set. The flag is
        	// cleared; during a Game Center flow the current step is skipped with NextStep,
        	// otherwise it is run again with ExcuteStep.
        	if ( LoginFlowSetup.OpenGameCenterAppFlag == true )
			{
				LoginFlowSetup.OpenGameCenterAppFlag = false;
				
				if ( CNGSLoginFlow.IsRunning() )
				{
					if ( CNGSLoginFlow.SnType == SOCIAL_NETWORK_GAME_CENTER )
					{
						CNGSLoginFlow.NextStep();
					}
					else
					{
						CNGSLoginFlow.ExcuteStep();
					}
				}
			}
        }
        return true;
    }
	
	// Friend loading callback
	public override bool HandleLoadedAllFriendsData()
	{
		TESTFriendView.loadingPublicData = false;
		return true;
	}

	public override bool HandleLoadedFriendData( bool success, CNGSRemoteUser friend )
	{
		// While a bulk public-data load runs, single-friend results are ignored;
		// HandleLoadedAllFriendsData clears the flag.
		if( TESTFriendView.loadingPublicData )
			return true;
		
		SimpleGuiLayer.DestroyDialogs();
		if ( success && friend != null )
		{
            TestFriendData friendData = (TestFriendData)CNGS.ProfileManager.GetFriendData( friend );
			// Shows the friend's public attributes and the private file bytes decoded as ASCII.
			new SimpleDialogBox( friend.GetNickName() + "'s Data", "string: " + friendData.m_publicData.m_name + ", level: " + friendData.m_publicData.m_level + ", score: " + friendData.m_publicData.m_score + "\nContent File Data:\n\n" + System.Text.Encoding.ASCII.GetString(friendData.m_privateData.m_data), "OK", null, null);
		}
		else
		{
			new SimpleDialogBox( "Download Error", "Error in Loading Friend's Content Data", "OK", null, null );
		}
		
		return true;
	}

	public override bool HandlePostEnvelope( bool success ){
		SimpleGuiLayer.DestroyDialogs();
		
		// if init ready
		if(success){
			new SimpleDialogBox( "Send Gift Success", "Your friend will receive it", "OK", null, null );
		}else{
			new SimpleDialogBox( "Send Gift Failed", "Error in sending gift to friend", "OK", null, null );
		}

        return true;
	}
	
	public override bool HandleReceivedEnvelope(){
		
		// A received envelope always opens the gift view.
		TestGiftView.Open();
		
		return true;
	}
	#endregion
	
	public override bool HandleInitializeZenmetorOffers( bool success, int errorCode ){
		// Offer setup also advances the login flow with PROFILE_LOADED, whatever the success flag
		// or errorCode.
		CNGSLoginFlow.OnEvent( CNGSLoginFlow.EventID.PROFILE_LOADED );
		return true;
	}
	
	public override bool HandleSendInvite( bool success, int errorCode ){
		// an Acknowledged dialog
		if(success){
			new SimpleDialogBox( "Sending Invite Successful", "You'll get xxx coins!", "OK", null, null );
		}else{
			// errorCode is shown through the GOfferErrorCode enum, so a value not in the enum
			// prints as its number.
			new SimpleDialogBox( "Error in Sending Invite", "Please retry later ... ...\n\n" + (CNGSConst.GOfferErrorCode)errorCode, "OK", null, null );
		}
		return true;
	}
	
	public override bool HandleIncentive( bool success ){
		if( success )
		{
			// Builds a header plus one line per incentive with quantity, unit, sender and
			// category; two incentives give a header and two lines. All incentives are then
			// rewarded in one call, and nothing is shown when success is false.
			int count = CNGSOfferManager.GetIncentivesCount();
			string strInfo = "Receive Incentives: " + count + "\n";
			for ( int i=0; i<count; i++ )
			{
				strInfo += "\n" + CNGSOfferManager.GetIncentiveQuantity(i);
				strInfo += " " + CNGSOfferManager.GetIncentiveUnit(i);
				strInfo += " From " + CNGSOfferManager.GetIncentiveFriendIdentifier(i);
				strInfo += "  [" + (CNGSOfferManager.OfferCategory)CNGSOfferManager.GetIncentiveOfferCategory(i) + "]";
			}
			CNGSOfferManager.RewardAllIncentives();
			new SimpleDialogBox( "Friends Invite Rewards", strInfo, "OK", null, null );
		}
		return true;
	}
	
} // endof TestNotificationHandler
