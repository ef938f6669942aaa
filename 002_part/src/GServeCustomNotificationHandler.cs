/// <summary>
/// Receives the online service's notification callbacks by overriding CNotificationHandler and
/// turns each one into a state change on shared singletons such as GServeManager,
/// GServeRemoteUserManager and AchievementManager, sometimes adding a UI popup. The handlers mostly
/// set flags and enum states and leave the follow-up work to those managers. Login and logout
/// results are recorded once as an overall state and once per social network. Incentive callbacks
/// total the pending rewards and turn them into a congratulation popup. Content downloads copy the
/// service's response buffer into a file under the save path before marking the download done.
/// </summary>
public class GServeCustomNotificationHandler : CNotificationHandler
{
	/// <summary>
	/// The enum values are cast to int so they can be compared directly with the int snType that
	/// the login, logout and friend callbacks receive.
	/// </summary>
	private const int NetworkGameCenter = (int)CNGSConst.SocialNetworkType.GAMECENTER;
	private const int NetworkFacebook = (int)CNGSConst.SocialNetworkType.FACEBOOK;

	public override bool HandleInitializeZenmetorOffers(bool success, int errorCode)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleGetOffersForGame( " + success + " )");
		// The flag is raised whether or not initialisation succeeded; success is only logged and
		// errorCode is ignored.
		GServeManager.Instance.IncentiveOfferCheckState = true;	
		
		return true;
	}
	
	public override bool HandleSendInvite(bool success, int errorCode)
	{
		// The check flag is raised on every call, and the outcome of the invite travels separately
		// in PostIncentiveState.
		GServeManager.Instance.IncentiveOfferCheckState = true;
		GServeManager.Instance.PostIncentiveState = success;
		
		return true;
	}

    public override bool HandleIncentive(bool success)
    {
        UnityEngine.Debug.Log("[DEBUG]: GServeCustomNotificationHandler::HandleIncentive - " + success);
        // A failed incentive callback does nothing and still returns true.
        if (success)
        {
            int coinThisUserEarned = 0;
            int coinFriendThisUserEarned = 0;
            int numFriendInvited = 0;
            int numFriendDownloaded = 0;

            int incentivesNumber = CNGSOfferManager.GetIncentivesCount();
        
            // INVITE incentives count as coins for inviting, and every other category counts as a
            // friend-download reward. For example, INVITE 10, INVITE 10 and one other of 50 give
            // coinThisUserEarned 20 with numFriendInvited 2, and coinFriendThisUserEarned 50 with
            // numFriendDownloaded 1.
            for (int i = 0; i < incentivesNumber; ++i)
            {
                CNGSOfferManager.OfferCategory offer_cat = (CNGSOfferManager.OfferCategory)CNGSOfferManager.GetIncentiveOfferCategory(i);
                if (offer_cat == CNGSOfferManager.OfferCategory.INVITE)
                {
                    coinThisUserEarned += CNGSOfferManager.GetIncentiveQuantity(i);
                    ++numFriendInvited;
                }
                else
                {
                    coinFriendThisUserEarned += CNGSOfferManager.GetIncentiveQuantity(i);
                    ++numFriendDownloaded;
                }
            }

            // Each sentence is appended only when its coin total is positive, with singular or
            // plural wording chosen by its count. The first sentence ends in a newline so the
            // second starts on its own line.
            string message = string.Empty;

            if (coinThisUserEarned > 0)
            {
                message += "You've got " + coinThisUserEarned + " coins for inviting " + numFriendInvited;
                if (numFriendInvited > 1)
                {
                    message += " friends to play Circus City. Invite more friends to keep earning rewards\n";
                }
                else
                {
                    message += " friend to play Circus City. Invite more friends to keep earning rewards\n";
                }
            }

            if (coinFriendThisUserEarned > 0)
            {
                message += "You've got " + coinFriendThisUserEarned + " coins because " + numFriendDownloaded;
                if (numFriendDownloaded > 1)
                {
                    message += " friends that you invited has started playing Circus City";
                }
                else
                {
                    message += " friend that you invited has started playing Circus City";
                }
            }

            // The popup appears only when at least one incentive exists. If every quantity is
            // zero, the popup still shows, with an empty message and no currency.
            if (incentivesNumber > 0)
            {
                CNGSOfferManager.RewardAllIncentives();

                Reward reward = new Reward(false);
                // The two totals are combined, so the example above grants 70 soft currency.
                reward._softCurrency = coinThisUserEarned + coinFriendThisUserEarned;
                PopupManager.Instance.ShowPopupOffers("Congratulations", message, reward);
            }
        }

        return true;
    }
	
	public override bool HandlePostEnvelope(bool success)
	{
		// The boolean result is mapped onto the two gift-send states.
		GServeRemoteUserManager.Instance.GiftSendingState = success ? GServeRemoteUserManager.GiftSendState.SendSuccess : GServeRemoteUserManager.GiftSendState.SendFail;
		
		return true;
	}
	
	public override bool HandleReceivedEnvelope()
	{
		// The received flag is only raised here and never cleared.
		GServeRemoteUserManager.Instance.GiftRecevingState = true;
		
		return true;
	}
	
	public override bool HandleUserLogin(int code, int snType)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleUserLogin( " + code + " , " + snType + " )");
		
		bool isSuccess = false;
		// Only NETWORK_ERROR_NONE returns true. Any code not matched below leaves every login
		// state unchanged and returns false.
		if(code == CNGSConst.NETWORK_ERROR_NONE)
		{
			// The friend list load for that network is requested before the login states are
			// updated.
			CNGS.LocalUser.LoadFriendListFromServer(snType);
			
			GServeManager.Instance.CurrentLoginState = GServeManager.LoginState.Logged;
			// An snType other than Game Center or Facebook still updates CurrentLoginState, but no
			// per-network state.
			if(snType == NetworkGameCenter)
			{
				GameAnalytics.QueueLogEvent("SIGNED_IN_GAMECENTER");
				GServeManager.Instance.GameCenterLoginState = GServeManager.LoginState.Logged;
			}
			else if(snType == NetworkFacebook)
			{
				GameAnalytics.QueueLogEvent("SIGNED_IN_FACEBOOK");
				GServeManager.Instance.FacebookLoginState = GServeManager.LoginState.Logged;
			}

			isSuccess = true;
		}
		else if(code == CNGSConst.NETWORK_ERROR_CANCEL)
		{
			GServeManager.Instance.CurrentLoginState = GServeManager.LoginState.Canceled;
			if(snType == NetworkGameCenter)
			{
				GServeManager.Instance.GameCenterLoginState = GServeManager.LoginState.Canceled;
			}
			else if(snType == NetworkFacebook)
			{
				GServeManager.Instance.FacebookLoginState = GServeManager.LoginState.Canceled;
			}
		}
		else if(code == CNGSConst.NETWORK_ERROR_AUTHENTICATION_FAIL)
		{
			GServeManager.Instance.CurrentLoginState = GServeManager.LoginState.Fail;
			if(snType == NetworkGameCenter)
			{
				GServeManager.Instance.GameCenterLoginState = GServeManager.LoginState.Fail;
			}
			else if(snType == NetworkFacebook)
			{
				GServeManager.Instance.FacebookLoginState = GServeManager.LoginState.Fail;
			}
		}
		else if(code == CNGSConst.NETWORK_ERROR_ATTRIBUTE_USED)
		{
			GServeManager.Instance.CurrentLoginState = GServeManager.LoginState.AccountConflict;
			if(snType == NetworkGameCenter)
			{
				GServeManager.Instance.GameCenterLoginState = GServeManager.LoginState.AccountConflict;
			}
			else if(snType == NetworkFacebook)
			{
				GServeManager.Instance.FacebookLoginState = GServeManager.LoginState.AccountConflict;
			}
		}
		else if(code == CNGSConst.NETWORK_ERROR_GENERIC)
		{
			// A generic error is recorded as the same Fail state as an authentication failure.
			GServeManager.Instance.CurrentLoginState = GServeManager.LoginState.Fail;
			if(snType == NetworkGameCenter)
			{
				GServeManager.Instance.GameCenterLoginState = GServeManager.LoginState.Fail;
			}
			else if(snType == NetworkFacebook)
			{
				GServeManager.Instance.FacebookLoginState = GServeManager.LoginState.Fail;
			}
		}
		
		return isSuccess;
	}

	public override bool HandleUserLogout(bool success, int snType)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleUserLogout( " + success + " , " + snType + " )");
		
		// Logout resets only the per-network state to Idle, regardless of success;
		// CurrentLoginState is left as it was.
		if(snType == NetworkGameCenter)
		{
			GServeManager.Instance.GameCenterLoginState = GServeManager.LoginState.Idle;
		}
		else if(snType == NetworkFacebook)
		{
			GServeManager.Instance.FacebookLoginState = GServeManager.LoginState.Idle;
		}
		
		return success;	
	}
	
	public override bool HandleFriendListUpdate (bool success, int snType)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleFriendListUpdate( " + success + " , " + snType + " )");
		
		// The refresh state returns to Idle whether or not the update succeeded.
		GServeRemoteUserManager.Instance.RefreshFriendListState = GServeRemoteUserManager.RefreshState.Idle;
		
		return success;
	}
	
	public override bool HandlePrimaryUserLogout()
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandlePrimaryUserLogout() ");
		
		return true;
	}
	
	public override bool HandleVersionInvalid()
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleVersionInvalid()");

		GServeManager.Instance.HasUpdateAvailable = true;
		GServeUIManager.Instance.ShowUpdateAvailablePopup();
		
		// The flag was set just above, so this always returns true.
		return GServeManager.Instance.HasUpdateAvailable;
	}
	
	public override bool HandlePrimaryUserChanged(int snType)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandlePrimaryUserChanged( " + snType + ")");
		
		GServeUIManager.Instance.ShowPrimaryUserChangedPopup();
		
		return true;
	}

	public override bool HandleSessionInvalid()
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleSessionInvalid()");
		
		GServeUIManager.Instance.ShowSessionInvalidPopup();
		
		return true;
	}

	public override bool HandlePostMessage(bool success, int snType)
	{
		GServeManager.Instance.OnPostedMessage();
		
		return true;
	}
	
	public override bool HandleReportAchievement(bool success)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleReportAchievement( " + success + " )");
		
		// The report result is stored on AchievementManager for its own handling.
		if( success)
		{
			AchievementManager.Instance.AchievementReportState = AchievementManager.ReportState.Success;
		}
		else
		{
			AchievementManager.Instance.AchievementReportState = AchievementManager.ReportState.Fail;
		}

		return true;
	}

	public override bool HandleReportScore(bool success)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleReportScore()");
		
		return true;
	}
	
	/// <summary>
	/// These callbacks only log and return true; the conflict lists they receive are not used.
	/// </summary>
	public override bool HandleProfileLoaded(bool completeStatus, System.Collections.ArrayList dataConflictCollections)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleProfileLoaded()");
		
		return true;
	}
	
	public override bool HandleProfileDataConflict(System.Collections.ArrayList collectionsWithConflicts)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleProfileDataConflict()");
		
		return true;
	}
	
	public override bool HandleLoadedFriendData(bool success, CNGSRemoteUser friend)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData( " + success + " , " + friend + " )");
		
		// A null friend changes nothing and only logs, while the return value still follows
		// success.
		if(friend != null)
		{
			// The profile manager's friend data is cast to GServeRemoteUserData, and the load
			// result is written to its _state.
			GServeRemoteUserData remoteUserData = (GServeRemoteUserData)CNGS.ProfileManager.GetFriendData(friend);
			if(success)
			{
				UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData - remoteUserData._baseData._deviceID: " + remoteUserData._baseData._deviceID);
				UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData - remoteUserData._baseData._level: " + remoteUserData._baseData._level);
				UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData - remoteUserData._baseData._xp: " + remoteUserData._baseData._xp);
				UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData - remoteUserData._baseData._bigTopTentID: " + remoteUserData._baseData._bigTopTentID.ToString());
				
				remoteUserData._state = GServeRemoteUserData.State.LoadSuccess;
			}
			else
			{
				UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData Error - friend.GetNickName(): " + friend.GetNickName());
				remoteUserData._state = GServeRemoteUserData.State.LoadFailed;
			}
		}
		else
		{
			UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedFriendData - FAIL");
		}
		
		return success;
	}
	
	public override bool HandleLoadedAllFriendsData ()
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleLoadedAllFriendsData");
		
		// Clearing the flag marks the end of the all-friends update.
		GServeRemoteUserManager.Instance.IsUpdateAllFriendsData = false;
		
		return true;
	}
	
	public override bool HandleContentFileUploaded(bool success)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleContentFileUploaded( " + success + " )");
		
		if(success)
		{
			// A successful upload marks local data as synchronized, and a failed one marks it
			// unsynchronized.
			GServeManager.Instance.CurrentUploadState = GServeManager.UploadState.Uploaded;
			GServeManager.Instance.LocalDataSyncState = GServeManager.LocalDataState.Synchronized;
		}
		else
		{
			GServeManager.Instance.CurrentUploadState = GServeManager.UploadState.Fail;
			GServeManager.Instance.LocalDataSyncState = GServeManager.LocalDataState.Unsynchronized;
		}
		
		return success;
	}
	
	public override bool HandleContentFileDownloadedSelf(bool success)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleContentFileDownloadedSelf( " + success + " )");
		
		if(success)
		{
			// The response length is read first so the buffer matches the payload exactly before
			// it is filled.
			int dataLength = CNGSContentManager.GetResponseLength();
			byte[] dataBuffer = new byte[dataLength];
			CNGSContentManager.GetResponseData(dataBuffer);
			
			string filename = SaveDocument.GetSavePath() + "/" + GServeManager.LocalDataFilename;
			
			// When IsServerDataTemp is set, the server copy is written to ServerDataFilename
			// instead of the local data file.
			if(GServeManager.Instance.IsServerDataTemp)
			{
				filename = SaveDocument.GetSavePath() + "/" + GServeManager.ServerDataFilename;
			}
			
			// File.Create truncates any existing file. The states are set only after Write
			// returns, so an exception from Create or Write leaves them unchanged.
			using (System.IO.FileStream fsHD = System.IO.File.Create(filename))
			{
				fsHD.Write(dataBuffer, 0, dataBuffer.Length);
				GServeManager.Instance.LocalDataSyncState = GServeManager.LocalDataState.Synchronized;
				GServeManager.Instance.CurrentDownloadState = GServeManager.DownloadState.Downloaded;
			}
		}
		else
		{
			GServeManager.Instance.CurrentDownloadState = GServeManager.DownloadState.Fail;
		}
		
		return success;
	}
	
	public override bool HandleContentFileDownloadedFriend(bool success, int friendId)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleContentFileDownloadedFriend( " + success + " )");

		// A friendId of -1 takes the failure path even when success is true.
		if(success == true && friendId != -1)
		{
			int dataLength = CNGSContentManager.GetResponseLength();
			byte[] dataBuffer = new byte[dataLength];
			CNGSContentManager.GetResponseData(dataBuffer);
		
			string filename = SaveDocument.GetSavePath() + "/" + GServeManager.FriendDataFilename;

			using (System.IO.FileStream fsHD = System.IO.File.Create(filename))
			{
				fsHD.Write(dataBuffer, 0, dataBuffer.Length);
                GServeRemoteUserManager.Instance.downloadFriendsCircusState = GServeRemoteUserManager.DownloadState.DownloadSuccess;
                // Returning inside the using block closes the file and skips the DownloadFailed
                // assignment below.
                return success;
			}
		}

        GServeRemoteUserManager.Instance.downloadFriendsCircusState = GServeRemoteUserManager.DownloadState.DownloadFailed;
		return success;
	}

	public override bool HandleReceivePushNotification(bool gameLaunchedByNotification, string notificatonText)
	{
		UnityEngine.Debug.Log("GServeCustomNotificationHandler::HandleReceivePushNotification");
		
		// Each notification replaces the previous handler on GServeManager with a new one built
		// from the launch flag, and the text is then passed to it.
		GServeManager.Instance.PushNotificationHandler = new GServerRemotePushNotificationHandler(gameLaunchedByNotification);
		GServeManager.Instance.PushNotificationHandler.HandleNotificationText(notificatonText);
		
		return true;
	}
}
