using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CNGSSocialInterface
{
    protected IntPtr m_instPtr;
    private const string m_ExternalFileName = 
        #if UNITY_IPHONE && !UNITY_EDITOR
                "__Internal";
        #else
                "ngserv";
        #endif

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_setAppID")]
    private static extern void NGSSocialInterface_setAppID(System.IntPtr ptr, string key, string secrete);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getConnectionState")]
    private static extern CNGSConst.SocialConnectionState NGSSocialInterface_getConnectionState(System.IntPtr ptr);

    // get current player ID
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getPlayerID")]
    private static extern string NGSSocialInterface_getPlayerID(System.IntPtr ptr);

    // get current player alias
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getPlayerAlias")]
    private static extern string NGSSocialInterface_getPlayerAlias(System.IntPtr ptr);

    // get current player email
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getPlayerEmail")]
    private static extern string NGSSocialInterface_getPlayerEmail(System.IntPtr ptr);
    
    // total of friends from Facebook, e.g. invitable friends
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getFriendsCount")]
    private static extern int NGSSocialInterface_getFriendsCount(System.IntPtr ptr);

    // get one friend
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getFriendIDAtIndex")]
    private static extern string NGSSocialInterface_getFriendIDAtIndex(System.IntPtr ptr, int index);

    // get one friend name
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getFriendNameAtIndex")]
    private static extern string NGSSocialInterface_getFriendNameAtIndex(System.IntPtr ptr, int index);
    
    // show leaderboard
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_showLeaderboard")]
    private static extern void NGSSocialInterface_showLeaderboard(System.IntPtr ptr);

    // show achievement
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_showAchievement")]
    private static extern void NGSSocialInterface_showAchievement(System.IntPtr ptr);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_showFriendRequestScreen")]
    private static extern void NGSSocialInterface_showFriendRequestScreen(System.IntPtr ptr);

    // post achievemetn
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_reportAchievement")]
    private static extern void NGSSocialInterface_reportAchievement(System.IntPtr ptr, int percent, string identifier);

    // post score
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_reportScore")]
    private static extern void NGSSocialInterface_reportScore(System.IntPtr ptr, int score, string category);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_postMessage")]
    private static extern void NGSSocialInterface_postMessage(System.IntPtr ptr, System.IntPtr message);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_postMessage2")]
    private static extern void NGSSocialInterface_postMessage2(System.IntPtr ptr, string message, System.IntPtr targetUser, string link, string linkText, string imageUrl);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_postInvitation")]
    private static extern void NGSSocialInterface_postInvitation(System.IntPtr ptr, string message, string friendId, string link, string linkName,  string linkCaption, string linkDescription, string imageUrl, string privacyStr);
    
    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_isMessageToAll")]
    private static extern bool NGSSocialInterface_isMessageToAll(System.IntPtr ptr);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_requestFriendPicWithID")]
    private static extern bool NGSSocialInterface_requestFriendPicWithID(System.IntPtr ptr, string uid, string imgType);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_getFriendPicWithID")]
    private static extern int NGSSocialInterface_getFriendPicWithID(System.IntPtr ptr, string uid, byte[] picData);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_freeFriendPicWithID")]
    private static extern void NGSSocialInterface_freeFriendPicWithID(System.IntPtr ptr, string uid);

    [DllImport(m_ExternalFileName, EntryPoint = "NGSSocialInterface_freeAllFriendPics")]
    private static extern void NGSSocialInterface_freeAllFriendPics(System.IntPtr ptr);

    // public interface
    public CNGSSocialInterface(System.IntPtr ptr)
    {
        m_instPtr = ptr;
    }

    // set app ID if not specified in plist
    // This call is crucial to connect to the social networks., so please do call
    public void SetAppID(string key, string secrete)
    {
        NGSSocialInterface_setAppID(m_instPtr, key, secrete);
    }
    
    public CNGSConst.SocialConnectionState GetConnectionState()
    {
        return NGSSocialInterface_getConnectionState(m_instPtr);
    }
    
    // get current player ID
    public string GetPlayerID()
    {
        return NGSSocialInterface_getPlayerID(m_instPtr);
    }

    // get current player alias
    public string GetPlayerAlias()
    {
        return NGSSocialInterface_getPlayerAlias(m_instPtr);
    }

    // get current player email
    public string GetPlayerEmail()
    {
        return NGSSocialInterface_getPlayerEmail(m_instPtr);
    }
    
    // total of friends from Facebook, e.g. invitable friends
    public int GetFriendsCount()
    {
        return NGSSocialInterface_getFriendsCount(m_instPtr);
    }

    // get one friend
    public string GetFriendIDAtIndex(int index)
    {
        return NGSSocialInterface_getFriendIDAtIndex(m_instPtr, index);
    }

    // get one friend
    public string GetFriendNameAtIndex(int index)
    {
        return NGSSocialInterface_getFriendNameAtIndex(m_instPtr, index);
    }
    
    // show leaderboard
    public void ShowLeaderboard()
    {
        NGSSocialInterface_showLeaderboard(m_instPtr);
    }

    // show achievement
    public void ShowAchievement()
    {
        NGSSocialInterface_showAchievement(m_instPtr);
    }

    // Show leaderboard invite screen
    public void ShowFriendRequestScreen()
    {
        NGSSocialInterface_showFriendRequestScreen(m_instPtr);
    }
    
    // post achievemetn
    public void ReportAchievement(int percent, string identifier)
    {
        NGSSocialInterface_reportAchievement(m_instPtr, percent, identifier);
    }

    // post score
    public void ReportScore(int score, string category)
    {
        NGSSocialInterface_reportScore(m_instPtr, score, category);
    }

    public void PostMessage(CNGSSocialMessage message)
    {
        NGSSocialInterface_postMessage(m_instPtr, message.m_ptr);
    }

    public void PostMessage(string message, string friendId, string link, string linkName, string linkCaption, string linkDescription, string imageUrl, string privacyStr)
    {
        NGSSocialInterface_postInvitation(m_instPtr, message, friendId, link, linkName, linkCaption, linkDescription, imageUrl, privacyStr);
    }

    public void PostMessage(string message, CNGSUser targetUser, string link, string linkText, string imageUrl)
    {
        NGSSocialInterface_postMessage2(m_instPtr, message, targetUser.m_ptr, link, linkText, imageUrl);
    }

    public void PostInvitation(string message, string friendId, string link, string linkName, string linkCaption, string linkDescription, string imageUrl)
    {
        NGSSocialInterface_postInvitation(m_instPtr, message, friendId, link, linkName, linkCaption, linkDescription, imageUrl, string.Empty);
    }

    public bool IsMessageToAll()
    {
        return NGSSocialInterface_isMessageToAll(m_instPtr);
    }

    // imgType can be square, small, normal, or large, default is square
    public bool RequestFriendPicWithID(string uid)
    {
        return NGSSocialInterface_requestFriendPicWithID(m_instPtr, uid, "square");
    }

    public bool RequestFriendPicWithID(string uid, string imgType)
    {
        return NGSSocialInterface_requestFriendPicWithID(m_instPtr, uid, imgType);
    }

    // this will destroy the memory at C++ end
    // may return null if texture not found
    public Texture2D GetFriendPicWithID(string uid)
    {
        int picSize = NGSSocialInterface_getFriendPicWithID(m_instPtr, uid, null);
        if (picSize > 0)
        {
            byte[] picByte = new Byte[picSize];
            NGSSocialInterface_getFriendPicWithID(m_instPtr, uid, picByte);

            Texture2D frndTex = new Texture2D(1, 1);
            frndTex.LoadImage(picByte);
            return frndTex;
        }

        return null;
    }

    public void FreeFriendPicWithID(string uid)
    {
        NGSSocialInterface_freeFriendPicWithID(m_instPtr, uid);
    }

    public void FreeAllFriendPics()
    {
        NGSSocialInterface_freeAllFriendPics(m_instPtr);
    }
}
