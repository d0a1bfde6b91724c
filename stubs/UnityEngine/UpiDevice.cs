// Stand-in for the Android UPI plugin and the device's UPI apps (no device here): lists stand-in apps and pays through the payment stand-in.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class UpiDevice
    {
        /// <summary>The UPI apps installed on the device, as the plugin lists them ('|'-joined packages).</summary>
        const string InstalledApps = "com.phonepe.app|com.google.android.apps.nbu.paisa.user";
        static readonly HttpClient http = new HttpClient();
        static AndroidJavaProxy callback;
        static UpiDevice() => EngineLoop.Resetting += () => callback = null;

        internal static bool Handles(string className) => className == "com.elveren.unity_upi.PluginInstance";

        internal static object Call(string method, object[] args)
        {
            if (method == "getInstalledUPIApps") return InstalledApps;
            if (method == "setUnityCallback") callback = (AndroidJavaProxy)args[0];
            if (method == "OpenAppUsingActivity") Pay((string)args[0], (string)args[1]);
            return null;
        }

        /// <summary>The app pays the intent's order at the payment stand-in (asking again while it answers PENDING), then returns to the game
        /// through the callback: onSuccess when paid, else onError (it stops once the engine is reset or the callback replaced).</summary>
        static void Pay(string package, string intentUrl)
        {
            Debug.Log("[stand-in] UPI app " + package + " opened for " + intentUrl);
            AndroidJavaProxy back = callback;
            string url = Networking.HostMap.Map("https://upi.paysite.example/upi/pay" + intentUrl.Substring(intentUrl.IndexOf('?')));
            Task.Run(async () =>
            {
                string answer;
                do { await Task.Delay(500); answer = await http.GetStringAsync(url); } while (answer.Contains("Status=PENDING") && back == callback);
                EngineLoop.Post(() => { if (back == callback) back?.Invoke(answer.Contains("Status=SUCCESS") ? "onSuccess" : "onError", new object[] { answer }); });
            });
        }
    }
}
