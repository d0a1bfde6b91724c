/*
 * Runs the main-menu scene: it spawns and removes screens by id, sets screen orientation for each
 * screen, and keeps the header (name, balance, picture) in step with the player's data. Start
 * closes any running tables and registers the menu prefabs. It then takes one of three paths: a
 * session-expired message, a deep-link login, or a normal user-data refresh that opens Lobby or
 * Registration. Wallet and user-detail fetches write into PlayerDataManager, then refresh the
 * header; if a finished game raised the balance, the header counts up to it. A banner carousel
 * rotates sprites from GameManager, and a banner click can route into OnClickOnButton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using ResolutionDetails = GameConstants.ResolutionDetails;

public class MainMenuController : ScreenLoader
{
    /// <summary>
    /// Set in Awake, so the most recently awakened controller wins; MenuUiManager goes through it
    /// to show messages and to log out.
    /// </summary>
    public static MainMenuController instance;

    [SerializeField] private CanvasScaler canvasScaler;
    [SerializeField] private PlayerUIFields _playerFields;
    [SerializeField] private GameObject rootObject;
    [SerializeField] private GameObject hideGameObject;
    [SerializeField] private GameMode _selectedMode;
    [SerializeField] Image bannerImage;

    /// <summary>
    /// Filled in Awake from this object's ParametersHolder, then overwritten in Start if the
    /// parent's holder carries parameters.
    /// </summary>
    public TournamentParameters tournamentParameters;

    /// <summary>
    /// Index of the current carousel slide. It indexes both carouselSprites for display and
    /// caroselBanner when the banner is clicked. It is set to -1 before rotation starts so the
    /// first ShowBanner tick lands on 0.
    /// </summary>
    int bannerIndex = 0;
    /// <summary>
    /// Counts LoadBanner re-polls after sprites first appear; it is never reset, so rotation is set
    /// up at most once per controller.
    /// </summary>
    int fetchCount = 0;

    private void Awake()
    {
        instance = this;
        // Hands this screen loader's canvas to GameManager before anything else runs.
        GameManager.instance.SetCanvasDetails(GetCanvas());
        //use the same parameters as Tournament Screen
        ParametersHolder holder;
        if (TryGetComponent<ParametersHolder>(out holder))
        {
            ScreenParameters parameters = holder.GetParameters();
            // Only the first parameter is used; it must be a TournamentParameters or the cast
            // throws InvalidCastException.
            if (parameters != null && parameters.parameters != null && parameters.parameters.Length > 0)
            {
                tournamentParameters = (TournamentParameters)parameters.parameters[0];
            }
        }
    }
    public void DestroyScene()
    {
        Destroy(rootObject);
    }

    private void Start()
    {
        ParametersHolder holder;
        // Reads transform.parent directly, so the controller must sit under a parent object or
        // this throws NullReferenceException.
        if (transform.parent.TryGetComponent<ParametersHolder>(out holder))
        {
            ScreenParameters parameters = holder.GetParameters();
            if (parameters != null && parameters.parameters != null && parameters.parameters.Length > 0)
            {
                tournamentParameters = (TournamentParameters)parameters.parameters[0];
            }
        }
        GameManager.instance.CloseAllRunningTables();
        // The safe area is recomputed only on the first main-menu load.
        if (GameManager.instance.IsFirstTimeLoadingMainMenu)
        {
            ResolutionDetails.UpdateSafeArea();
        }
        // Registers the main-menu prefabs before the branches below spawn Message, Lobby or
        // Registration by id.
        LoadScreenPrefabs(PrefabsContainer.Prefabs.mainMenu.GetPrefabsAsScreen());
        DeepLinkCallData deepLinkToken = GameManager.instance.GetDeepLinkCallData();


        // An expired session takes priority over deep links. The flag is cleared before the prompt
        // so a later Start does not show it again.
        if (GameManager.instance.isSessionExpired)
        {
            GameManager.instance.isSessionExpired = false;
            ShowMessage(MessageParameters.SingleButton("Your session has expired. Please login again", () =>
            {
                Logout();
            }, "Ok"));
        }
        else if (deepLinkToken != null && deepLinkToken.isLogin && !DeepLinkCallData.isGettingUserData)
        {
            LoginUsingDeepLinkToken(deepLinkToken);
        }
        else if (!DeepLinkCallData.isGettingUserData)
        {
            UpdateUserData();
        }
        // Shows cached data at once; the network callbacks started above refresh these fields
        // again when they return.
        _playerFields.UpdateFields(PlayerDataManager.GetPlayerData());

        // Removed in OnDestroy. The direct call right after applies the current image without
        // waiting for the event.
        GameManager.instance.OnProfilePictureUpdated += OnProfileUpdated;
        OnProfileUpdated(GameManager.userProfileImage);
        StartCoroutine(LoadBanner());
    }

    /// <summary>
    /// Polls every 0.5 s by restarting itself until GameManager has sprites, and keeps polling for
    /// as long as the object lives if none arrive. Once sprites exist, it reapplies the first one
    /// on 5 more polls (fetchCount 0 to 4, about 2.5 s) to give the list time to fill. On the next
    /// poll it starts a 5-second rotation, but only if there is more than one sprite. With a single
    /// sprite it stops, leaving that sprite shown.
    /// </summary>
    IEnumerator LoadBanner()
    {
        yield return new WaitForSeconds(0.5f);
        if (GameManager.instance.carouselSprites.Count > 0)
        {
            bannerIndex = 0;
            bannerImage.GetComponent<Image>().overrideSprite = GameManager.instance.carouselSprites[0];
            if (fetchCount <= 4)
            {
                fetchCount++;
                StartCoroutine(LoadBanner());
            }
            else if (GameManager.instance.carouselSprites.Count > 1)
            {
                bannerIndex = -1;
                // CancelInvoke clears every pending Invoke on this behaviour, so a second start
                // cannot leave two ShowBanner timers running.
                CancelInvoke();
                InvokeRepeating(nameof(ShowBanner), 0, 5);
            }
        }
        else
        {
            StartCoroutine(LoadBanner());
        }
    }

    /// <summary>
    /// Advances and wraps the slide index. For 3 sprites the ticks show 0, 1, 2, 0, 1 and so on.
    /// </summary>
    void ShowBanner()
    {
        List<Sprite> banners = GameManager.instance.carouselSprites;
        if (banners != null && banners.Count > 0)
        {
            bannerIndex++;
            if (bannerIndex == banners.Count)
                bannerIndex = 0;
            bannerImage.GetComponent<Image>().overrideSprite = banners[bannerIndex];
        }
    }

    /// <summary>
    /// Covers the screen for about 2 s: 4 passes of 0.5 s, each reloading Loading, keeping the
    /// session-check routine off, and clearing any Message screen. Only after that does it install
    /// the deep-link token and fetch the user's details.
    /// </summary>
    IEnumerator WaitAndLoginUsingDeepLinking(DeepLinkCallData deepLinkCallData)
    {
        for (int i = 0; i < 4; i++)
        {
            LoadScreen(GameConstants.ScreenName.MainMenu.Loading);
            GameManager.instance.ToggleCheckSessionValidRoutine(false);
            yield return new WaitForSeconds(0.5f);
            DestroyScreen(GameConstants.ScreenName.MainMenu.Message);
        }
        GameManager.instance.ToggleCheckSessionValidRoutine(false);
        // Static flag that Start checks, so a main menu started during this fetch skips both the
        // deep-link and the normal refresh branches.
        DeepLinkCallData.isGettingUserData = true;
        // The token is stored on both the web layer and the player data so later requests and
        // saved data use the same session.
        WebServices.instance.AUTH_TOKEN = deepLinkCallData.token;
        PlayerDataManager.GetPlayerData().authToken = deepLinkCallData.token;
        PlayerDataManager.UpdateUserDetails((isSuccess) =>
        {
            DestroyScreen(GameConstants.ScreenName.MainMenu.Message);
            DestroyScreen(GameConstants.ScreenName.MainMenu.Loading);
            // On failure both overlays are removed and the link is dropped, so the next main-menu
            // start runs normally; UpdateUserDetails then logs out to Registration.
            if (isSuccess)
            {
                PlayerDataManager.GetPlayerData().authToken = deepLinkCallData.token;
                // The count-up runs only after a played game whose new total beats the balance
                // recorded on the result screen. The flag is cleared so it fires once.
                if (GameManager.IsGamePlayed && PlayerDataManager.GetPlayerData().GetTotalBalance() > GameManager.balanceOnResultScreen)
                    ShowBalanceAdditionAnimaion();
                GameManager.IsGamePlayed = false;
                GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
                PlayerDataManager.OnLoginSuccess(false);
                LoadScreen(GameConstants.ScreenName.MainMenu.Lobby);
            }
            // Runs on both success and failure, so the same deep link is not replayed.
            GameManager.instance.ResetDeepLinkCallData();
        });
    }
    public void LoginUsingDeepLinkToken(DeepLinkCallData deepLinkCallData)
    {

        StartCoroutine(WaitAndLoginUsingDeepLinking(deepLinkCallData));

    }
    /// <summary>
    /// A logged-in player with internet goes straight to Lobby while details and game config load
    /// in the background. Otherwise Registration opens with argument 0; Logout passes 3.
    /// </summary>
    private void UpdateUserData()
    {
        if (PlayerDataManager.GetPlayerData().IsLogedIn() && WebServices.instance.IsInternetAvailable())
        {
            StartCoroutine(DownloadUserDetails());
            LoadScreen(GameConstants.ScreenName.MainMenu.Lobby);
            PlayerDataManager.UpdateGameConfig();
        }
        else
        {
            LoadScreen(GameConstants.ScreenName.MainMenu.Registration, new object[] { 0 });
        }
    }
    /// <summary>
    /// The first main-menu load fetches full user details; later returns fetch only the wallet.
    /// Both calls are asynchronous, and the coroutine just waits for the end of the frame after
    /// sending.
    /// </summary>
    private IEnumerator DownloadUserDetails()
    {
        if (GameManager.instance.IsFirstTimeLoadingMainMenu)
        {
            FetchUserDetails();
        }
        else
        {
            FetchWalletDetail();
        }
        yield return new WaitForEndOfFrame();
    }

    private void OnDestroy()
    {
        // Without this, GameManager's event would keep calling into a destroyed controller.
        GameManager.instance.OnProfilePictureUpdated -= OnProfileUpdated;
    }

    /// <summary>
    /// Posts an empty JSON body using the player's auth token as the deep-link token, and opens the
    /// returned data.link in the system browser. The loading overlay is removed on every response.
    /// A server error is shown as a message, a missing data or link key is ignored silently, and an
    /// empty link is only logged.
    /// </summary>
    public void OpenTelmeNexApp()
    {
        LoadScreen(GameConstants.ScreenName.MainMenu.Loading);
        RequestParameters parameters = new RequestParameters().SetRequestData("{}").SetMethodType(WebRequestMethod.Post);
        parameters.SetRequestKey(WebRequestKey.LoginUsingDeepLinkToken);
        parameters.SetDeepLinkToken(PlayerDataManager.GetPlayerData().authToken);
        WebServices.instance.SendWebRequest(parameters.SetCallBack((responseData) =>
        {
            DestroyScreen(GameConstants.ScreenName.MainMenu.Loading);
            if (!string.IsNullOrEmpty(responseData.errorMessage))
            {
                ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                return;
            }
            if (!string.IsNullOrEmpty(responseData.response))
            {
                JsonData jsonData = JsonMapper.ToObject(responseData.response);
                if (jsonData.Keys.Contains("data"))
                {
                    if (jsonData["data"] != null && jsonData["data"].Keys.Contains("link"))
                    {
                        if (jsonData["data"]["link"] != null)
                        {
                            string url = jsonData["data"]["link"].ToString();
                            if (!string.IsNullOrEmpty(url))
                            {
                                Application.OpenURL(url);
                            }
                            else
                            {
                                Debug.LogError("url is null ");
                            }
                        }
                    }
                }
            }
        }));
    }
    public void OnProfileUpdated(Sprite sprite)
    {
        GetPlayerFields().profileImage.sprite = sprite;
    }
    /// <summary>
    /// Confirmation prompt: Yes closes the application, and No passes an empty action.
    /// </summary>
    public void OnClickOnBackButton()
    {
        ShowMessage(new MessageParameters("Are you sure you want to exit?", () =>
        {
            GameManager.instance.CloseApplication();
        }, () =>
        {

        }, "Yes", "No"));
    }

    /// <summary>
    /// GET request with the user id as its parameter; the result goes to OnServerResponse.
    /// </summary>
    public void FetchWalletDetail()
    {
        string userid =
            PlayerDataManager.GetPlayerData().userId;
        WebServices.instance.SendWebRequest(new RequestParameters().
            SetRequestKey(WebRequestKey.GetWalletData)
            .SetParam(userid)
            .SetMethodType(WebRequestMethod.Get)
            .SetCallBack(OnServerResponse));
    }

    /// <summary>
    /// On a request error it falls back to the fuller FetchUserDetails refresh. On code "0" with
    /// data, it copies the five balances into the player data and pushes them to the CleverTap
    /// profile. The count-up check and header refresh below run for any response without a request
    /// error, even when code is not "0".
    /// </summary>
    void OnServerResponse(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            Debug.LogWarning("Response Error:- " + responseData.errorMessage);
            FetchUserDetails();
            return;
        }
        JsonData jsonData = JsonMapper.ToObject(responseData.response);
        Debug.Log(jsonData);

        if (jsonData["code"].ToString() == "0")
        {
            if (jsonData["data"] != null)
            {
                var previousBalance = PlayerDataManager.GetPlayerData().availableTotalBalance;
                // double.Parse throws FormatException if the server sends a non-numeric balance,
                // and the header refresh below is then skipped.
                PlayerDataManager.GetPlayerData().availableTotalBalance = double.Parse(jsonData["data"]["availableBalance"].ToString());
                PlayerDataManager.GetPlayerData().mainWallet = double.Parse(jsonData["data"]["depositBalance"].ToString());
                PlayerDataManager.GetPlayerData().winWallet = double.Parse(jsonData["data"]["withdrawableBalance"].ToString());
                PlayerDataManager.GetPlayerData().bonus = double.Parse(jsonData["data"]["rummyBonusBalance"].ToString());
                PlayerDataManager.GetPlayerData().telmeNexBonus = double.Parse(jsonData["data"]["bonusBalance"].ToString());
                // Only a change in the available total triggers Save; changes confined to the
                // other wallets are not saved here.
                if (previousBalance != PlayerDataManager.GetPlayerData().availableTotalBalance)
                    PlayerDataManager.Save();
                Dictionary<string, string> property = new Dictionary<string, string>();
                property.Add("Available_Balance", PlayerDataManager.GetPlayerData().availableTotalBalance.ToString());
                property.Add("Withdrawal_Balance", PlayerDataManager.GetPlayerData().winWallet.ToString());
                property.Add("Deposit_Balance", PlayerDataManager.GetPlayerData().mainWallet.ToString());
                property.Add("Bonus_Balance", PlayerDataManager.GetPlayerData().bonus.ToString());
                property.Add("TelmeNex_Bonus_Balance", PlayerDataManager.GetPlayerData().telmeNexBonus.ToString());
                CleverTapUnity.SharedInstance.OnUserProfileUpdate(property);
            }
        }
        if (GameManager.IsGamePlayed && PlayerDataManager.GetPlayerData().GetTotalBalance() > GameManager.balanceOnResultScreen)
            ShowBalanceAdditionAnimaion();
        GameManager.IsGamePlayed = false;
        GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
    }


    /// <summary>
    /// On success it loads the carousel banner data, runs the same count-up check as the wallet
    /// path, refreshes the header and reports login success. On failure nothing happens here.
    /// </summary>
    public void FetchUserDetails()
    {
        PlayerDataManager.UpdateUserDetails((isSuccess) =>
        {
            if (isSuccess)
            {
                PlayerDataManager.GetPlayerData().GetCarouselBanner();
                if (GameManager.IsGamePlayed && PlayerDataManager.GetPlayerData().GetTotalBalance() > GameManager.balanceOnResultScreen)
                    ShowBalanceAdditionAnimaion();
                GameManager.IsGamePlayed = false;
                GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
                PlayerDataManager.OnLoginSuccess(false);
            }
        });
    }

    /// <summary>
    /// Holds the running count-up so a new one can stop it first; otherwise two counters would
    /// overwrite the same text.
    /// </summary>
    IEnumerator balanceAdditionAnimationRoutine;
    void ShowBalanceAdditionAnimaion()
    {
        if (balanceAdditionAnimationRoutine != null)
            StopCoroutine(balanceAdditionAnimationRoutine);
        // The target is truncated to whole units, so a total of 1234.75 counts up to 1234 before
        // UpdateFields writes the rounded value.
        balanceAdditionAnimationRoutine = WaitAndShowBalanceAdditionAnimaion(GetPlayerFields().balance, (long)PlayerDataManager.GetPlayerData().GetTotalBalance());
        StartCoroutine(balanceAdditionAnimationRoutine);
    }

    /// <summary>
    /// Steps a float from 0 by 0.1 while it stays at or below 1.01, which gives 11 frames over
    /// about 1.1 s. The 1.01 bound keeps the last step, because 0.1f summed ten times is slightly
    /// above 1. For 500 the text reads 0, 50, 100, up to 500. Each step punches the scale by 15%
    /// for 0.09 s, just under the step delay. At the end the header is rewritten with its normal
    /// formatted balance.
    /// </summary>
    IEnumerator WaitAndShowBalanceAdditionAnimaion(Text text, long updatedBalance)
    {
        float coinIncrementDelay = 0.1f;
        Vector3 potScale = text.transform.localScale;
        float scalePunchAnimationDuration = coinIncrementDelay * 0.9f;
        for (float i = 0; i <= 1.01f; i += coinIncrementDelay)
        {
            text.text = ((long)((double)updatedBalance * i)) + "";
            text.transform.DOPunchScale((potScale) * 0.15f, scalePunchAnimationDuration);
            yield return new WaitForSeconds(coinIncrementDelay);
        }
        GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
        yield return new WaitForEndOfFrame();
    }

    public PlayerUIFields GetPlayerFields()
    {
        return _playerFields;
    }

    #region UI BUTTON OnClick

    /// <summary>
    /// Plays a click sound for every event. Profile, RightSideMenu, Notification and AddCash check
    /// the session in the background and open their screen at once. An invalid session then stacks
    /// an error message whose Ok logs the player out.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvent)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvent)
        {
            case ClickEvents.Profile:
                WebServices.instance.CheckSessionValid((bool isValid, string errorMessage) =>
                {
                    if (!isValid)
                    {
                        ShowMessage(MessageParameters.SingleButton(errorMessage, () =>
                        {
                            Logout();
                        }, "Ok"));
                    }
                });
                LoadScreen(GameConstants.ScreenName.MainMenu.Profile);
                break;
            case ClickEvents.AddCash:
                ServerResponseData.KYCDetails kycDetails = PlayerDataManager.GetKYCDetails();
                ServerResponseData.PanDetails panDetails = kycDetails.panDetails;
                ServerResponseData.BankDetails bankDetails = kycDetails.bankDetails;
                ServerResponseData.MailDetails emailDetails = kycDetails.mailDetails;
                // AddCash is gated on KYC. It goes to SelectYourState if the PAN state is missing,
                // the PAN number is missing, or both the PAN name and the bank name are missing.
                // For example, a state and PAN number with only a bank name pass straight to
                // AddCash. The gated path skips the session check and opens AddCash from the state
                // screen's callback.
                if (string.IsNullOrEmpty(panDetails.stateOnPan) || ((string.IsNullOrEmpty(panDetails.fullNameOnPan) && string.IsNullOrEmpty(bankDetails.fullName))
                    || string.IsNullOrEmpty(panDetails.panNumber)))
                {
                    StateParameters parameters = new StateParameters(() =>
                    {
                        GameManager.instance.CheckIfAppIsUpToDate();
                        LoadScreen(GameConstants.ScreenName.MainMenu.AddCash);
                    });
                    parameters.ComingFromEvent = ClickEvents.AddCash.ToString();
                    LoadScreen(GameConstants.ScreenName.MainMenu.SelectYourState, new object[] { parameters });
                    break;
                }
                WebServices.instance.CheckSessionValid((bool isValid, string errorMessage) =>
                {
                    if (!isValid)
                    {
                        ShowMessage(MessageParameters.SingleButton(errorMessage, () =>
                        {
                            Logout();
                        }, "Ok"));
                    }
                });
                GameManager.instance.CheckIfAppIsUpToDate();
                LoadScreen(GameConstants.ScreenName.MainMenu.AddCash);
                break;
            case ClickEvents.RightSideMenu:
                WebServices.instance.CheckSessionValid((bool isValid, string errorMessage) =>
                {
                    if (!isValid)
                    {
                        ShowMessage(MessageParameters.SingleButton(errorMessage, () =>
                        {
                            Logout();
                        }, "Ok"));
                    }
                });
                GameManager.instance.CheckIfAppIsUpToDate();
                LoadScreen(GameConstants.ScreenName.MainMenu.RightSideMenu);
                break;
            case ClickEvents.Notification:
                WebServices.instance.CheckSessionValid((bool isValid, string errorMessage) =>
                {
                    if (!isValid)
                    {
                        ShowMessage(MessageParameters.SingleButton(errorMessage, () =>
                        {
                            Logout();
                        }, "Ok"));
                    }
                });
                GameManager.instance.CheckIfAppIsUpToDate();
                LoadScreen(GameConstants.ScreenName.MainMenu.Notifications);
                break;
            case ClickEvents.ReferAFriend:
                LoadScreen(GameConstants.ScreenName.MainMenu.ReferAFriend);
                break;
            case ClickEvents.MyTransactions:
                LoadScreen(GameConstants.ScreenName.MainMenu.MyTransactions);
                break;
            case ClickEvents.Banner:
                // Banner clicks are ignored until the banner list has entries.
                if (GameManager.instance.caroselBanner != null && GameManager.instance.caroselBanner.Count > 0)
                    BannerClicked(clickEvent);
                break;
        }
    }

    private void BannerClicked(ClickEvents clickEvent)
    {
        if (GameManager.instance.caroselBanner[bannerIndex]?.value.Equals("false") == true)
        {
            switch (GameManager.instance.caroselBanner[bannerIndex]?.screen)
            {
                case "Profile":
                    OnClickOnButton(ClickEvents.Profile);
                    break;
                case "AddCash":
                    OnClickOnButton(ClickEvents.AddCash);
                    break;
                case "ReferAFriend":
                    OnClickOnButton(ClickEvents.ReferAFriend);
                    break;
                case "RightSideMenu":
                    OnClickOnButton(ClickEvents.RightSideMenu);
                    break;
                case "MyTransactions":
                    OnClickOnButton(ClickEvents.MyTransactions);
                    break;
            }
        }
        else if (GameManager.instance.caroselBanner[bannerIndex]?.screen.Contains("http://") == true || GameManager.instance.caroselBanner[bannerIndex]?.screen.Contains("https://") == true)
        {
            Application.OpenURL(GameManager.instance.caroselBanner[bannerIndex]?.screen);
        }
        Dictionary<string, string> property = new Dictionary<string, string>();
        property.Add("Identity", PlayerDataManager.GetPlayerData().userId);
        property.Add("Name", PlayerDataManager.GetPlayerData().userName);
        property.Add("click_link", GameManager.instance.caroselBanner[bannerIndex]?.screen);
        CleverTapUnity.SharedInstance.LogEvent("Banner_Clicked", property);
    }

    public void ShowTournamentMessage(TournamentMessageParameters message)
    {
        LoadScreen(GameConstants.ScreenName.MainMenu.TournamentMessage, new object[] { message });
    }

    /// <summary>
    /// Messages are passed to the Message screen as the single element of its parameter array.
    /// </summary>
    public void ShowMessage(MessageParameters message)
    {
        LoadScreen(GameConstants.ScreenName.MainMenu.Message, new object[] { message });
    }

    public void DestroyScreen(GameConstants.ScreenName.MainMenu screenName)
    {
        DestroyScreen((int)screenName);
    }

    /// <summary>
    /// Every spawn also reapplies orientation for that screen. Overlays leave it unchanged; see
    /// ChangeRotationAccordingToScreen.
    /// </summary>
    public void LoadScreen(GameConstants.ScreenName.MainMenu screenName, params object[] parameters)
    {
        SpawnScreen((int)screenName, parameters);
        Debug.Log("LoadScreen ---> ChangeRotationAccordingToScreen :" + screenName);
        ChangeRotationAccordingToScreen(screenName);
    }

    public void ShowLoadingScreen(bool isShow = true)
    {
        if (isShow)
            LoadScreen(GameConstants.ScreenName.MainMenu.Loading);
        else
            DestroyScreen(GameConstants.ScreenName.MainMenu.Loading);
    }

    /// <summary>
    /// When a screen closes, the orientation of whichever screen is now on top is restored. A
    /// negative id means no screen is left and nothing changes.
    /// </summary>
    public override void OnScreenDestroyed(int screenId)
    {
        int topLayerScreenId = GetTopLayerScreenId(screenId);
        if (topLayerScreenId >= 0)
        {
            GameConstants.ScreenName.MainMenu screenName = (GameConstants.ScreenName.MainMenu)topLayerScreenId;
            Debug.Log("OnScreenDestroyed ---> ChangeRotationAccordingToScreen :" + screenName);
            ChangeRotationAccordingToScreen(screenName);
        }
    }

    /// <summary>
    /// Message and Loading overlays keep the current orientation so they don't flip the screen
    /// beneath them. Registration, KYC, SelectYourState and Wallet use portrait, and every other
    /// screen uses landscape left. Nothing changes when no CanvasScaler is assigned.
    /// </summary>
    private void ChangeRotationAccordingToScreen(GameConstants.ScreenName.MainMenu screenName)
    {
        switch (screenName)
        {
            case GameConstants.ScreenName.MainMenu.Message:
            case GameConstants.ScreenName.MainMenu.Loading:
                break;

            default:
                if (canvasScaler != null)
                {
                    ScreenOrientation screenOrientation;
                    if (screenName == GameConstants.ScreenName.MainMenu.Registration ||
                    screenName == GameConstants.ScreenName.MainMenu.KYC ||
                    screenName == GameConstants.ScreenName.MainMenu.SelectYourState ||
                    screenName == GameConstants.ScreenName.MainMenu.Wallet)
                    {
                        screenOrientation = ScreenOrientation.Portrait;
                    }
                    else
                    {
                        screenOrientation = ScreenOrientation.LandscapeLeft;
                    }
                    ChangeOrientation(screenOrientation);
                }
                break;
        }
    }

    void ChangeOrientation(ScreenOrientation currentOrientationToBeSet)
    {
        StartCoroutine(ChangeOrientationRoutine(currentOrientationToBeSet));
    }

    /// <summary>
    /// Switches the scaler's match value and reference resolution first, then shows the cover
    /// object for 0.1 s and rotates. The cover is removed 0.2 s later, about 0.3 s in total.
    /// Portrait is not applied while a game scene is open, though the scaler has already switched;
    /// landscape is always applied.
    /// </summary>
    IEnumerator ChangeOrientationRoutine(ScreenOrientation currentOrientationToBeSet)
    {
        if (currentOrientationToBeSet == ScreenOrientation.Portrait ||
            currentOrientationToBeSet == ScreenOrientation.PortraitUpsideDown)
        {
            canvasScaler.matchWidthOrHeight = ResolutionDetails.VERTICAL_CANVAS_SCALER_VALUE;
            canvasScaler.referenceResolution = ResolutionDetails.VERTICAL_BASE_RESOLUTION;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = ResolutionDetails.HORIZONTAL_CANVAS_SCALER_VALUE;
            canvasScaler.referenceResolution = ResolutionDetails.HORIZONTAL_BASE_RESOLUTION;
        }

        hideGameObject.SetActive(true);//This is done so that user doesnt see rotation while changing
        yield return new WaitForSeconds(.1f);//This is done so that user doesnt see rotation while changing

        if (currentOrientationToBeSet == ScreenOrientation.Portrait ||
            currentOrientationToBeSet == ScreenOrientation.PortraitUpsideDown)
        {
            if (!GameManager.instance.IsInGameSceneOpen())
            {
                Screen.orientation = currentOrientationToBeSet;
            }
        }
        else
        {
            Screen.orientation = currentOrientationToBeSet;
        }
        Debug.Log("ChangeOrientationRoutine ---> Screen.orientation :" + currentOrientationToBeSet);
        if (hideGameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(.2f);//This is done so that user doesnt see rotation while changing
            hideGameObject.SetActive(false);//This is done so that user doesnt see rotation while changing
        }
        yield return new WaitForSeconds(0);
    }

    public void SetGameMode(GameMode gameModeToSet)
    {
        _selectedMode = gameModeToSet;
    }

    public GameMode GetSelectedMode()
    {
        return _selectedMode;
    }

    /// <summary>
    /// Clears the player's data, then opens Registration with argument 3; UpdateUserData passes 0.
    /// </summary>
    public void Logout()
    {
        PlayerDataManager.GetPlayerData().Logout();
        LoadScreen(GameConstants.ScreenName.MainMenu.Registration, new object[] { 3 });
    }

    #endregion

    #region CHECK PLAYERS RUNNING GAME

    public void CheckIfPreviousGameRunning()
    {
        StartCoroutine(WaitAndDownloadPendingMatchDetails());
    }

    /// <summary>
    /// Polls once a second until the device has internet and the web token is downloaded, then
    /// posts the player id. A running-game checker is built only when status is true and the first
    /// entry's playerProgress string is longer than 10 characters. One checker is built per running
    /// game in that progress.
    /// </summary>
    IEnumerator WaitAndDownloadPendingMatchDetails()
    {
        // Newtonsoft serializes this anonymous object to a JSON body with a single playerId field.
        var tokenData = new
        {
            playerId = PlayerDataManager.GetPlayerData().userId
        };
        while (Application.internetReachability == NetworkReachability.NotReachable || !WebServices.instance.IsTokenDownloaded())
        {
            yield return new WaitForSeconds(1f);
        }

        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.GetPlayerProgress)
            .SetRequestData(JsonConvert.SerializeObject(tokenData))
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack((responseData) =>
            {
                if (String.IsNullOrEmpty(responseData.errorMessage) && !string.IsNullOrEmpty(responseData.response))
                {
                    JsonData response = JsonMapper.ToObject(responseData.response);
                    Debug.Log("GetPlayerProgress :-- " + responseData.response);
                    // Reads data[0] directly, so the response must hold at least one array
                    // element.
                    if (response["status"].Equals(true) && response["data"][0]["playerProgress"] != null &&
                        response["data"][0]["playerProgress"].ToString().Length > 10)
                    {
                        JsonData parsedData = JsonMapper.ToObject(UtilityScript.ConvertToJsonString(response["data"][0]["playerProgress"].ToString()));

                        List<GameData.SerializableData> allRunningGames = Newtonsoft.Json
                            .JsonConvert.DeserializeObject<List<GameData.SerializableData>>(parsedData["runningGames"].ToJson());
                        for (int i = 0; i < allRunningGames.Count; i++)
                        {
                            GameObject g = new GameObject("Socket_Check_Running_Game_" + allRunningGames[i].roomData.GetRoomName());
                            CheckPreviousRunningGames runningGames = g.AddComponent<CheckPreviousRunningGames>();
                            // Each checker is parented to GameManager's transform, not to this
                            // menu, and named after its room.
                            g.transform.parent = GameManager.instance.transform;
                            runningGames.CheckIfGameRunnig(allRunningGames[i]);
                        }
                    }
                }
            }));

        yield return new WaitForEndOfFrame();
    }
    #endregion
}
