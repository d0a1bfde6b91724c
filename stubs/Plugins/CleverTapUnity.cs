// Stand-in for the CleverTap analytics wrapper (no SDK here): logs each call and keeps the last events in a public list.
using System.Collections.Generic;
using UnityEngine;

public class CleverTapUnity
{
    public static readonly CleverTapUnity SharedInstance = new CleverTapUnity();

    /// <summary>The last 100 calls, oldest first: kind ("LogEvent", "LogChargedEvent", "OnUserLogin", "OnUserProfileUpdate"), event name, a copy of the values.</summary>
    public readonly List<(string kind, string name, Dictionary<string, string> values)> Events = new List<(string, string, Dictionary<string, string>)>();

    public void LogEvent(string eventName, Dictionary<string, string> values) => Keep("LogEvent", eventName, values);
    public void LogChargedEvent(string eventName, Dictionary<string, string> values) => Keep("LogChargedEvent", eventName, values);
    public void OnUserLogin(Dictionary<string, string> profile) => Keep("OnUserLogin", null, profile);
    public void OnUserProfileUpdate(Dictionary<string, string> profile) => Keep("OnUserProfileUpdate", null, profile);

    void Keep(string kind, string name, Dictionary<string, string> values)
    {
        Debug.Log("[stand-in] CleverTap." + kind + " " + name + " " + BestHTTP.JSON.Json.Encode(values));
        Events.Add((kind, name, values == null ? null : new Dictionary<string, string>(values)));
        if (Events.Count > 100) Events.RemoveAt(0);
    }
}
