/*
 * Bridges to an Android plugin that lists installed UPI payment apps and opens one with a payment
 * URL. Start sets up the bridge: it hands the current Unity activity and the plugin object to the
 * plugin's static setters, then registers a callback proxy. getInstalledUPIApps and OpenUPIApp use
 * the static plugin object, so InitializePlugin must run first.
 */
using UnityEngine;

public class PluginScript : MonoBehaviour
{
    AndroidJavaClass unityClass;
     AndroidJavaObject unityActivity;
    /// <summary>
    /// Static, so every PluginScript shares one plugin object, and each InitializePlugin call
    /// replaces it.
    /// </summary>
    private static AndroidJavaObject _pluginInstance;
    private const string pluginName = "com.elveren.unity_upi.PluginInstance";
    public string listOfAppInfo;
    
    
    AndroidUnityCallback androidUnityCallback;
    private void Start()
    {
        Debug.Log("PluginScript Start");
        InitializePlugin();
    }
    public void InitializePlugin()
    {
        unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        _pluginInstance = new AndroidJavaObject(pluginName);

        if(_pluginInstance == null){
            Debug.Log("Plugin Instance error");
        }
        _pluginInstance.CallStatic("receiveUnityActivity", unityActivity);
        _pluginInstance.CallStatic("receivePluginInstance", _pluginInstance);
        androidUnityCallback = new AndroidUnityCallback();
        
        SetAndroidUnityCallback(androidUnityCallback);
    }
    
    
    public string getInstalledUPIApps()
    {
        Debug.Log("getInstalledUPIApps called");
        // The result is returned and also kept in listOfAppInfo.
        listOfAppInfo = _pluginInstance.Call<string>("getInstalledUPIApps");
        return listOfAppInfo;
    }
    
    
    
    public void OpenUPIApp(string packageName,string url)
    {
        _pluginInstance.Call("OpenAppUsingActivity",packageName, url);	
    }
    
    private void SetAndroidUnityCallback(AndroidUnityCallback callback)
    {
        _pluginInstance.Call("setUnityCallback", callback);
    }
}


public class AndroidUnityCallback : AndroidJavaProxy
{
    public AndroidUnityCallback() : base("com.elveren.unity_upi.UnityCallback") { }

    public void onSuccess(string data)
    {
        Debug.Log("ENTER callback onSuccess: " + data);
        AddCashUiManager.instance.OnUPICallBack(data);
    }

    /// <summary>
    /// Errors reach the same handler as successes with no flag, so OnUPICallBack must tell them
    /// apart from the string alone.
    /// </summary>
    public void onError(string error)
    {
        Debug.Log("ENTER callback onError: " + error);
        AddCashUiManager.instance.OnUPICallBack(error);
    }
}
