/*
 * Sets up attribution tracking. Awake publishes the component as instance, and Start initialises
 * and starts the SDK with this object as the receiver of the conversion and app-open callbacks.
 * Each callback logs its payload through AFLog. LogEvent fans one event out, sending the same name
 * and values to the Facebook wrapper first and then to the SDK.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerIntegration : MonoBehaviour, AppsFlyerSDK.IAppsFlyerConversionData
{

    public static AppsFlyerIntegration instance;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Must run before startSDK; passing this registers the four callback methods below with
        // the SDK.
        AppsFlyerSDK.AppsFlyer.initSDK("YOUR_APPSFLYER_DEV_KEY", "", this);
        AppsFlyerSDK.AppsFlyer.startSDK();
    }

    // Mark: AppsFlyerTrackerCallbacks
    public void onConversionDataSuccess(string conversionData)
    {
        AppsFlyerSDK.AppsFlyer.AFLog("onConversionDataSuccess", conversionData);
        Dictionary<string, string> conversionDataDictionary = AppsFlyerSDK.AppsFlyer.CallbackStringToDictionary(conversionData);
    }

    public void onConversionDataFail(string error)
    {
        AppsFlyerSDK.AppsFlyer.AFLog("onConversionDataFail", error);
    }

    public void onAppOpenAttribution(string attributionData)
    {
        AppsFlyerSDK.AppsFlyer.AFLog("onAppOpenAttribution", attributionData);
        Dictionary<string, string> attributionDataDictionary = AppsFlyerSDK.AppsFlyer.CallbackStringToDictionary(attributionData);
    }

    public void onAppOpenAttributionFailure(string error)
    {
        AppsFlyerSDK.AppsFlyer.AFLog("onAppOpenAttributionFailure", error);
    }

    public void LogEvent(string eventName, Dictionary<string, string> eventValues)
    {
        // Needs FacebookIntegration.instance to be set by that component's Awake; without such a
        // component this line throws before the SDK call is reached.
        FacebookIntegration.instance.LogEvent(eventName, eventValues);
        AppsFlyerSDK.AppsFlyer.sendEvent(eventName, eventValues);
    }

}

/// <summary>
/// Event names for LogEvent. Login and STATE_UPDATED carry the same strings as their CT_Event
/// namesakes.
/// </summary>
public class AF_Event
{
    //User Entry Events
    public const string Login = "Login";
    public const string Registration = "Registration";

    public const string STATE_UPDATED = "State_Updated";

    public const string ADD_CASH = "Add_Cash";
    public const string WITHDRAW_CASH = "Withdraw_Cash";

    public const string TABLE_JOIN = "Table_Join";
    public const string LEAVE_TABLE = "Leave_Table";

    public const string PROFILE_UPDATED = "Profile_Updated";
    public const string PASSWORD_CHANGED = "Password_Changed";
    public const string KYC_UPDATED = "KYC_Updated";
}
