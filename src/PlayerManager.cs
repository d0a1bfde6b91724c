/*
 * Keeps the signed-in player's profile, KYC snapshot and referral details in static fields. The
 * profile is loaded lazily from PlayerPrefs JSON and written back with Save. OnLoginSuccess drives
 * the post-login work: the profile picture download, a config refresh, a user details refresh and
 * a referral code fetch, each a separate web request whose callback updates the shared state.
 * UpdateUserDetails parses the response with ParseLoginData, then either copies the details into
 * PlayerPersonalData and saves, or logs the player out. PlayerPersonalData also splits the
 * carousel banner string and pushes its auth token to WebServices whenever the token is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using LitJson;
using UnityEngine;


public static class PlayerDataManager
{
    /// <summary>
    /// Loads the profile once and caches it in _playerData. Later calls return the same object
    /// until SetPlayerData replaces it.
    /// </summary>
    public static PlayerPersonalData GetPlayerData()
    {
        if (_playerData == null)
        {
            if (PlayerPrefs.HasKey(GameConstants.Prefs.Keys.PlayerPersonalDetails.ToString()))
            {
                // Newtonsoft sets authToken through its property, so loading a saved profile also
                // writes WebServices.instance.AUTH_TOKEN. WebServices.instance must therefore
                // exist before the first call.
                _playerData =
                    JsonConvert.DeserializeObject<PlayerPersonalData>(
                        PlayerPrefs.GetString(GameConstants.Prefs.Keys.PlayerPersonalDetails.ToString()));
            }

            // Covers both a missing key and JSON that deserializes to null, so callers always get
            // an object.
            if (_playerData == null)
            {
                _playerData = new PlayerPersonalData();
            }
        }

        return _playerData;
    }

    /// <summary>
    /// Null until UpdateUserDetails succeeds or SetKycDetails is called.
    /// </summary>
    public static ServerResponseData.KYCDetails GetKYCDetails()
    {
        return _kycDetails;
    }

    public static void SetKycDetails(ServerResponseData.KYCDetails kycDetails)
    {
        _kycDetails = kycDetails;
    }

    /// <summary>
    /// Null until the referral request in OnLoginSuccess returns data.
    /// </summary>
    public static ReferralCodeDetails GetReferralCodeDetails()
    {
        return _referralCodeDetails;
    }

    /// <summary>
    /// Refreshes the profile from the server. The optional callback receives true on success and
    /// false on failure, in both cases before any logout work happens.
    /// </summary>
    public static void UpdateUserDetails(Action<bool> OnUserDetailsUpdated = null)
    {
        DownloadUserAndKYCDetails((loginData) =>
        {
            if (loginData.errorType == ServerResponseData.ErrorType.Null)
            {
                // The order matters: copy the details, mark the profile logged in, store KYC, and
                // persist, so the callback below sees saved state.
                GetPlayerData().StoreServerResponseData(loginData.userData);

                GetPlayerData().OnSuccessFullyLogedIn();

                SetKycDetails(loginData.userData.GetKycDetails());
                Save();
                OnUserDetailsUpdated?.Invoke(true);
            }
            else
            {
                // On failure the callback runs first, then Logout clears the profile and sends the
                // server logout.
                OnUserDetailsUpdated?.Invoke(false);
                GetPlayerData().Logout();

                if (MainMenuController.instance != null)
                {
                    MainMenuController.instance.Logout();
                    // The authentication message is suppressed during the first main menu load;
                    // the menu logout still happens.
                    if (!GameManager.instance.IsFirstTimeLoadingMainMenu)
                    {
                        MainMenuController.instance?.ShowMessage(new MessageParameters(
                            "Authentication failed please login again to continue", null, "Ok"));
                    }
                }
            }
        });
    }

    /// <summary>
    /// On an error message the previous GameConstants.GameConfig stays. Otherwise the whole data
    /// object replaces it, so keys absent from the response take GameConfig's initializers, not the
    /// earlier values.
    /// </summary>
    public static void UpdateGameConfig()
    {
        WebServices.instance.SendWebRequest(
        new RequestParameters().SetRequestKey(WebRequestKey.GetConfig).SetMethodType(WebRequestMethod.Get).SetCallBack(
            (responseData) =>
            {
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    return;
                }

                JsonData data = JsonMapper.ToObject(responseData.response);
                if (data["data"] != null)
                {
                    GameConstants.GameConfig = JsonConvert.DeserializeObject<GameConfig>(data["data"].ToJson());
                }
            }));
    }

    /// <summary>
    /// Runs after a login is confirmed. It starts the session check, fetches the profile picture if
    /// needed, refreshes config and user details, and requests the referral code.
    /// </summary>
    public static void OnLoginSuccess(bool avoidImageDownloadIfAlreadyDownloaded = false)
    {
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.CheckIfPreviousGameRunning();
        }

        GameManager.instance.ToggleCheckSessionValidRoutine(true);
        // The picture is fetched only when none is cached. An empty URL or a failed download
        // records null.
        if (GameManager.downloadedProfileImage == null)
        {
            if (!string.IsNullOrEmpty(GetPlayerData().profileImageURL))
            {
                WebServices.instance.SendWebRequest(
                new RequestParameters().SetMethodType(WebRequestMethod.GetTexture)
                    .SetURL(GetPlayerData().profileImageURL).SetCallBack((responseData) =>
                    {
                        if (responseData.downloadedTexture != null)
                        {
                            // The sprite covers the whole texture, with its pivot at the
                            // bottom-left corner given by Vector2.zero.
                            Sprite loadedSprite = Sprite.Create(responseData.downloadedTexture,
                                new Rect(0, 0, responseData.downloadedTexture.width,
                                    responseData.downloadedTexture.height), Vector2.zero);
                            GameManager.instance.SetDownloadedProfilePicture(loadedSprite);
                        }
                        else
                        {
                            GameManager.instance.SetDownloadedProfilePicture(null);
                        }
                    }));
            }
            else
            {
                GameManager.instance.SetDownloadedProfilePicture(null);
            }
        }

        UpdateGameConfig();
        UpdateUserDetails((bool success) =>
        {
            // Runs whether or not the refresh succeeded, rebuilding the carousel from the stored
            // banner string and then requesting the API token.
            _playerData.GetCarouselBanner();
            WebServices.instance.DownloadAPIToken();
        });

        WebServices.instance.SendWebRequest(
            new RequestParameters().SetRequestKey(WebRequestKey.GetReferralCode).SetMethodType(WebRequestMethod.Get)
                .SetCallBack((responseData) =>
                {
                    if (!string.IsNullOrEmpty(responseData.errorMessage))
                    {
                        Debug.LogError("Referral code not found ");
                        return;
                    }

                    JsonData data = JsonMapper.ToObject(responseData.response);
                    if (data["data"] != null)
                    {
                        // Reads code, subject and content from the data object into a new
                        // ReferralCodeDetails that replaces any earlier one.
                        _referralCodeDetails = new ReferralCodeDetails(data["data"]["code"].ToString(),
                            data["data"]["subject"].ToString(), data["data"]["content"].ToString());
                    }
                }));
    }

    public static void SetPlayerData(PlayerPersonalData playerData)
    {
        _playerData = playerData;
    }

    /// <summary>
    /// Newtonsoft writes public fields and properties only. authToken therefore persists through
    /// its property, while the private sprite and registration type are not saved.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.SetString(GameConstants.Prefs.Keys.PlayerPersonalDetails.ToString(),
            JsonConvert.SerializeObject(_playerData));
        PlayerPrefs.Save();
    }

    #region  Login Private Functions 

    /// <summary>
    /// Every response, error or not, is turned into a ServerResponseData by ParseLoginData before
    /// it reaches callBack.
    /// </summary>
    private static void DownloadUserAndKYCDetails(Action<ServerResponseData> callBack = null)
    {
        PlayerPersonalData playerPersonalData = GetPlayerData();
        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.GetUserDetails)
            .SetMethodType(WebRequestMethod.Get).SetCallBack((responseData) =>
            {
                callBack?.Invoke(ParseLoginData(responseData.response, responseData.errorMessage));
            }));
    }

    /// <summary>
    /// Example: a response with code "0" and a data object gives ErrorType.Null plus the
    /// deserialized user. Code "1", a missing data object, an error message or an empty response
    /// gives ErrorType.Other.
    /// </summary>
    public static ServerResponseData ParseLoginData(string serverResponse, string errorMessage)
    {
        ServerResponseData serverResponseData = new ServerResponseData();
        if (string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(serverResponse))
        {
            JsonData data = JsonMapper.ToObject(serverResponse);
            // Every non-empty response must contain message, because it is read before the code
            // check.
            serverResponseData.messageText = data["message"].ToString();
            if (data["code"].ToString() == "0" && data["data"] != null)
            {
                serverResponseData.errorType = ServerResponseData.ErrorType.Null;
                serverResponseData.userData = new ServerResponseData.UserDetails();
                serverResponseData.userData =
                    JsonConvert.DeserializeObject<ServerResponseData.UserDetails>(data["data"].ToJson());
            }
            else
            {
                serverResponseData.errorType = ServerResponseData.ErrorType.Other;
            }
        }
        else
        {
            // A transport error or an empty body lands here with a fixed message; the server's own
            // message is not read.
            serverResponseData.errorType = ServerResponseData.ErrorType.Other;
            serverResponseData.messageText = "Server response not found";
        }

        return serverResponseData;
    }

    #endregion

    #region Fields  

    public static Sprite userProfilePicture;
    private static PlayerPersonalData _playerData;
    private static ReferralCodeDetails _referralCodeDetails;
    private static ServerResponseData.KYCDetails _kycDetails;

    #endregion
}

[System.Serializable]
public class PlayerPersonalData
{
    #region Fields

    private Sprite profileSprite;
    public string userId;
    public string userName;
    public string displayName;
    public string email;
    public string mobileNo;
    public string loginType;
    public string socialId;
    public double mainWallet;
    public double winWallet;
    public double bonus;
    public double availableTotalBalance;
    public string profileImageURL;
    public bool isLogedIn;
    public double telmeNexBonus;
    public string rummyUserCarousalBanner ;

    /// <summary>
    /// Example: "+911234567890" splits into "1234567890". A number without "+91" comes back
    /// unchanged, and null or empty gives "".
    /// </summary>
    public string GetMobileNoWithoutCountryCode()
    {
        if (!string.IsNullOrEmpty(mobileNo))
        {
            if (mobileNo.Contains("+91"))
            {
                String[] parts = mobileNo.Split(new string[] {"+91"}, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 1)
                {
                    return parts[0];
                }
            }

            return mobileNo;
        }

        return "";
    }

    #endregion



    #region AUTH_TOKEN

    private string _authToken;

    /// <summary>
    /// Every assignment, including the empty string set by Logout, is pushed to
    /// WebServices.instance.AUTH_TOKEN.
    /// </summary>
    public string authToken
    {
        get { return _authToken; }
        set
        {
            _authToken = value;
            WebServices.instance.AUTH_TOKEN = _authToken;
        }
    }

    #endregion

    #region Login Capbility 

    RegistrationType _registrationType;

    public void SetRegistrationType(RegistrationType type)
    {
        _registrationType = type;
    }

    public RegistrationType GetRegistrationType()
    {
        return _registrationType;
    }

    #endregion

    public bool IsLogedIn()
    {
        return isLogedIn;
    }

    /// <summary>
    /// The response must include wallet, mailDetails and phoneDetails. An empty or missing
    /// authToken keeps the current token, while every other field is overwritten.
    /// </summary>
    public void StoreServerResponseData(ServerResponseData.UserDetails userResponseData)
    {
        userId = userResponseData.id ?? "";
        userName = userResponseData.userName;
        displayName = userResponseData.displayName;
        email = userResponseData.mailDetails.userEmailPlain;
        mobileNo = userResponseData.phoneDetails.userPhoneNumberPlain;
        mainWallet = userResponseData.wallet.depositBalance;
        winWallet = userResponseData.wallet.withdrawableBalance;
        bonus = userResponseData.wallet.rummyBonusBalance;
        telmeNexBonus = userResponseData.wallet.bonusBalance;
        rummyUserCarousalBanner = userResponseData.rummyUserSegmentationCarousalBanner;
        
        if (!string.IsNullOrEmpty(userResponseData.authToken))
        {
            authToken = userResponseData.authToken;
        }

        availableTotalBalance = userResponseData.wallet.availableBalance;

        profileImageURL = userResponseData.imageProfile;
    }

    public void OnSuccessFullyLogedIn()
    {
        isLogedIn = true;
    }

    /// <summary>
    /// Sends the server logout, signs out of the social login if that integration exists, logs an
    /// analytics event, clears identity fields, saves the cleared profile and stops the session
    /// check.
    /// </summary>
    public void Logout()
    {
        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.Logout)
            .SetMethodType(WebRequestMethod.Get).SetCallBack((responseData) =>
            {
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    if (MainMenuController.instance != null)
                    {
                        MainMenuController.instance?.ShowMessage(new MessageParameters(responseData.errorMessage,
                            null, "Ok"));
                    }
                }
            }));

        if (FacebookIntegration.instance != null)
        {
            FacebookIntegration.instance.LogOut();
        }

        Dictionary<string, string> eventDetails = new Dictionary<string, string>();
        eventDetails.Add("Logout_Time", DateTime.Now.ToString());
        CleverTapUnity.SharedInstance.LogEvent("Logout",eventDetails);
        // Clearing authToken goes through its setter, so the WebServices token becomes empty too.
        // The logout request has already been issued above when this line runs.
        userId = userName = email = mobileNo = socialId = loginType = profileImageURL = authToken = "";
        mainWallet = winWallet = 0;
        GameManager.instance.FlushDownloadedUserProfileImage();
        isLogedIn = false;
        PlayerDataManager.Save();
        GameManager.instance.ToggleCheckSessionValidRoutine(false);
    }

    public double GetTotalBalance()
    {
        return availableTotalBalance;
    }
    /// <summary>
    /// Example: "a.png~x~Profile|b.png" gives two entries, {a.png, x, Profile} and {b.png, "", ""}.
    /// A piece with more than three parts is still added, with its fields left unset. A null or
    /// empty string gives an empty list.
    /// </summary>
    public void GetCarouselBanner()
    {
        string[] carouselValue = rummyUserCarousalBanner?.Split('|');
        List<LoadedData> data = new List<LoadedData>();
        if (carouselValue != null && !rummyUserCarousalBanner.Equals(""))
        {
            foreach (var item in carouselValue)
            {
                LoadedData values = new LoadedData();
                string[] details = item?.Split('~');

                if (details.Length == 3)
                {
                    values.url = details[0];
                    values.value = details[1];
                    values.screen = details[2];
                }
                else if (details.Length == 2)
                {
                    values.url = details[0];
                    values.value = details[1];
                    values.screen = String.Empty;
                }
                else if (details.Length == 1)
                {
                    values.url = details[0];
                    values.value = String.Empty;
                    values.screen = String.Empty;
                }
                data.Add(values);
            }

        }
        // The sprite list is cleared first so that LoadCarouselImage's empty check passes and the
        // images load again.
        GameManager.instance.carouselSprites.Clear();
        GameManager.instance.caroselBanner = data;
        LoadCarouselImage();

    }

    /// <summary>
    /// Does nothing while any sprites are already loaded. Otherwise it requests one image per
    /// banner and appends each sprite as its callback fires.
    /// </summary>
    public void LoadCarouselImage()
    {
        if (GameManager.instance.carouselSprites.Count <= 0){
            for (int i = 0; i < GameManager.instance.caroselBanner?.Count; i++)
            {
                int index = i;
                GameManager.instance.LoadImage(GameManager.instance.caroselBanner[index]?.url, "MainMenuBannerURL", (sprite) =>
                {
                    GameManager.instance.carouselSprites.Add(sprite);

                });
            }
        }
        
    }
}

[System.Serializable]
public class ReferralCodeDetails
{
    public string code;
    public string shareSubject;
    public string shareContent;

    public ReferralCodeDetails(string code, string subject, string content)
    {
        this.code = code;
        shareSubject = subject;
        shareContent = content;
    }

    public ReferralCodeDetails()
    {
    }
}
