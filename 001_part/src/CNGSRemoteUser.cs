using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class CNGSRemoteUser : CNGSUser
{
   #if !UNITY_EDITOR && UNITY_IPHONE
   private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif

    [DllImport (m_ExternalFileName)]
    private static extern void NGSRemoteUser_SendFriendRequest(IntPtr userPtr);

   [DllImport (m_ExternalFileName)]
   private static extern int NGSRemoteUser_GetSocialNetworkType(IntPtr userPtr);

   [DllImport (m_ExternalFileName)]
   private static extern bool NGSRemoteUser_GetIsFriendOfLocalUser(IntPtr user);

   [DllImport (m_ExternalFileName)]
   private static extern bool NGSRemoteUser_IsFromSocialNetwork(IntPtr user, CNGSConst.SocialNetworkType type);
    
   
   #region Wrapping
   public CNGSRemoteUser(IntPtr userPtr) : base(userPtr) {}
    
    
    
    /// <summary>
    /// Sends the friend request to the current user.
    /// </summary>
    public void SendFriendRequest()
    {
        NGSRemoteUser_SendFriendRequest(m_ptr);
    }
    
   /// <summary>
   /// Gets the social network type for the social network that this user is from.
   /// The value of this field should be one of the values defined in CNGSConst.SocialNetworkType.
   /// </summary>
   /// <returns>The social network type.</returns>
   public int GetSocialNetworkType()
   {
      return NGSRemoteUser_GetSocialNetworkType(m_ptr);
   }

   /// <summary>
   /// Checks whether the current user is a friend of the local user.
   /// </summary>
   /// <returns><c>true</c> if this user is a friend of the local user; otherwise, <c>false</c>.</returns>
   public bool GetIsFriendOfLocalUser()
   {
      return NGSRemoteUser_GetIsFriendOfLocalUser(m_ptr);
   }
   
   /// <summary>
   /// Determines whether this user is from a social network type.
   /// </summary>
   /// <returns><c>true</c> if this instance is from the specified social network type; otherwise, <c>false</c>.</returns>
   public bool IsFromSocialNetwork (CNGSConst.SocialNetworkType type)
   {
      return NGSRemoteUser_IsFromSocialNetwork (m_ptr, type);
   }
   #endregion
}
