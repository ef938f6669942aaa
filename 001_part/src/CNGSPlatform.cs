using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class CNGSPlatform {

   #if !UNITY_EDITOR && UNITY_IPHONE
   private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif

   [DllImport (m_ExternalFileName)]
   private static extern bool NGSPlatform_isGameCenterAvailable();

   [DllImport (m_ExternalFileName)]
   private static extern IntPtr NGSPlatform_getSocialInterface( CNGSConst.SocialNetworkType type );
   
   [DllImport (m_ExternalFileName)]
   private static extern void NGSPlatform_showGenericAlertPopup(string alertMessage);
   
   
   #region Wrapping
   public static bool isGameCenterAvailable()
   {
      return NGSPlatform_isGameCenterAvailable();
   }

   public static CNGSSocialInterface getSocialInterface(CNGSConst.SocialNetworkType type)
   {
      return new CNGSSocialInterface( NGSPlatform_getSocialInterface( type ) );
   }
   
   public static void ShowGenericAlertPopup(string alertMessage)
   {
      NGSPlatform_showGenericAlertPopup(alertMessage);
   }
   #endregion
}
