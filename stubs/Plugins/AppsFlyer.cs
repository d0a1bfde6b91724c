// Stand-in for the AppsFlyer SDK (AppsFlyerSDK; no SDK here): logs what it is asked.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AppsFlyerSDK
{
    public interface IAppsFlyerConversionData
    {
        void onConversionDataSuccess(string conversionData);
        void onConversionDataFail(string error);
        void onAppOpenAttribution(string attributionData);
        void onAppOpenAttributionFailure(string error);
    }

    public static class AppsFlyer
    {
        /// <summary>
        /// No IAppsFlyerConversionData callback is ever made here, though the SDK calls them on the
        /// object passed.
        /// </summary>
        public static void initSDK(string devKey, string appID, MonoBehaviour gameObject) => Debug.Log("[stand-in] AppsFlyer.initSDK " + devKey);

        public static void startSDK() => Debug.Log("[stand-in] AppsFlyer.startSDK");

        public static void sendEvent(string eventName, Dictionary<string, string> eventValues) =>
            Debug.Log("[stand-in] AppsFlyer.sendEvent " + eventName + " " + BestHTTP.JSON.Json.Encode(eventValues));

        public static void AFLog(string methodName, string str) => Debug.Log("AppsFlyer " + methodName + ": " + str);

        /// <summary>A JSON object's members as strings; empty for anything else.</summary>
        public static Dictionary<string, string> CallbackStringToDictionary(string str)
        {
            var result = new Dictionary<string, string>();
            try
            {
                foreach (var p in JObject.Parse(str)) result[p.Key] = p.Value.Type == JTokenType.Null ? null : p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Newtonsoft.Json.JsonException) { }
            return result;
        }
    }
}
