/*
 * Schedules and cancels local notifications and manages badge counts by forwarding to functions in
 * the native library named by ExternalFileName. The DateTime overloads turn the fire time into
 * seconds from now, while the long overloads pass the given seconds straight through. The short
 * forms send null for the sound file and launch image. LocalNotification_GetPayLoad is public and
 * is called directly.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class CLocalNotification
{
    #region Public methods

    //--------------------------------------
    // PUBLIC METHODS
    //--------------------------------------
    public static void ScheduleNotification(DateTime fireDateTime, string alertText, string alertAction)
    {
        ScheduleNotification(fireDateTime, alertText, alertAction, null, null);
    }

    public static void ScheduleNotification(DateTime fireDateTime, string alertText, string alertAction, string soundfileName, string launchImage)
    {
        // Both times are whole seconds from DateTime.Ticks, and their difference is the delay; a
        // fire time 90 s ahead gives about 90. A past date gives a negative delay. Because the
        // comparison is with DateTime.Now, fireDateTime should be local time.
        long iFireTimeInSec = fireDateTime.Ticks / TimeSpan.TicksPerSecond;
        long iCurrentTimeInSec = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        
        LocalNotification_ScheduleNotification(iFireTimeInSec - iCurrentTimeInSec, alertText, alertAction, soundfileName, launchImage);
    }

    public static void ScheduleNotification(long fireTimeSecond, string alertText, string alertAction)
    {
        ScheduleNotification(fireTimeSecond, alertText, alertAction, null, null);
    }
    
    /// <summary>
    /// fireTimeSecond reaches the same native call as the delay the DateTime overload computes, so
    /// it is seconds from now, not an absolute time.
    /// </summary>
    public static void ScheduleNotification(long fireTimeSecond, string alertText, string alertAction, string soundfileName, string launchImage)
    {
        LocalNotification_ScheduleNotification(fireTimeSecond, alertText, alertAction, soundfileName, launchImage);
    }

    public static void CancelAllLocalNotifications()
    {
        LocalNotification_CancelAllLocalNotifications();
    }

    public static bool IsSupported()
    {
        return LocalNotification_IsSupported();
    }

    public static void DecreaseBadgeCountBy(int count)
    {
        LocalNotification_DecreaseBadgeCountBy(count);
    }

    public static void ClearBadgeCount()
    {
        LocalNotification_ClearBadgeCount();
    }
    
    public static void ToggleEnable(bool enable)
    {
        LocalNotification_ToggleEnable(enable);
    }
    
    #endregion
    
    #region External methods

    // File name to grab functionality from within Android library module
    private const string     ExternalFileName               = "ngserv";

    // Local Notification
    [DllImport(ExternalFileName)]
    private static extern void LocalNotification_ScheduleNotification(long fireDateTimeSeconds, string alertText, string alertAction, string soundfileName, string launchImage);

    [DllImport(ExternalFileName)]
    private static extern void LocalNotification_CancelAllLocalNotifications();

    [DllImport(ExternalFileName)]
    private static extern void LocalNotification_DecreaseBadgeCountBy(int count);

    [DllImport(ExternalFileName)]
    private static extern void LocalNotification_ClearBadgeCount();
    
    /// <summary>
    /// Public, unlike the other imports, so callers read the payload straight from the native side
    /// as a marshalled string.
    /// </summary>
    [DllImport(ExternalFileName)]
    public static extern string LocalNotification_GetPayLoad(); 

    /// <summary>
    /// IsSupported returns this result directly, letting callers check before scheduling.
    /// </summary>
    [DllImport(ExternalFileName)]
    private static extern bool LocalNotification_IsSupported();
    
    [DllImport(ExternalFileName)]
    private static extern void LocalNotification_ToggleEnable(bool enable);
    #endregion
}
