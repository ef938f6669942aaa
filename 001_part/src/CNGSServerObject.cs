using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CNGSServerObject
{
  	#if !UNITY_EDITOR && UNITY_IPHONE
  	private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif

   // Internal Unmanaged C++ Stuff
   [DllImport (m_ExternalFileName)]
   private static extern IntPtr CNGSServerObject_WaitForNotify(IntPtr obj);
   
   [DllImport (m_ExternalFileName)]
   private static extern void CNGSServerObject_SyncAllToServer(IntPtr obj, IntPtr pParentNotifyFunctor);

   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_SyncAllFromServer(IntPtr obj, IntPtr pParentNotifyFunctor);
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_isReady(IntPtr obj);

   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_isBusyReading(IntPtr obj);
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_isValid(IntPtr obj);

   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_isBusyWriting(IntPtr obj);

   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_hasWritten(IntPtr obj);
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSServerObject_isBusy(IntPtr obj);
   
   // Public Stuff
   public IntPtr m_ptr;
   
   public CNGSServerObject(IntPtr ptr)
   {
      m_ptr = ptr;
   }
   
   #region Wrapping
   public CNGSNotifyFunctor WaitForNotify()
   {
      return new CNGSNotifyFunctor (CNGSServerObject_WaitForNotify(m_ptr));
   }
   
   /* SyncAllToServer variants that send client data to store in the server */
   public void SyncAllToServer()
   {
      CNGSServerObject_SyncAllToServer(m_ptr, new System.IntPtr(0));
   }

   public void SyncAllToServer(CNGSNotifyFunctor parentNotifyFunctor)
   {
      CNGSServerObject_SyncAllToServer(m_ptr, parentNotifyFunctor.m_ptr );
   }
   
   /* SyncAllFromServer variants that will SYNCHRONOUSLY read information from the server 
    * and store it in the client
    */
   public bool SyncAllFromServer()
   {
      return CNGSServerObject_SyncAllFromServer(m_ptr, new System.IntPtr(0));
   }
   
   public bool SyncAllFromServer(CNGSNotifyFunctor parentNotifyFunctor)
   {
      return CNGSServerObject_SyncAllFromServer(m_ptr, parentNotifyFunctor.m_ptr);
   }
   
   /* Various methods that tells the status of a server object */
   public bool IsReady()
   {
      return CNGSServerObject_isReady(m_ptr);
   }
   
   public bool IsBusyReading()
   {
      return CNGSServerObject_isBusyReading(m_ptr);
   }
   
   public bool IsValid()
   {
      return CNGSServerObject_isValid(m_ptr);
   }
   
   public bool IsBusyWriting()
   {
      return CNGSServerObject_isBusyWriting(m_ptr);
   }
   
   public bool HasWritten()
   {
      return CNGSServerObject_hasWritten(m_ptr);
   }
   
   public bool IsBusy()
   {
      return CNGSServerObject_isBusy(m_ptr);
   }
   #endregion
}
