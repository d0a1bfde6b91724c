/*
 * Keeps the in-game sound-effect and vibration toggles. On start it reads the saved settings as
 * JSON from PlayerPrefs, or uses defaults with both on, then refreshes the icons and the sound
 * state without saving. Each toggle click flips one flag, repaints both icons, writes the JSON
 * back and passes the settings on to SoundController. Back closes this screen through the in-game
 * UI manager.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class InGameSettingsUiManager : ClickListner
{
    private GameInstance _gameInstances;
    [SerializeField] private Image sfxImage;
    [SerializeField] private Image vibrationImage;
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;
    private SettingsData _settingsData = new SettingsData();
    
    private void Start()
    {
        // Needs a ParametersHolder on the same object. _gameInstances is assigned only here and is
        // used only by the Back path.
        _gameInstances = GetComponent<ParametersHolder>().GetParameters()._gameInstances;
        if (PlayerPrefs.HasKey(GameConstants.Prefs.Keys.Settings.ToString()))
        {
            _settingsData = JsonConvert.DeserializeObject<SettingsData> ( PlayerPrefs.GetString(GameConstants.Prefs.Keys.Settings.ToString()));
        }
        else
        {
            _settingsData = new SettingsData();
        }
        // Passing false refreshes the icons and SoundController only, so nothing is rewritten to
        // PlayerPrefs just by opening the screen.
        UpdateData(false);
    }

    /// <summary>
    /// Both icons and SoundController are updated on every call. isWrite only decides whether the
    /// flags are also saved; toggle clicks pass true and Start passes false.
    /// </summary>
    private void UpdateData(bool isWrite)
    {
        sfxImage.sprite = _settingsData.sfx ? onSprite : offSprite;
        vibrationImage.sprite = _settingsData.vibrations ? onSprite : offSprite;
        if (isWrite)
        {
            PlayerPrefs.SetString(GameConstants.Prefs.Keys.Settings.ToString(), JsonConvert.SerializeObject(_settingsData));
        }
        SoundController.UpdateSoundSettings(_settingsData);
    }

    public void OnClickOnBackButton()
    {
        _gameInstances.InGame.inGameUiManager.DestroyScreen(GameConstants.ScreenName.InGame.Settings);
    }
    
    
    public override void          OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnBackButton();
                break;
            case ClickEvents.SFX:
                _settingsData.sfx = !_settingsData.sfx;
                UpdateData(true);
                break;
            case ClickEvents.Vibrations:
                _settingsData.vibrations = !_settingsData.vibrations;
                UpdateData(true);
                break;
        }
    }
}

[System.Serializable]
public class SettingsData
{
    public bool sfx, vibrations;

    public SettingsData()
    {
        // Both flags start on, including the fallback used when no settings key has been saved
        // yet.
        sfx = vibrations = true;
    }
}
