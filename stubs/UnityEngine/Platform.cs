// Stand-in for UnityEngine's device and platform services (no Unity here): Debug, Application, Screen, SystemInfo, Input, PlayerPrefs, GUI, Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Silences Log/LogWarning/LogError output (tests).</summary>
        public static bool Quiet;
        static void Write(string prefix, object message) { if (!Quiet) Console.WriteLine(prefix + message); }
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context argument is ignored here, while Unity uses it to link the message to that
        /// object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("WARNING: ", message);
        public static void LogWarning(object message, Object context) => Write("WARNING: ", message);
        public static void LogError(object message) => Write("ERROR: ", message);
        public static void LogError(object message, Object context) => Write("ERROR: ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("ERROR: ", string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("EXCEPTION: " + exception);
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        /// <summary>
        /// platform defaults to Android and can be set, while Unity's Application.platform is
        /// read-only and reports the running player.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The link the app was opened with (the start's --link); deepLinkActivated brings one opened while the app runs (nothing here opens one).</summary>
        public static string absoluteURL { get; set; } = "";
        public static event Action<string> deepLinkActivated;
        public static string persistentDataPath
        {
            // The stub uses a fixed folder under the user profile, creates it on every read, and
            // lets the setter replace it; Unity's persistentDataPath is read-only.
            get { dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rummy-data"); Directory.CreateDirectory(dataPath); return dataPath; }
            set => dataPath = value;
        }
        /// <summary>The last URL the code asked the device to open.</summary>
        public static string LastOpenedURL;
        /// <summary>Set once the code asked the app to quit.</summary>
        public static bool HasQuit;
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Quit only sets HasQuit and logs, and the program keeps running, whereas Unity's Quit
        /// ends the player.
        /// </summary>
        public static void Quit() { HasQuit = true; Debug.Log("Application.Quit"); }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3 }

    public static class Screen
    {
        static Rect? safe;
        /// <summary>
        /// The size defaults to 1080 by 1920 and can be set, while Unity's width and height are
        /// read-only.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Rect safeArea { get => safe ?? new Rect(0, 0, width, height); set => safe = value; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    public enum KeyCode { Tab = 9, Return = 13, Escape = 27, KeypadEnter = 271 }

    public static class Input
    {
        static HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        /// <summary>Makes GetKeyDown(key) true during the next frame (start/tests).</summary>
        public static void PressKey(KeyCode key) { lock (next) next.Add(key); }
        internal static void NextFrame() { lock (next) { down = next; next = new HashSet<KeyCode>(); } }
        internal static void Reset() { lock (next) { next.Clear(); down = new HashSet<KeyCode>(); } mousePosition = Vector3.zero; touchCount = 0; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static Vector3 mousePosition { get; set; }
        /// <summary>Fingers on the screen (0 with a mouse); a test sets it.</summary>
        public static int touchCount { get; set; }
    }

    public static class PlayerPrefs
    {
        static string folder;
        static JObject data;
        /// <summary>Folder of prefs.json; default ~/.rummy-prefs.</summary>
        public static string Folder
        {
            get => folder ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rummy-prefs");
            set { folder = value; data = null; }
        }
        static string FilePath => Path.Combine(Folder, "prefs.json");
        static JObject Data => data ??= File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        static JToken Get(string key, JTokenType type) { var v = Data[key]; return v != null && v.Type == type ? v : null; }
        public static bool HasKey(string key) => Data[key] != null;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => (string)Get(key, JTokenType.String) ?? defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => (int?)Get(key, JTokenType.Integer) ?? defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => (float?)Get(key, JTokenType.Float) ?? defaultValue;
        /// <summary>
        /// Each Set call here writes the whole JSON file to disk at once, while Unity keeps changes
        /// in memory until Save or a normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { Data[key] = new JValue((long)value); Save(); }
        public static void SetFloat(string key, float value) { Data[key] = new JValue((double)value); Save(); }
        public static void Save() { Directory.CreateDirectory(Folder); File.WriteAllText(FilePath, Data.ToString()); }
    }

    public class GUIStyle { public int fontSize { get; set; } }
    public class GUISkin : Object { public GUIStyle label { get; set; } = new GUIStyle(); }
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();
        public static int depth { get; set; }
        /// <summary>
        /// Both GUI calls draw nothing in this stub.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
    }
    public static class GUIUtility
    {
        /// <summary>The device clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
    public class TextEditor
    {
        string selected = "";
        public string text { get; set; } = "";
        public bool multiline { get; set; }
        public void SelectAll() => selected = text;
        public void Copy() => GUIUtility.systemCopyBuffer = selected;
        public void Paste() => text += GUIUtility.systemCopyBuffer;
    }

    // Android bridge: a device boundary; calls are logged and answer default values (objects answer a further stand-in).
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("AndroidJavaObject " + className); }
        static T Answer<T>(string what) { Debug.Log("Android: " + what); return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(what) : default; }
        /// <summary>
        /// No Java code runs: unless UpiDevice handles the class, the call logs and returns the
        /// type's default, or a new AndroidJavaObject.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) => UpiDevice.Handles(className) ? (T)UpiDevice.Call(methodName, args) : Answer<T>(className + "." + methodName);
        public void Call(string methodName, params object[] args) { if (UpiDevice.Handles(className)) UpiDevice.Call(methodName, args); else Debug.Log("Android: " + className + "." + methodName); }
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(className + "." + methodName);
        public void CallStatic(string methodName, params object[] args) => Debug.Log("Android: " + className + "." + methodName);
        public T Get<T>(string fieldName) => Answer<T>(className + "." + fieldName);
        public T GetStatic<T>(string fieldName) => Answer<T>(className + "." + fieldName);
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
        /// <summary>The Java side calling the interface method: runs this object's method of that name.</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { GetType().GetMethod(methodName)?.Invoke(this, args); return null; }
    }
}
