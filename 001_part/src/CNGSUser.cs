using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CNGSUser : CNGSServerObject
{
    #region ExternalFunction
    private const string m_ExternalFileName = 
        #if UNITY_IPHONE && !UNITY_EDITOR
                "__Internal";
        #else
                "ngserv";
        #endif

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_GetClientID")]
    private static extern int NGSUser_GetClientID(System.IntPtr userPtr);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_GetNickName")]
    private static extern string NGSUser_GetNickName(System.IntPtr userPtr);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_SetNickName")]
    private static extern void NGSUser_SetNickName(System.IntPtr user, string nickname);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_GetEmail")]
    private static extern string NGSUser_GetEmail(System.IntPtr userPtr);

    // return < 0 if no valid avatarID is availble
    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_GetAvatarID")]
    private static extern int NGSUser_GetAvatarID(System.IntPtr user);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_SendMessage")]
    private static extern void NGSUser_SendMessage(System.IntPtr user, string msgString, uint duration, long messageType, bool pushNotify, System.IntPtr notifyDetails);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_SendGift")]
    private static extern void NGSUser_SendGift(System.IntPtr user, string itemDescription, long itemId, int quantity, long softCurrency, long hardCurrency, long experience, ulong duration, bool isReceiptRequired, bool pushNotify, System.IntPtr notifyDetails);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_setFriendMsgTimestampOnServer")]
    private static extern void NGSUser_setFriendMsgTimestampOnServer(System.IntPtr user, IntPtr pFunctor, int messageType);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_setFriendMsgTimestampLocally")]
    private static extern void NGSUser_setFriendMsgTimestampLocally(System.IntPtr user, int friendId, ulong timeStampMS);

    // return true if it's populated ( with email ), and therefore is a facebook-connected user
    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_IsPopulated")]
    private static extern bool NGSUser_IsPopulated(System.IntPtr user);

    // is user local ( mobile user ) ?
    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_IsLocalUser")]
    private static extern bool NGSUser_IsLocalUser(System.IntPtr user);

    // get userID associate with a social network, if not found return empty string
    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_GetIDForSocialNetwork")]
    private static extern string NGSUser_GetIDForSocialNetwork(System.IntPtr user, CNGSConst.SocialNetworkType socialNetwork);

    // get userID associate with a social network, if not found return empty string
    [DllImport(m_ExternalFileName, EntryPoint = "NGSUser_GetAliasForSocialNetwork")]
    private static extern string NGSUser_GetAliasForSocialNetwork(System.IntPtr user, CNGSConst.SocialNetworkType socialNetwork);

    #endregion

	#region property
	#endregion

    #region functions
    public CNGSUser(System.IntPtr userPtr):base(userPtr)
	{
	}

    public int GetClientID()
    {
        return NGSUser_GetClientID(m_ptr);
    }

    public string GetNickName()
    {
        return NGSUser_GetNickName(m_ptr);
    }

    public void SetNickName(string nickname)
    {
        NGSUser_SetNickName(m_ptr, nickname);
    }

    public string GetEmail()
    {
        return NGSUser_GetEmail(m_ptr);
    }

    public int GetAvatarID()
    {
        return NGSUser_GetAvatarID(m_ptr);
    }

    // get userID associate with a social network, if not found return empty string
    public string GetIDForSocialNetwork(CNGSConst.SocialNetworkType socialNetwork)
    {
        return NGSUser_GetIDForSocialNetwork(m_ptr, socialNetwork);
    }

    // get userID associate with a social network, if not found return empty string
    public string GetAliasForSocialNetwork(CNGSConst.SocialNetworkType socialNetwork)
    {
        return NGSUser_GetAliasForSocialNetwork(m_ptr, socialNetwork);
    }

    public void SendGift(string itemDescription, long itemId, int quantity, long softCurrency, long hardCurrency, long experience, ulong duration, bool isReceiptRequired, bool pushNotify, CNGSPushNotificationDetails notifyDetails)
    {
        NGSUser_SendGift(m_ptr, itemDescription, itemId, quantity, softCurrency, hardCurrency, experience, duration, isReceiptRequired, pushNotify, notifyDetails.m_ptr);
    }

    // duration is 1 day
    public void SendGift(string itemDescription, long itemId, int quantity, long softCurrency, long hardCurrency, long experience, bool isReceiptRequired, bool pushNotify, CNGSPushNotificationDetails notifyDetails)
    {
        NGSUser_SendGift(m_ptr, itemDescription, itemId, quantity, softCurrency, hardCurrency, experience, 86400, isReceiptRequired, pushNotify, notifyDetails.m_ptr);
    }

    public void SendGift(string itemDescription, long itemId, int quantity, long softCurrency, long hardCurrency, long experience, ulong duration)
    {
        NGSUser_SendGift(m_ptr, itemDescription, itemId, quantity, softCurrency, hardCurrency, experience, duration, false, false, IntPtr.Zero);
    }

    // duration is 1 day
    // isReceiptRequired = false
    // pushNotify = false
    public void SendGift(string itemDescription, long itemId, int quantity, long softCurrency, long hardCurrency, long experience)
    {
        NGSUser_SendGift(m_ptr, itemDescription, itemId, quantity, softCurrency, hardCurrency, experience, 86400, false, false, IntPtr.Zero);
    }

    // softCurrency = 0
    // hardCurrency = 0
    // experience = 0
    // duration is 1 day
    // isReceiptRequired = false
    // pushNotify = false
    public void SendGift(string itemDescription, long itemId, int quantity)
    {
        NGSUser_SendGift(m_ptr, itemDescription, itemId, quantity, 0, 0, 0, 86400, false, false, IntPtr.Zero);
    }

    public void SendMessage(string msgString, uint duration, long messageType, bool pushNotify, CNGSPushNotificationDetails notifyDetails)
    {
        NGSUser_SendMessage(m_ptr, msgString, duration, messageType, pushNotify, notifyDetails.m_ptr);
    }

    public void SendMessage(string msgString, uint duration, long messageType)
    {
        NGSUser_SendMessage(m_ptr, msgString, duration, messageType, false, IntPtr.Zero);
    }

    // this functions relies on having a handler registered,
    // to be informed when
    public void SetFriendMsgTimestampOnServer(CNGSNotifyFunctor functor, int messageType)
    {
        NGSUser_setFriendMsgTimestampOnServer(m_ptr, functor.m_ptr, messageType);
    }

    // this functions relies on having a handler registered,
    // to be informed when
    public void SetFriendMsgTimestampLocally(int friendId, ulong timeStampMS)
    {
        NGSUser_setFriendMsgTimestampLocally(m_ptr, friendId, timeStampMS);
    }

    // return true if it's populated ( with email ), and therefore is a facebook-connected user
    public bool IsPopulated()
    {
        return NGSUser_IsPopulated(m_ptr);
    }

    // is user local ( mobile user ) ?
    public bool IsLocalUser()
    {
        return NGSUser_IsLocalUser(m_ptr);
    }
    #endregion
}
