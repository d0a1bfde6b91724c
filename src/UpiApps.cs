using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UpiApps : MonoBehaviour
{
    public Text text;

    AndroidJavaClass unityClass;
    AndroidJavaObject unityActivity;
    /// <summary>
    /// Static, so every UpiApps component shares one plugin object, and each InitializePlugin
    /// replaces it.
    /// </summary>
    static AndroidJavaObject _pluginInstance;
    const string pluginName = "com.elveren.unity_upi.PluginInstance";

    public static string callbackText = "Not called";

    private AndroidUnityCallback androidUnityCallback;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("UpiApps Start");
        InitializePlugin();

    }

    private void FixedUpdate()
    {
    }

    void InitializePlugin()
    {
        unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        _pluginInstance = new AndroidJavaObject(pluginName);
        if (_pluginInstance == null)
        {
            Debug.Log("Plugin Instance error");
        }
        // CallStatic on an instance invokes static methods of the plugin's class, so these two
        // calls go to the class, not to the object.
        _pluginInstance.CallStatic("receiveUnityActivity", unityActivity);
        _pluginInstance.CallStatic("receivePluginInstance", _pluginInstance);
    }

    public void Add()
    {
        Debug.Log("Add called");
        // Add and Toast only call into the plugin when _pluginInstance is set.
        if (_pluginInstance != null)
        {
            // Shows whatever int the plugin returns for the arguments 5 and 6.
            int num = _pluginInstance.Call<int>("Add", 5, 6);
            text.text = num.ToString();
        }
    }
    public void Toast()
    {
        Debug.Log("Toast called");
        if (_pluginInstance != null)
        {
            _pluginInstance.Call("Toast", "Hi! from Unity");
        }
    }

    public void getUPIDialog()
    {
        string packageName = "com.phonepe.simulator";
        string bodyJODATA = "upi://pay?pa=DEMOMERCHANT@ybl&pn=MERCHANT&am=100000&mam=100000&tr=HJS9F3Z09320YVTLTR10QO22C3S583NOC4U&tn=Payment%20for%20HJS9F3Z09320YVTLTR10QO22C3S583NOC4U&mc=5311&mode=04&purpose=00&utm_campaign=B2B_PG&utm_medium=DEMOMERCHANT&utm_source=HJS9F3Z09320YVTLTR10QO22C3S583NOC4U&mcbs=null";

        // Uses the same package and URI as printUPIAPP; only the plugin method that opens the app
        // differs.
        _pluginInstance.Call("OpenAppByRedirectURL", packageName, bodyJODATA);
    }


    public void getInstalledUPIApps()
    {
        Debug.Log("getInstalledUPIApps called");
        // Shows the plugin's string unchanged. Unlike UPIAppManager.GetInstalledUPIApps, the
        // lookup happens inside the plugin.
        string installedApps = _pluginInstance.Call<string>("getInstalledUPIApps");
        text.text = installedApps;
    }
    public void printUPIAPP()
    {
        Debug.Log("printUPIAPP() - Method called");
        text.text = "printUPIAPP() - Method called";
        string packageName = "com.phonepe.simulator";
        string bodyJODATA = "upi://pay?pa=DEMOMERCHANT@ybl&pn=MERCHANT&am=100000&mam=100000&tr=HJS9F3Z09320YVTLTR10QO22C3S583NOC4U&tn=Payment%20for%20HJS9F3Z09320YVTLTR10QO22C3S583NOC4U&mc=5311&mode=04&purpose=00&utm_campaign=B2B_PG&utm_medium=DEMOMERCHANT&utm_source=HJS9F3Z09320YVTLTR10QO22C3S583NOC4U&mcbs=null";
        _pluginInstance.Call("OpenAppUsingActivity", packageName, bodyJODATA);
    }

}
