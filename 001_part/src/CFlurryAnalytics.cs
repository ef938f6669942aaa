/*
 * A static front for an analytics service. StartSession takes an API key, and LogCustomEvent
 * records an event by type ID with optional text, value and reference. Each is forwarded unchanged
 * to a private method of the same shape; omitted arguments default to an empty string and zeros.
 */
using UnityEngine;

public static class CFlurryAnalytics
{
    #region Public methods

    //--------------------------------------
    // PUBLIC METHODS
    //--------------------------------------
    public static void StartSession(string apiKey)
    {
        CFlurryAnalytics_StartSession(apiKey);
    }

    public static void LogCustomEvent(string eventTypeId, string info = "", int eventValue = 0, int externalReference = 0)
    {
        CFlurryAnalytics_LogCustomEvent(eventTypeId, info, eventValue, externalReference);
    }

    #endregion
 
    #region External methods

    // --Flurry------------------------------
    private static void CFlurryAnalytics_StartSession(string apiKey)
    {
    }

    private static void CFlurryAnalytics_LogCustomEvent(string eventTypeId, string info, int eventValue, int externalReference)
    {
    }

    #endregion
}
