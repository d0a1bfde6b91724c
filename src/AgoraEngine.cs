/*
 * Wraps the voice engine behind a scene singleton. Every call fetches the engine through GetEngine
 * with appId, OnDestroy tears the engine down, and LeaveChannel leaves the channel, then switches
 * audio and video off.
 */
using UnityEngine;


public class AgoraEngine : MonoBehaviour
{
    [SerializeField]
    public string appId = "";

    private static AgoraEngine instance;

    /// <summary>
    /// Stays null until Start has run on this component, so code running in another object's Awake
    /// or Start can get null.
    /// </summary>
    public static AgoraEngine Instance
    {
        get
        {
            return instance;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    void OnDestroy()
    {
        agora_gaming_rtc.IRtcEngine.Destroy();
    }

    public void Mute()
    {
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).DisableAudio();
    }

    public void UnMute()
    {
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).EnableAudio();
    }

    public void JoinChannel(string channel)
    {
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).JoinChannel(channel, null, 0);
    }

    public void LeaveChannel()
    {
        Debug.Log("Leave Clicked");
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).LeaveChannel();
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).DisableAudio();
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).DisableVideo();
        agora_gaming_rtc.IRtcEngine.GetEngine(appId).DisableVideoObserver();
        Mute();
    }
}
