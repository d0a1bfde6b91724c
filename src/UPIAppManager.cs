using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;


public class UPIAppManager : MonoBehaviour
{
    public static AndroidJavaObject GetPackageManager()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getPackageManager");
        }
    }

    public static AndroidJavaObject GetInstalledUPIApps()
    {
        using (AndroidJavaObject packageManager = GetPackageManager())
        {
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW");
            intent.Call<AndroidJavaObject>("setData", new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", "upi://pay"));

            // An app with several matching activities appears once per activity in the result,
            // since the names are not de-duplicated.
            AndroidJavaObject resolveInfoList = packageManager.Call<AndroidJavaObject>("queryIntentActivities", intent, 0);
            int size = resolveInfoList.Call<int>("size");
            AndroidJavaClass stringClass = new AndroidJavaClass("java.lang.String");
            // size only sets the initial capacity; an empty query gives an empty list.
            AndroidJavaObject installedApps = new AndroidJavaObject("java.util.ArrayList", size);
            for (int i = 0; i < size; i++)
            {
                string packageName = resolveInfoList.Call<AndroidJavaObject>("get", i).Get<AndroidJavaObject> ("activityInfo").Get<string>("packageName");
                installedApps.Call<bool>("add", new AndroidJavaObject("java.lang.String", packageName));
            }
            // The package manager is disposed on return, but the list is handed to the caller,
            // which then owns that Java reference.
            return installedApps;
        }
    }

}
