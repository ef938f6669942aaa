using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class CNGSPushNotificationDetails
{
   #if !UNITY_EDITOR && UNITY_IPHONE
   private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif
   public IntPtr m_ptr = IntPtr.Zero;

   [DllImport (m_ExternalFileName)]
   private static extern IntPtr CNGSPushNotificationDetails_New(string alertMessage, string buttonText);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSPushNotificationDetails_Delete(IntPtr ptr);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSPushNotificationDetails_SetButtonText(IntPtr ptr, string buttonText);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSPushNotificationDetails_SetAlertMessage(IntPtr ptr, string alertMessage);

   #region Wrapping
   public CNGSPushNotificationDetails()
   {
      this.m_ptr = CNGSPushNotificationDetails_New(string.Empty, string.Empty);
   }

   public CNGSPushNotificationDetails(string alertMessage)
   {
      this.m_ptr = CNGSPushNotificationDetails_New(alertMessage, string.Empty);
   }

   public CNGSPushNotificationDetails(string alertMessage, string buttonText)
   {
      this.m_ptr = CNGSPushNotificationDetails_New( alertMessage, buttonText );
   }

   ~CNGSPushNotificationDetails()
   {
      CNGSPushNotificationDetails_Delete( this.m_ptr );
   }

   public void SetButtonText(string buttonText)
   {
      CNGSPushNotificationDetails_SetButtonText(this.m_ptr, buttonText);
   }

   public void SetAlertMessage(string alertMessage)
   {
      CNGSPushNotificationDetails_SetAlertMessage(this.m_ptr, alertMessage);
   }
   #endregion
}
