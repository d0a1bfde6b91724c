// Stand-in for the Agora voice/video SDK (agora_gaming_rtc; no SDK here): logs each call and answers 0 (success).
using UnityEngine;

namespace agora_gaming_rtc
{
    public class IRtcEngine
    {
        static IRtcEngine engine;

        /// <summary>
        /// appId is not read here; the SDK uses it to set up the engine.
        /// </summary>
        public static IRtcEngine GetEngine(string appId) => engine ?? (engine = new IRtcEngine());
        public static void Destroy() { Debug.Log("[stand-in] IRtcEngine.Destroy"); engine = null; }

        public int EnableAudio() => Log("EnableAudio");
        public int DisableAudio() => Log("DisableAudio");
        public int DisableVideo() => Log("DisableVideo");
        public int DisableVideoObserver() => Log("DisableVideoObserver");
        public int JoinChannel(string channelName, string info, uint uid) => Log("JoinChannel " + channelName);
        public int LeaveChannel() => Log("LeaveChannel");

        static int Log(string call) { Debug.Log("[stand-in] IRtcEngine." + call); return 0; }
    }
}
