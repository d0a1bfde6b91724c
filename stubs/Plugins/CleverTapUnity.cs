// Stand-in for the CleverTap analytics wrapper (no SDK here): logs each call.
using System.Collections.Generic;
using UnityEngine;

public class CleverTapUnity
{
    public static readonly CleverTapUnity SharedInstance = new CleverTapUnity();

    public void LogEvent(string eventName, Dictionary<string, string> values) => Keep("LogEvent", eventName, values);
    public void LogChargedEvent(string eventName, Dictionary<string, string> values) => Keep("LogChargedEvent", eventName, values);
    public void OnUserLogin(Dictionary<string, string> profile) => Keep("OnUserLogin", null, profile);
    public void OnUserProfileUpdate(Dictionary<string, string> profile) => Keep("OnUserProfileUpdate", null, profile);

    void Keep(string kind, string name, Dictionary<string, string> values)
    {
        Debug.Log("[stand-in] CleverTap." + kind + " " + name + " " + BestHTTP.JSON.Json.Encode(values));
    }
}
