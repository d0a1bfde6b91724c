/*
 * Drives the update prompt from server settings passed in as the screen's first parameter.
 * SettingsResponseData holds those settings and, for the running platform (Android or iPhone),
 * picks the version, release note, download link and forced flag. It also splits packed banner
 * strings into LoadedData entries and compares versions. Start fills the heading and note and
 * shows either a lone forced-update button or update plus cancel. Updating opens the download link
 * and then keeps asking the game to close; cancel, close and back all destroy this screen through
 * MainMenuController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ForceUpdateScript : MonoBehaviour
{
    /// <summary>
    /// Settings payload in which integer flags use 1 for on, and platform-specific pairs are chosen
    /// through the getters below.
    /// </summary>
    [Serializable]
    public class SettingsResponseData
    {
        public string appVersion;
        public string IOSVersion;
        public string releaseNote;
        public string IOSreleaseNote;
        public int isForcefully;
        public int isForcefullyIOS;
        public string apkUrl;
        public string IOSUrl;
        public string websiteUrl;
        public int isShowFakeOnlinePlayer;
        public int maintenanceMode;
        public string maintenanceeDesc;
        public string carouselBanner;
        public string popupDetails;
        public string loginBanner;
        public string registerationBanner;
        public int arrangeRoomsBasedOnOnlinePlayerCount;
        public int showActivePlayersOnRooms;
        public string forceExitPopupMessage;
        public TournamentMasterData tournamentMasterData;

        /// <summary>
        /// Turns an empty banner string into null, so callers need to check only for null.
        /// </summary>
        public string GetLoginBanner()
        {
            if (!string.IsNullOrEmpty(loginBanner))
            {
                return loginBanner;
            }
            return null;
        }

        public string GetRegistrationBanner()
        {
            if (!string.IsNullOrEmpty(registerationBanner))
            {
                return registerationBanner;
            }
            return null;
        }

        /// <summary>
        /// Entries are separated by '|' and fields by '~' as url, value and screen; for example
        /// "a~b~c|d" gives (a, b, c) and (d, "", "").
        /// </summary>
        public List<LoadedData> GetCarouselBanner()
        {
            string[] _banners = carouselBanner?.Split('|');
            List<LoadedData> _loadedData = new List<LoadedData>();
            // A null or empty string yields an empty list.
            if (_banners != null && !carouselBanner.Equals(""))
            {
                foreach (string s in _banners)
                {
                    LoadedData _newData = new LoadedData();
                    string[] stringInfo = s?.Split('~');
                    // An entry with more than three fields is still added, with none of its fields
                    // set.
                    if (stringInfo.Length == 3)
                    {
                        _newData.url = stringInfo[0];
                        _newData.value = stringInfo[1];
                        _newData.screen = stringInfo[2];
                    }
                    else if (stringInfo.Length == 2)
                    {
                        _newData.url = stringInfo[0];
                        _newData.value = stringInfo[1];
                        _newData.screen = string.Empty;
                    }
                    else if (stringInfo.Length == 1)
                    {
                        _newData.url = stringInfo[0];
                        _newData.value = string.Empty;
                        _newData.screen = string.Empty;
                    }
                    _loadedData.Add(_newData);
                }
            }
            return _loadedData;
        }

        /// <summary>
        /// Same '~' format as one carousel entry; a null string leaves the result unset, and an
        /// empty one gives an empty url.
        /// </summary>
        public LoadedData GetPopupDetails()
        {
            string[] _details = popupDetails?.Split('~');
            LoadedData _loadedData = new LoadedData();
            if (_details != null && !_details.Equals(""))
            {
                if (_details != null && !_details.Equals(""))
                {
                    if (_details.Length == 3)
                    {
                        _loadedData.url = _details[0];
                        _loadedData.value = _details[1];
                        _loadedData.screen = _details[2];
                    }
                    else if (_details.Length == 2)
                    {
                        _loadedData.url = _details[0];
                        _loadedData.value = _details[1];
                        _loadedData.screen = string.Empty;
                    }
                    else if (_details.Length == 1)
                    {
                        _loadedData.url = _details[0];
                        _loadedData.value = string.Empty;
                        _loadedData.screen = string.Empty;
                    }
                }
            }
            return _loadedData;
        }

        /// <summary>
        /// Only Android and iPhone can force an update; any other platform, such as the editor,
        /// gets false.
        /// </summary>
        public bool IsForceFullyUpdate()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return isForcefully == 1;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return isForcefullyIOS == 1;
            }
            return false;
        }

        public string GetAppversion()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return appVersion;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return IOSVersion;
            }
            return "";
        }

        public string GetReleaseNote()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return releaseNote;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return IOSreleaseNote;
            }
            return "";
        }

        public string GetAppDownloadLink()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return apkUrl;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return IOSUrl;
            }
            return "";
        }

        /// <summary>
        /// Returns true when the installed Application.version is at least the server version for
        /// this platform; on other platforms the server version is "".
        /// </summary>
        public bool IsAppUpToDate()
        {
            string productVersion = "";
            if (Application.platform == RuntimePlatform.Android)
            {
                productVersion = appVersion;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                productVersion = IOSVersion;
            }

            string projectVersion = Application.version;
            projectVersion = projectVersion.Replace(" ", "");
            productVersion = productVersion.Replace(" ", "");

            // If UtilityScript.IsValidVersion rejects either string, the app counts as up to date
            // and no update is asked for.
            if (!UtilityScript.IsValidVersion(projectVersion))
            {
                return true;
            }
            if (!UtilityScript.IsValidVersion(productVersion))
            {
                return true;
            }

            string[] projectVersionSystematicSegments = projectVersion.Split('.');
            string[] productVersionSystematicSegments = productVersion.Split('.');

            // Records the last index the loop reached, so the tail check below starts after the
            // segments both versions share.
            int maxEndReached = 0;

            // Segments compare as numbers, so "1.10" is newer than "1.9"; the first segment that
            // differs decides, for example installed "1.3" against server "1.2.9" returns true.
            for (int i = 0; i < projectVersionSystematicSegments.Length; i++)
            {
                maxEndReached = i;
                if (i < productVersionSystematicSegments.Length)
                {
                    long projectVersionSegmentValue = long.Parse(projectVersionSystematicSegments[i]);
                    long productVersionSegmentValue = long.Parse(productVersionSystematicSegments[i]);
                    if (projectVersionSegmentValue > productVersionSegmentValue)
                    {
                        return true;
                    }
                    else if (projectVersionSegmentValue < productVersionSegmentValue)
                    {
                        return false;
                    }
                }
            }
            // When the server version has more segments, each extra one must be zero; for example,
            // installed "1.2" against server "1.2.1" returns false, while against "1.2.0" it
            // returns true.
            if (productVersionSystematicSegments.Length > projectVersionSystematicSegments.Length)
            {
                maxEndReached++;
                for (int i = maxEndReached; i < productVersionSystematicSegments.Length; i++)
                {
                    if (long.Parse(productVersionSystematicSegments[i]) > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Starts as an empty object, so it is null in Start only when null was passed as the first
    /// parameter.
    /// </summary>
    SettingsResponseData settingsResponseData = new SettingsResponseData();

    [SerializeField] GameObject updateButton, forceUpdateButton, cancelButton;
    [SerializeField] Text _releaseNoteText;
    [SerializeField] Text _headingText;

    private void Start()
    {
        ParametersHolder holder;
        if (TryGetComponent<ParametersHolder>(out holder))
        {
            ScreenParameters _screenParameters = holder.GetParameters();
            if (_screenParameters != null)
            {
                if (_screenParameters.parameters != null && _screenParameters.parameters.Length > 0)
                {
                    // The first screen parameter must be a SettingsResponseData, or the cast
                    // throws.
                    settingsResponseData = (SettingsResponseData)_screenParameters.parameters[0];
                }
            }
        }

        if (settingsResponseData != null)
        {
            _headingText.text = "New version found (Version : " + settingsResponseData.GetAppversion() + ")";
            _releaseNoteText.text = settingsResponseData.GetReleaseNote();
            RectTransform _rectTransform = _releaseNoteText.GetComponent<RectTransform>();
            Vector2 _tempRect = _rectTransform.sizeDelta;
            // Stretches the note's rect to the text's preferred height plus 200 so the whole note
            // fits.
            _tempRect.y = _releaseNoteText.preferredHeight + 200;
            _rectTransform.sizeDelta = _tempRect;
            // A forced update shows only the force button, so the prompt can't be dismissed with a
            // button.
            if (settingsResponseData.IsForceFullyUpdate())
            {
                forceUpdateButton.SetActive(true);
                updateButton.SetActive(false);
                cancelButton.SetActive(false);
            }
            else
            {
                forceUpdateButton.SetActive(false);
                updateButton.SetActive(true);
                cancelButton.SetActive(true);
            }
        }
        else
        {
            MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.ForceUpdate);
        }

    }
    /// <summary>
    /// Asks GameManager to close the app once a second until it actually exits.
    /// </summary>
    IEnumerator CloseApplication()
    {
        while (true)
        {
            GameManager.instance.CloseApplication();
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// Opens the store link first, then starts the closing loop.
    /// </summary>
    public void OnClickOnUpdate()
    {
        UtilityScript.OpenURL(settingsResponseData.GetAppDownloadLink());
        StartCoroutine(CloseApplication());
    }
    public void OnClickOnCancel()
    {
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.ForceUpdate);
    }

    public void OnClickOnClose()
    {
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.ForceUpdate);
    }

    /// <summary>
    /// Back uses the cancel path when the cancel button is showing and the close path otherwise;
    /// both destroy the screen in the same way.
    /// </summary>
    public void OnClickOnBackButton()
    {
        if (cancelButton.activeInHierarchy)
        {
            OnClickOnCancel();
        }
        else
        {
            OnClickOnClose();
        }
    }
}
