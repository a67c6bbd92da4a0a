// Stand-in for the AppsFlyer SDK (global class): logs what it is asked.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer.setAppsFlyerKey");
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("AppsFlyer.setAppID " + appleAppId);
    }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer.init");
    }

    /// <summary>
    /// Only logs, so no event reaches AppsFlyer's servers, as it would with the real SDK.
    /// </summary>
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string text = "AppsFlyer.trackRichEvent " + eventName;
        foreach (KeyValuePair<string, string> pair in eventValues)
            text += " " + pair.Key + "=" + pair.Value;
        Debug.Log(text);
    }
}
