// Stand-in for the AppsFlyer attribution SDK: initialisation and events are recorded and logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static string DevKey { get; private set; }

    public static string AppId { get; private set; }

    public static bool Initialized { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    /// <summary>
    /// The devKey argument is ignored here; DevKey comes only from setAppsFlyerKey, and nothing
    /// reaches AppsFlyer's servers.
    /// </summary>
    public static void init(string devKey)
    {
        Initialized = true;
        Debug.Log("AppsFlyer: initialised for app " + AppId);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
        Debug.Log("AppsFlyer event: " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)) + "}");
    }
}
