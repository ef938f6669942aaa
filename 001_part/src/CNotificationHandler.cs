using UnityEngine;
using System.Collections;
using System;

//===========================================================
public class CNotificationHandler
{
    public CNotificationHandler()
    {
    }

    // handle user login
    public virtual bool HandleUserLogin(int code, int snType)
    {
        Debug.Log("HandleUserLogin");
        return true;
    }

    // handle user logout
    public virtual bool HandleUserLogout(bool success, int snType)
    {
        Debug.Log("HandleUserLogout");
        return true;
    }

    // handle primary user logout, it happens when all user slots
    // are cleared from CNGSUserManager::logoutAllSocialNetworks()
    public virtual bool HandlePrimaryUserLogout()
    {
        Debug.Log("HandlePrimaryUserLogout");
        return true;
    }

    // handle when primary user changed
    public virtual bool HandlePrimaryUserChanged(int snType)
    {
        Debug.Log("HandlePrimaryUserChanged");
        return true;
    }

    public virtual bool HandleFriendListUpdate(bool success, int snType)
    {
        Debug.Log("HandleFriendListUpdate");
        return true;
    }

    public virtual bool HandleRandomNonFriendListUpdate(bool success, int snType)
    {
        Debug.Log("HandleRandomNonFriendListUpdate");
        return true;
    }

    public virtual bool HandleSessionInvalid()
    {
        Debug.Log("HandleSessionInvalid");
        return true;
    }

    public virtual bool HandleSessionError()
    {
        Debug.Log("HandleSessionError");
        return true;
    }

    public virtual bool HandleGenericServerError()
    {
        Debug.Log("HandleGenericServerError");
        return true;
    }

    public virtual bool HandleServerConnectionError()
    {
        Debug.Log("HandleServerConnectionError");
        return true;
    }

    public virtual bool HandleServerConnectionRestore()
    {
        Debug.Log("HandleServerConnectionRestore");
        return true;
    }

    public virtual bool HandleVersionInvalid()
    {
        Debug.Log("HandleVersionInvalid");
        return true;
    }

    public virtual bool HandleVersionSuccess()
    {
        Debug.Log("HandleVersionSuccess");
        return true;
    }

    public virtual bool HandlePostMessage(bool success, int snType)
    {
        Debug.Log("HandlePostMessage");
        return true;
    }

    public virtual bool HandleFriendPicUpdate(bool success, int snType)
    {
        Debug.Log("HandleFriendPicUpdate");
        return true;
    }

    public virtual bool HandleReportAchievement(bool success)
    {
        Debug.Log("HandleReportAchievement");
        return true;
    }

    public virtual bool HandleReportScore(bool success)
    {
        Debug.Log("HandleReportScore");
        return true;
    }

    // load profile result notification
    public virtual bool HandleProfileLoaded(bool success, ArrayList dataConflictCollections)
    {
        Debug.Log("HandleProfileLoaded");
        return true;
    }

    // handle profile data conflict
    public virtual bool HandleProfileDataConflict(ArrayList collectionsWithConflicts)
    {
        Debug.Log("HandleProfileDataConflict");
        return true;
    }

    // save profile result notification
    // collections is Array of collection IDs
    public virtual bool HandleProfileSaved(bool success, ArrayList collections)
    {
        Debug.Log("HandleProfileSaved");
        return true;
    }

    // load one friend data
    public virtual bool HandleLoadedFriendData(bool success, CNGSRemoteUser friend)
    {
        Debug.Log("HandleLoadedFriendData");
        return true;
    }

    // all friends' data is loaded, mostly for Facebook,
    // when user first login, our server would synch all friends data
    // from FB, which could take a while.
    public virtual bool HandleLoadedAllFriendsData()
    {
        Debug.Log("HandleLoadedAllFriendsData");
        return true;
    }

    // handle ZENMETOR initialize offer notification
    public virtual bool HandleInitializeZenmetorOffers(bool success, int errorCode)
    {
        Debug.Log("HandleInitializeZenmetorOffers");
        return true;
    }

    // handle send invite notification
    public virtual bool HandleSendInvite(bool success, int errorCode)
    {
        Debug.Log("HandleSendInvite");
        return true;
    }

    // handle incentive completion notification
    public virtual bool HandleIncentive(bool success)
    {
        Debug.Log("HandleIncentive");
        return true;
    }

    // now when we receive gift/message,
    // we simply send out this kind of notification
    // please handle response accordingly
    public virtual bool HandleReceivedEnvelope()
    {
        Debug.Log("HandleReceivedEnvelope");
        return true;
    }

    // when user post an envelope ( gift/message )
    // tell the user posting result
    public virtual bool HandlePostEnvelope(bool success)
    {
        Debug.Log("HandlePostEnvelope");
        return true;
    }

    // handle poll start notification
    public virtual bool HandleAutoPollStart()
    {
        Debug.Log("HandleAutoPollStart");
        return true;
    }

    //----------------------------------------------------------
    // generic notify here
    public virtual bool HandleGenericNotifyMessage(int senderId, string msgString)
    {
        Debug.Log("HandleGenericNotifyMessage");
        return true;
    }

    //----------------------------------------------------------
    // send response to sdk user after the uploading operation is finished
    public virtual bool HandleContentFileUploaded(bool success)
    {
        Debug.Log("HandleContentFileUploaded");
        return true;
    }

    // send response to sdk user after delete operation is finished
    public virtual bool HandleContentFileDeleted(bool success)
    {
        Debug.Log("HandleContentFileDeleted");
        return true;
    }

    // send response to sdk user after file has been downloaded
    public virtual bool HandleContentFileDownloadedSelf(bool success)
    {
        Debug.Log("HandleContentFileDownloadedSelf");
        return true;
    }

    public virtual bool HandleContentFileDownloadedFriend(bool success, int friendID)
    {
        Debug.Log("HandleContentFileDownloadedFriend");
        return true;
    }

    // handle remote/local notification notify,
    // use this to get response from
    public virtual bool HandleReceivePushNotification(bool gameLaunchedByNotification, string notificatonText)
    {
        Debug.Log("HandleReceivePushNotification");
        return true;
    }
    
    public virtual bool HandleReceiveLocalNotification(bool gameLaunchedByNotification, string notificatonText)
    {
        Debug.Log("HandleReceiveLocalNotification");
        return true;
    }

    public virtual bool HandleGameCenterAppLogin(bool isAuthenticated)
    {
        Debug.Log("HandleGameCenterAppLogin");
        return true;
    }
}
