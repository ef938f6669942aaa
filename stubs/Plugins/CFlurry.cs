// Stands in for the Flurry analytics plugin's managed front (CFlurry), as GameAnalytics calls it:
// nothing is sent anywhere; each session call and event is written to the log.
using UnityEngine;

public static class CFlurry
{
    public static void StartSession(string apiKey)
    {
        Debug.Log("CFlurry: StartSession " + apiKey);
    }

    public static void StopSession()
    {
        Debug.Log("CFlurry: StopSession");
    }

    /// <summary>
    /// These settings have empty bodies here and change nothing, while the Flurry SDK uses them to
    /// control its logging and session reporting.
    /// </summary>
    public static void SetShowErrorInLogEnabled(bool enabled)
    {
    }

    public static void SetDebugLogEnabled(bool enabled)
    {
    }

    public static void SetUserID(string userID)
    {
        Debug.Log("CFlurry: SetUserID " + userID);
    }

    public static void SetAge(int age)
    {
        Debug.Log("CFlurry: SetAge " + age);
    }

    public static void SetGender(string gender)
    {
        Debug.Log("CFlurry: SetGender " + gender);
    }

    public static string GetFlurryAgentVersion()
    {
        // Always "0" here, where the Flurry SDK reports the version of its agent.
        return "0";
    }

    public static void SetSessionContinueSeconds(int seconds)
    {
    }

    public static void LogEvent(string eventName)
    {
        LogEvent(eventName, null, null, 0, false);
    }

    public static void LogEvent(string eventName, bool timed)
    {
        LogEvent(eventName, null, null, 0, timed);
    }

    public static void LogEvent(string eventName, string[] keys, string[] values, int size)
    {
        LogEvent(eventName, keys, values, size, false);
    }

    public static void LogEvent(string eventName, string[] keys, string[] values, int size, bool timed)
    {
        Debug.Log("CFlurry: LogEvent " + eventName + Parameters(keys, values, size) + (timed ? " (timed)" : ""));
    }

    public static void EndTimedEvent(string eventName, string[] keys, string[] values, int size)
    {
        Debug.Log("CFlurry: EndTimedEvent " + eventName + Parameters(keys, values, size));
    }

    public static void SetSessionReportsOnCloseEnabled(bool enabled)
    {
    }

    public static void SetSessionReportsOnPauseEnabled(bool enabled)
    {
    }

    public static void SetEventLoggingEnabled(bool enabled)
    {
    }

    private static string Parameters(string[] keys, string[] values, int size)
    {
        string text = "";
        for (int i = 0; keys != null && values != null && i < size && i < keys.Length && i < values.Length; i++)
            text += " " + keys[i] + "=" + values[i];
        return text;
    }
}
