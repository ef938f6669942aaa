/*
 * Test handler for platform notifications. Each override reports the callback through a generic
 * alert popup, a ten-entry rotating message log, or both, and every override returns true. Login
 * and logout callbacks keep per-network state and text, indexed by the snType they receive.
 * Profile, friend-data and content callbacks clear their matching busy flags when a result
 * arrives. Downloaded content for the local user is stored as text in contentText, while content
 * downloaded for a friend is only shown in a popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class TESTCustomNotificationHandler : CNotificationHandler 
{
    //For Testing notification.
    public int notifyMsgIndex;
    public bool dataTestProccessing;
    public bool loadAllFriendsData;
    public bool contentProccessing;

    /// <summary>
    /// Sized by SocialNetworkType.COUNT and indexed by the snType passed to the login and logout
    /// handlers.
    /// </summary>
    public bool[] loginState = new bool[(int)CNGSConst.SocialNetworkType.COUNT];
    public string[] loginMessage = new string[] { "idle","idle","idle","idle","idle","idle"}; 

    /// <summary>
    /// Ring buffer of the last ten messages. notifyMessageCount must equal this array's length for
    /// the modulo in setNotifyMessage to stay in bounds.
    /// </summary>
    public string[] notifyMessage =  new string[10] {"","","","","","","","","",""};
    public int notifyMessageCount = 10;


    public string contentTestMessage = "Ready";
    public string contentText = "Test File Data";

    /// <summary>
    /// The index is advanced before writing, so it always points at the newest entry. Starting from
    /// 0, the first message lands in slot 1 and the tenth in slot 0, because 10 % 10 is 0.
    /// </summary>
    public void setNotifyMessage(string msg)
    {
        notifyMsgIndex++;
        notifyMsgIndex = notifyMsgIndex % notifyMessageCount;
        notifyMessage[notifyMsgIndex] = msg;
    }

    public override bool HandlePostEnvelope(bool success) 
    {
        CNGSPlatform.ShowGenericAlertPopup("Send Gift "+success);
        return true;
    }

    public override bool  HandleReceivedEnvelope()
    {
        CNGSMessageQueue messageQueue = CNGS.LocalUser.GetMessageQueue();
        // Shows how many queued messages are waiting, without reading or acknowledging them.
        int n = messageQueue.GetNumMessagesToProcess();
        CNGSPlatform.ShowGenericAlertPopup("Received Envelopes, "+n);
        return true;
    }

    public override bool  HandleGenericNotifyMessage(int senderClientId, string messageString)
    {
        // Stored as "[id]text", for example "[42]hello", and the newest ring slot is shown right
        // after.
        setNotifyMessage("["+senderClientId+"]"+messageString);
        CNGSPlatform.ShowGenericAlertPopup(notifyMessage[notifyMsgIndex]);
        return true;
    }

    public override bool  HandleInitializeZenmetorOffers(bool success,int errorCode)
    {
		CNGSPlatform.ShowGenericAlertPopup("HandleInitializeZenmetorOffers "+success);
        return true;
    }

    public override bool HandleSendInvite(bool success, int errorCode)
    {
		CNGSPlatform.ShowGenericAlertPopup("HandleSendInvite "+success);
        return true;
    }

    public override bool  HandleIncentive(bool success)
    {
        // A failure keeps "Get Incentive False". A success replaces it with a count line and one
        // line per incentive (quantity, unit, friend identifier and category), then rewards every
        // incentive after listing them.
        String resultString = "Get Incentive "+success;
        if(success)
        {
            int num = CNGSOfferManager.GetIncentivesCount();
            resultString = "Receive Incentives: "+num;
            for(int i=0; i < num; i++)
            {
                resultString = resultString + "\n"+CNGSOfferManager.GetIncentiveQuantity(i);
                resultString = resultString + " "+CNGSOfferManager.GetIncentiveUnit(i);
                
                resultString = resultString + " From "+CNGSOfferManager.GetIncentiveFriendIdentifier(i);
                resultString = resultString + " "+(CNGSOfferManager.OfferCategory)CNGSOfferManager.GetIncentiveOfferCategory(i);
            }
            CNGSOfferManager.RewardAllIncentives();
        }

        CNGSPlatform.ShowGenericAlertPopup(resultString);
        return true;
    }

    public override bool HandleUserLogin(int code,int snType)
    {
        // Success loads that network's friend list and marks it logged in. Cancel marks it logged
        // out without calling Logout. Authentication failure and any other code also call Logout.
        // Every path appends the message to the ring.
        if(code == CNGSConst.NETWORK_ERROR_NONE)
        {
            CNGS.LocalUser.LoadFriendListFromServer(snType);
            CNGSPlatform.ShowGenericAlertPopup("User Login: \n"+CNGS.LocalUser.GetNickName());
            loginState[snType] = true;
            loginMessage[snType] = "Logged in";
        }
        else if(code == CNGSConst.NETWORK_ERROR_CANCEL)
        {
            CNGSPlatform.ShowGenericAlertPopup("User Login Cancelled \n");
            loginState[snType] = false;
            loginMessage[snType] = "Login cancelled";
            
        }
        else if (code == CNGSConst.NETWORK_ERROR_AUTHENTICATION_FAIL)
        {
            CNGSPlatform.ShowGenericAlertPopup("User Login failed");
            loginState[snType] = false;
            loginMessage[snType] = "Login failed";
            CNGS.LocalUser.Logout(snType);
        }
        else
        {
            loginState[snType] = false;
            loginMessage[snType]="Login failed "+code;
            CNGS.LocalUser.Logout(snType);
        }
        setNotifyMessage(loginMessage[snType]);
        return true;
    }


    public override bool HandleUserLogout(bool success,int snType)
    {

        setNotifyMessage("Handle User Logout: "+snType);
        // A successful logout clears the flag. A failed one sets it true.
        loginState[snType] = !success;
        loginMessage[snType] = success?"logged out":"Logout failed";
        return true;
    }
    public override bool HandleFriendListUpdate(bool success,int snType)
    {
        setNotifyMessage("Handle FriendListUpdate");
        CNGSPlatform.ShowGenericAlertPopup("FriendList Updated "+success);
        return true;
    }
    public override bool HandleRandomNonFriendListUpdate(bool success,int snType)
    {
        setNotifyMessage("Handle RandomNonFriendListUpdate");
        CNGSPlatform.ShowGenericAlertPopup("Random NonFriendList Updated"+success);
        return true;
    }
    public override bool HandlePrimaryUserLogout()
    {
        setNotifyMessage("Handle PrimaryUserLogout");
        return true;
    }
    public override bool HandleSessionInvalid()
    {
        CNGSPlatform.ShowGenericAlertPopup("Handle SessionInvalid");
        return true;
    }
    public override bool HandleSessionError()
    {
        CNGSPlatform.ShowGenericAlertPopup("Handle SessionError");
        return true;
    }
    public override bool HandleVersionInvalid()
    {
        CNGSPlatform.ShowGenericAlertPopup("Version Check Invalid");
        return true;
    }
    public override bool HandleVersionSuccess()
    {
        CNGSPlatform.ShowGenericAlertPopup("Version Check Success");
        return true;
    }
    public override bool HandlePrimaryUserChanged(int snType)
    {
        CNGSPlatform.ShowGenericAlertPopup("PrimaryUser Changed");
        // Logs the local user into the network whose primary user changed.
        CNGS.LocalUser.Login(snType);
        setNotifyMessage("Handle PrimaryUserChanged");
        return true;
    }	

    public override bool HandlePostMessage(bool success,int snType)
    {

        CNGSPlatform.ShowGenericAlertPopup("Post Message "+success);
        return true;
    }
    public override bool HandleReportAchievement(bool success)
    {

        CNGSPlatform.ShowGenericAlertPopup("Report Achievement "+success);
        return true;
    }
	public override bool HandleReportScore(bool success)
	{

		CNGSPlatform.ShowGenericAlertPopup("Report Score "+success);
		return true;
	}

	public override bool HandleProfileLoaded(bool success, ArrayList dataConflictCollections)
    {
        setNotifyMessage("Handle ProfileLoaded "+success);
        // The profile load, conflict and save callbacks each clear dataTestProccessing.
        dataTestProccessing = false;
        return true;
    }

    public override bool HandleProfileDataConflict(ArrayList collectionsWithConflicts)
    {
        setNotifyMessage("Handle ProfileDataConflict");
        dataTestProccessing = false;
        return true;
    }

    public override bool HandleProfileSaved(bool success, ArrayList collections)
    {
        setNotifyMessage("Handle ProfileSaved "+success);
        dataTestProccessing = false;
        return true;
    }
    public override bool HandleLoadedAllFriendsData()
    {
        CNGSPlatform.ShowGenericAlertPopup("Finished LoadAllFriendsData");
        // While loadAllFriendsData is true, HandleLoadedFriendData only logs each friend and does
        // not show a popup.
        loadAllFriendsData = false;
        return true;
    }
    public override bool HandleLoadedFriendData(bool success, CNGSRemoteUser friend)
    {
        string msgString="";
        if(friend != null)
        {
            // The friend data is cast to TESTFriendAttributeData, and its state records whether
            // this load succeeded or failed. A null friend only produces an error message.
            TESTFriendAttributeData attributeData = (TESTFriendAttributeData)CNGS.ProfileManager.GetFriendData(friend);
            if(success)
            {
                msgString = msgString+"LoadFriendData: "+friend.GetNickName()+"\n";
                msgString = msgString+"Name: "+attributeData.m_data1.m_name+"\n";
                msgString = msgString+"Level: "+attributeData.m_data1.m_level+"\n";
                msgString = msgString+"Score: "+attributeData.m_data1.m_score;
                attributeData.state = (int)TESTFriendAttributeData.ProccessState.STATE_LOADED; //<[ loaded
            }
            else
            {
                msgString = msgString+"Error in LoadFriendData: "+friend.GetNickName();
                attributeData.state = (int)TESTFriendAttributeData.ProccessState.STATE_PROCESS_FAILED;//<[ error state
            }
        }
        else
        {
            msgString = "Error in LoadFriendData, UnRegister friend";
        }
		setNotifyMessage(msgString);
        // The popup is suppressed during a bulk friend load, but the ring log still gets the
        // message.
        if(!loadAllFriendsData)
        {
            CNGSPlatform.ShowGenericAlertPopup(msgString);
        }
        return true;

    }

    public override bool HandleContentFileUploaded(bool success)
    {
        contentTestMessage = "Content File Upload ";
        contentTestMessage += success?"Successful":"Failed";
        contentProccessing = false;
		CNGSPlatform.ShowGenericAlertPopup(contentTestMessage);
        return true;
    }

    public override bool HandleContentFileDeleted(bool success)
    {
        contentTestMessage = "Content File Delete ";
        contentTestMessage += success?"Successful":"Failed";
        contentProccessing = false;
        CNGSPlatform.ShowGenericAlertPopup(contentTestMessage);
        return true;
    }

    public override bool HandleContentFileDownloadedSelf(bool success)
    {
        if (success)
        {
            // Copies the response into a byte array sized by GetResponseLength and turns each byte
            // into one char. Multi-byte text therefore shows as separate characters. contentText
            // is replaced only on success.
            int size = CNGSContentManager.GetResponseLength();
            byte[] data = new byte[size];
            CNGSContentManager.GetResponseData(data);
            contentTestMessage = "Content File Download Successful\n\n";
            contentText = String.Empty;
            for(int i = 0; i < size; i++)
            {
                char letter = (char)data[i];
                contentText += letter;
            }
        }
        else
        {
            contentTestMessage = "Content File Download Failed!";
        }
        contentProccessing = false;
        CNGSPlatform.ShowGenericAlertPopup(contentTestMessage);
        return true;
    }

    public override bool HandleContentFileDownloadedFriend(bool success, int friendId)
    {
        String friendMessage = String.Empty;
        if (success)
        {
            // Same byte-to-char copy as the self download, but the text goes into the popup
            // instead of contentText.
            int size = CNGSContentManager.GetResponseLength();
            byte[] data = new byte[size];
            CNGSContentManager.GetResponseData(data);
            friendMessage = "[" + friendId + "] Content File Download Successful\n\n";
            friendMessage += "Content Data: \n";
            for (int i = 0; i < size; i++)
            {
                char letter = (char)data[i];
                friendMessage += letter;
            }
        }
        else
        {
            friendMessage = "["+friendId+"] Content File Download Failed!";
        }
        contentProccessing = false;
        CNGSPlatform.ShowGenericAlertPopup(friendMessage);
        return true;
    }

    //<[ For Push
    public override bool HandleReceivePushNotification(bool gameLaunchedByNotification, string notificatonText)
    {
        CNGSPlatform.ShowGenericAlertPopup("PushNotification:\n"+notificatonText);
        return true;
    }

    public override bool HandleReceiveLocalNotification(bool gameLaunchedByNotification, string notificatonText)
    {
        CNGSPlatform.ShowGenericAlertPopup("LocalNotification:\n"+notificatonText);
        return true;
    }

    public override bool HandleServerConnectionError()
    {
        setNotifyMessage("ServerConnection Error");
        return true;
    }

    public override bool HandleGameCenterAppLogin(bool isAuthenticated)
    {
        // Acknowledges the Game Center app login callback and takes no action.
        return true;
    }
}
