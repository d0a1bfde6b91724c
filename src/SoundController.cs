/*
 * Plays one-shot sound effects by instantiating audio prefabs and destroying each copy after its
 * clip length. Prefabs, clip lengths and stored settings load lazily on the first PlaySound call
 * that is not skipped. UpdateSoundSettings can later replace the settings, which gate both sound
 * effects and vibration.
 */
using Newtonsoft.Json;
using UnityEngine;

public static class SoundController
{
    private static PrefabsContainer.SoundData soundData = null;
    private static float[] soundLength = null;
    private static SettingsData _settingsData = new SettingsData();
    /// <summary>
    /// Number of upcoming PlaySound calls to swallow, counting sounds of any type and not only
    /// clicks.
    /// </summary>
    private static int ignoreClickSound = 0;

    static void LoadSounds()
    {
        if (soundData == null)
        {
            soundData = PrefabsContainer.Prefabs.soundData;
            // Indexed by the integer SoundType value, so this order must match Click, CardMove,
            // CardShuffle and TurnStart as PlaySound uses them.
            soundLength = new float[4];
            soundLength[0] = soundData.click.GetComponent<AudioSource>().clip.length;
            soundLength[1] = soundData.cardPick.GetComponent<AudioSource>().clip.length;
            soundLength[2] = soundData.cardShuffle.GetComponent<AudioSource>().clip.length;
            soundLength[3] = soundData.TurnStart.GetComponent<AudioSource>().clip.length;

            // Settings stored as JSON in PlayerPrefs replace any value given to
            // UpdateSoundSettings before this first load, and a Vibrate call made before the load
            // uses a default SettingsData.
            if (PlayerPrefs.HasKey(GameConstants.Prefs.Keys.Settings.ToString()))
            {
                _settingsData =
                    JsonConvert.DeserializeObject<SettingsData>(
                        PlayerPrefs.GetString(GameConstants.Prefs.Keys.Settings
                            .ToString()));
            }
            else
            {
                _settingsData = new SettingsData();
            }
        }
    }
    public static void UpdateSoundSettings(SettingsData settingData)
    {
        _settingsData = settingData;
    }

    public static void Vibrate()
    {
        if (_settingsData.vibrations)
        {
            Handheld.Vibrate();
        }
    }

    public static void IgnoreClickSound(int numberOfTimes = 1)
    {
        ignoreClickSound += numberOfTimes;
    }
        
    public static void PlaySound(SoundType type)
    {
        // Skipped calls return before LoadSounds. For example, after IgnoreClickSound(2) the next
        // two PlaySound calls are silent and the third one plays.
        if (ignoreClickSound > 0)
        {
            ignoreClickSound--;
            return;
        }
            
        LoadSounds();
        if (_settingsData.sfx)
        {
            switch (type)
            {
                case SoundType.Click:
                    // Destroying with a delay removes each copy once its clip has had time to
                    // finish.
                    GameObject.Destroy(GameObject.Instantiate(soundData.click, Vector3.zero, Quaternion.identity)
                        , soundLength[(int) type]);
                    break;
                case SoundType.CardMove:
                    GameObject.Destroy(GameObject.Instantiate(soundData.cardPick, Vector3.zero, Quaternion.identity),
                        soundLength[(int) type]);
                    break;
                case SoundType.CardShuffle:
                    GameObject.Destroy(GameObject.Instantiate(soundData.cardShuffle, Vector3.zero,
                        Quaternion.identity), soundLength[(int) type]);
                    break;
                case SoundType.TurnStart:
                    GameObject.Destroy(GameObject.Instantiate(soundData.TurnStart, Vector3.zero,
                        Quaternion.identity), soundLength[(int) type]);
                    break;
            }
        }
    }
}
