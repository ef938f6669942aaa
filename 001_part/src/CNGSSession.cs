using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class CNGSSession : CNGSServerObject
{
   #if !UNITY_EDITOR && UNITY_IPHONE
   private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif

   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSSession_resetNetworkTime(IntPtr session);

   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSSession_isValidNetworkTime(IntPtr session);

   [DllImport (m_ExternalFileName)]
   private static extern long CNGSSession_getNetworkCurrentTimeMS(IntPtr session);

   [DllImport (m_ExternalFileName)]
   private static extern long CNGSSession_getNetworkUptimeMS(IntPtr session);

   [DllImport (m_ExternalFileName)]
   private static extern long CNGSSession_getNetworkCurrentTimeSeconds(IntPtr session);

   [DllImport (m_ExternalFileName)]
   private static extern long CNGSSession_getNetworkUptimeSeconds(IntPtr session);

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSSession_clearNetworkTime(IntPtr session);

   public CNGSSession(IntPtr ptr) : base(ptr) {}

   #region Wrapping
   /// <summary>
   /// Resets the network time.
   /// </summary>
   /// <returns><c>true</c>, if network time was reset, <c>false</c> otherwise.</returns>
   public bool ResetNetworkTime()
   {
      return CNGSSession_resetNetworkTime(m_ptr);
   }

   /// <summary>
   /// Checks to see if the network time that is stored is valid.
   /// </summary>
   /// <returns><c>true</c> if this instance is valid network time; otherwise, <c>false</c>.</returns>
   public bool IsValidNetworkTime()
   {
      return CNGSSession_isValidNetworkTime(m_ptr);
   }

   /// <summary>
   /// Gets the Network absolute time a.k.a CurrentTime.
   /// </summary>
   /// <returns><c>Network.GetcurrentTime()</c> as a <c>System.DateTime</c>.</returns>
   public System.DateTime GetNetworkCurrentTime ()
   {
      System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      return dt.AddMilliseconds(CNGSSession_getNetworkCurrentTimeMS(m_ptr));
   }

   /// <summary>
   /// Gets the Network absolute time a.k.a CurrentTime.
   /// </summary>
   /// <returns><c>Network.GetcurrentTime()</c> as a <c>Int64</c><c>long</c> and milliseconds.</returns>
   public long GetNetworkCurrentTimeMS()
   {
      return CNGSSession_getNetworkCurrentTimeMS(m_ptr);
   }

   /// <summary>
   /// Returns the uptime() as is.
   /// </summary>
   /// <returns><c>Network.getUptime()</c> as a <c>Int64</c><c>long</c> and milliseconds.</returns>
   public long GetNetworkUptimeMS()
   {
      return CNGSSession_getNetworkUptimeMS(m_ptr);
   }

   /// <summary>
   /// Gets the Network absolute time a.k.a CurrentTime.
   /// </summary>
   /// <returns><c>Network.GetcurrentTime()</c> as a <c>Int64</c><c>long</c> and seconds.</returns>
   public long GetNetworkCurrentTimeSeconds()
   {
      return CNGSSession_getNetworkCurrentTimeSeconds(m_ptr);
   }

   /// <summary>
   /// Returns the uptime() in seconds.
   /// </summary>
   /// <returns><c>Network.getUptime()</c> as a <c>Int64</c><c>long</c> and seconds.</returns>
   public long GetNetworkUptimeSeconds()
   {
      return CNGSSession_getNetworkUptimeSeconds(m_ptr);
   }

   /// <summary>
   /// Clears the network time.
   /// </summary>
   public void ClearNetworkTime()
   {
      CNGSSession_clearNetworkTime(m_ptr);
   }
   #endregion
}
