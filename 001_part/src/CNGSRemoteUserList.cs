using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class CNGSRemoteUserList : CNGSServerObject
{
   #if !UNITY_EDITOR && UNITY_IPHONE
   private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif

   [DllImport (m_ExternalFileName)]
   private static extern IntPtr CNGSRemoteUserList_getElementAt(IntPtr pList, int index);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSRemoteUserList_removeElementAt(IntPtr pList, int index);
   
   [DllImport (m_ExternalFileName)]
   private static extern int CNGSRemoteUserList_size(IntPtr pList);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSRemoteUserList_addRemoteUser(IntPtr pList, IntPtr pRemoteUser);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSRemoteUserList_addRemoteUserIfNotAlreadyInList(IntPtr pList, IntPtr pRemoteUser);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSRemoteUserList_removeRemoteUser(IntPtr pList, int index);

   [DllImport (m_ExternalFileName)]
   private static extern IntPtr CNGSRemoteUserList_findRemoteUserBySNID(IntPtr pList, int snType, string snID);
   
   [DllImport (m_ExternalFileName)]
   private static extern IntPtr CNGSRemoteUserList_findRemoteUserByID(IntPtr pList, int clientID);
   
   public CNGSRemoteUserList(IntPtr listPtr) : base(listPtr){}
   
   #region Wrapping
   public CNGSRemoteUser GetElementAt(int index)
   {
      return new CNGSRemoteUser ( CNGSRemoteUserList_getElementAt(m_ptr, index) );
   }
   public void RemoveElementAt(int index)
   {
      CNGSRemoteUserList_removeElementAt(m_ptr, index);
   }

   /// <summary>
   /// Size this instance.
   /// Returns the number of CNGSRemoteUser instances that have added to the list.
   /// </summary>
   public int Size()
   {
      return CNGSRemoteUserList_size(m_ptr);
   }

   /// <summary>
   /// Adds the remote user to the end of the container's list.
   /// </summary>
   public void AddRemoteUser(CNGSRemoteUser remoteUser)
   {
      CNGSRemoteUserList_addRemoteUser(m_ptr, remoteUser.m_ptr );
   }

   /// <summary>
   /// Adds the remote user to the end of the container's list if it was not already in the list.
   /// </summary>
   public void AddRemoteUserIfNotAlreadyInList(CNGSRemoteUser remoteUser)
   {
      CNGSRemoteUserList_addRemoteUserIfNotAlreadyInList( m_ptr, remoteUser.m_ptr );
   }

   /// <summary>
   /// Removes the remote user at the specified index from the list.
   /// </summary>
   /// <param name="index">Index of the remote user to be removed.</param>
   public void RemoveRemoteUser(int index)
   {
      CNGSRemoteUserList_removeRemoteUser(m_ptr, index);
   }
   
   /// <summary>
   /// Search in the list for a remote user whose 'social network id' and 'social network type' match the
   /// corresponding values that are passed-in. The 'social network id' is usually the Facebook ID or the Twitter username.
   /// The 'social network type' is one of the values defined in CNGSConst.SocialNetworkType.
   /// </summary>
   /// <param name="snType">Social network type of the remote user.</param>
   /// <param name="snID">Social network ID of the remote user.</param>
   public CNGSRemoteUser FindRemoteUserBySNID(int snType, string snID)
   {
      IntPtr ptr = CNGSRemoteUserList_findRemoteUserBySNID(m_ptr, snType, snID);
      if (ptr == IntPtr.Zero)
      {
         return null;
      }
      return new CNGSRemoteUser ( ptr );
   }

   /// <summary>
   /// Search in the list for a remote user whose client ID matches the value that is passed-in.
   /// The client ID is a unique 32-bit value assigned by the NGS server.
   /// </summary>
   /// <param name="clientID">Client identifier.</param>
   public CNGSRemoteUser FindRemoteUserByID(int clientID)
   {
      IntPtr ptr = CNGSRemoteUserList_findRemoteUserByID(m_ptr, clientID);
      if(ptr == IntPtr.Zero)
      {
         return null;
      }
      return new CNGSRemoteUser(ptr);
   }
   #endregion
}
