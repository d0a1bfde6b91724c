using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// App-wide manager on the boot object, alive for the whole run. It opens the main menu at start
/// and keeps what outlives the menu and game scenes: the running tables, the downloaded rooms, the
/// tournament data, banners and popup, the profile picture, the session check and deep-link data.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Nested Classes

    /// <summary>
    /// The last socket table id seen per game mode, sent with the next join request of that mode.
    /// </summary>
    public class RoomIdsByMode
    {
        private Dictionary<GameMode, string> roomIds = new Dictionary<GameMode, string>();

        public void SetRoomId(GameMode gameMode, string roomId)
        {
            roomIds[gameMode] = roomId;
        }

        public string GetRoomId(GameMode gameMode)
        {
            string roomId;
            return roomIds.TryGetValue(gameMode, out roomId) ? roomId : string.Empty;
        }
    }

    /// <summary>
    /// Saved form of the running tables, the same shape as the server's player progress.
    /// </summary>
    [Serializable]
    private class RunningGamesRecord
    {
        public List<GameData.SerializableData> runningGames = new List<GameData.SerializableData>();
    }

    #endregion

    #region Fields

    public static GameManager instance;

    public static bool IsGamePlayed;
    /// <summary>
    /// 0 in normal play, 1 when the tutorial is asked for, 2 while it runs, -1 when it is finished.
    /// </summary>
    public static int TutorialState;
    public static double balanceOnResultScreen;
    public static long currentOnlinePlayers;
    public static Sprite userProfileImage;
    public static Sprite downloadedProfileImage;

    public bool IsFirstTimeLoadingMainMenu = true;
    public bool isSessionExpired;
    public RoomIdsByMode LastRoomId = new RoomIdsByMode();
    public event Action<Sprite> OnProfilePictureUpdated;

    [NonSerialized] public Sprite loginBannerSprite;
    [NonSerialized] public Sprite registrationBannerSprite;
    [NonSerialized] public List<Sprite> carouselSprites = new List<Sprite>();
    [NonSerialized] public List<LoadedData> caroselBanner;
    [NonSerialized] public LoadedData popupDetails;

    /// <summary>
    /// Shown as the player's picture while none is downloaded.
    /// </summary>
    [SerializeField] private Sprite defaultProfileImage;
    [SerializeField] private float sessionCheckInterval = 30f;

    private List<GameData> runningGames = new List<GameData>();
    private List<RoomData> downloadedRooms = new List<RoomData>();
    private TourData tourData = new TourData();
    private DeepLinkCallData deepLinkCallData;
    private Dictionary<string, Sprite> loadedImages = new Dictionary<string, Sprite>();
    private Canvas canvas;
    private IEnumerator sessionCheckRoutine;
    private bool isPopupPromotionShown;

    #endregion

    #region Awake & Start

    private void Awake()
    {
        instance = this;
        Application.deepLinkActivated += OnDeepLinkActivated;
        if (!string.IsNullOrEmpty(Application.absoluteURL))
        {
            OnDeepLinkActivated(Application.absoluteURL);
        }
    }

    private void Start()
    {
        SceneManager.instance.LoadScene((int)GameConstants.ScreenName.Scenes.MainMenu);
        CheckIfAppIsUpToDate();
        StartCoroutine(WaitForTokenAndDownloadRooms());
    }

    #endregion

    #region Running Tables

    /// <summary>
    /// Registers a table once its socket table id is known, replacing an entry with the same id.
    /// At most MAXIMUM_GAMES_ALLLOWED_AT_SAME_TIME tables are kept; the list is saved.
    /// </summary>
    public void AddGame(ref GameData gameData)
    {
        string tableId = gameData.GetSocketTableId();
        runningGames.RemoveAll(o => o.GetSocketTableId() == tableId);
        if (runningGames.Count < GameConstants.GamePlay.MAXIMUM_GAMES_ALLLOWED_AT_SAME_TIME)
        {
            runningGames.Add(gameData);
        }
        SaveRunningGames();
    }

    /// <summary>
    /// Drops a table from the running list. Only a table the player left (isRemoveFromSavedGames)
    /// is also dropped from the saved list; a table destroyed otherwise (app closing, rebuilt on
    /// reconnect) stays saved so it can be rejoined.
    /// </summary>
    public void RemoveGame(ref GameData gameData, bool isRemoveFromSavedGames)
    {
        runningGames.Remove(gameData);
        if (isRemoveFromSavedGames)
        {
            SaveRunningGames();
        }
    }

    public List<GameData> GetAllGames()
    {
        return runningGames;
    }

    public void HideAllGames()
    {
        for (int i = 0; i < runningGames.Count; i++)
        {
            SetTableVisible(runningGames[i], false);
        }
    }

    /// <summary>
    /// Shows the table with this socket table id and hides the others.
    /// </summary>
    public void SwitchTable(string tableId)
    {
        for (int i = 0; i < runningGames.Count; i++)
        {
            SetTableVisible(runningGames[i], runningGames[i].GetSocketTableId() == tableId);
        }
    }

    /// <summary>
    /// Shows another running table after one was left. Returns false when none is left, so the
    /// caller goes back to the lobby.
    /// </summary>
    public bool SwitchToOtherTable()
    {
        GameData otherGame = runningGames.FirstOrDefault(o => o.sceneObject != null);
        if (otherGame == null)
        {
            return false;
        }
        SwitchTable(otherGame.GetSocketTableId());
        return true;
    }

    /// <summary>
    /// Leaves every running table and destroys its scene (the main menu replaces them).
    /// </summary>
    public void CloseAllRunningTables()
    {
        foreach (GameData gameData in runningGames.ToList())
        {
            if (gameData.sceneObject != null)
            {
                gameData.gameInstances.InGame.inGameManager.LeaveTableAndDestroyScene();
            }
            runningGames.Remove(gameData);
        }
    }

    public bool IsInGameSceneOpen()
    {
        return FindObjectOfType<InGameManager>() != null;
    }

    public bool IsPlayingToThisTable(RoomData roomData)
    {
        return runningGames.Exists(o => o.roomData != null && o.roomData.roomId == roomData.roomId);
    }

    /// <summary>
    /// Sum of the entry amounts of the running cash and private tables (practice and tournament
    /// tables cost nothing at the table).
    /// </summary>
    public double GetTotalAmountInvestedInGame()
    {
        return runningGames.Where(o => o.roomData.gameMode == GameMode.Cash || o.roomData.gameMode == GameMode.PrivateTable)
            .Sum(o => (double)o.roomData.GetEntryAmount());
    }

    private void SetTableVisible(GameData gameData, bool isVisible)
    {
        gameData.isTableVisible = isVisible;
        if (gameData.sceneObject != null)
        {
            gameData.sceneObject.transform.localScale = isVisible ? Vector3.one : Vector3.zero;
        }
    }

    private void SaveRunningGames()
    {
        RunningGamesRecord record = new RunningGamesRecord();
        record.runningGames = runningGames.Select(o => o.GetSerializableData()).ToList();
        PlayerPrefs.SetString(GameConstants.Prefs.Keys.PreviousRunningGames.ToString(), JsonConvert.SerializeObject(record));
        PlayerPrefs.Save();
    }

    private List<GameData.SerializableData> GetSavedRunningGames()
    {
        string savedData = PlayerPrefs.GetString(GameConstants.Prefs.Keys.PreviousRunningGames.ToString());
        if (string.IsNullOrEmpty(savedData))
        {
            return new List<GameData.SerializableData>();
        }
        return JsonConvert.DeserializeObject<RunningGamesRecord>(savedData).runningGames;
    }

    #endregion

    #region Rooms & Tournament

    /// <summary>
    /// Rooms are served with the bearer token, so the download waits for it; a failed download is
    /// retried every second because the lobby waits for rooms.
    /// </summary>
    IEnumerator WaitForTokenAndDownloadRooms()
    {
        while (downloadedRooms.Count <= 0)
        {
            yield return new WaitUntil(() => WebServices.instance.IsTokenDownloaded());
            bool isWaitForResponse = true;
            WebServices.instance.SendWebRequest(new RequestParameters()
                .SetRequestKey(WebRequestKey.GetRoomDetails)
                .SetMethodType(WebRequestMethod.Post)
                .SetCallBack((responseData) =>
                {
                    if (string.IsNullOrEmpty(responseData.errorMessage))
                    {
                        JsonData jsonData = JsonMapper.ToObject(responseData.response);
                        if (jsonData["status"].Equals(true))
                        {
                            downloadedRooms = JsonConvert.DeserializeObject<List<RoomData>>(jsonData["data"].ToJson());
                        }
                    }
                    isWaitForResponse = false;
                }));
            yield return new WaitWhile(() => isWaitForResponse);
            if (downloadedRooms.Count <= 0)
            {
                yield return new WaitForSeconds(1);
            }
        }
    }

    public List<RoomData> GetDownloadedRooms()
    {
        return downloadedRooms;
    }

    public RoomData GetRoomById(long roomId)
    {
        return downloadedRooms.Find(o => o.roomId == roomId.ToString());
    }

    /// <summary>
    /// The one tournament record shared by the lobby (which sets tournamentId) and the tournament
    /// table (which fills in rounds and deals).
    /// </summary>
    public TourData GetTournamentData()
    {
        return tourData;
    }

    #endregion

    #region Card Grouping

    public void StoreCardGroupingData(List<Card> cards, string tableId)
    {
        List<CardGroupingData> records = GetCardGroupingRecords();
        records.RemoveAll(o => o.tableId == tableId);
        CardGroupingData record = new CardGroupingData();
        record.tableId = tableId;
        foreach (Card card in cards)
        {
            record.cardGroups.Add(new CardGroupingData.CardGroup()
            {
                cardID = card.GetCardData().GetServerCardObject().cardIndex,
                groupID = card.GetGroupId()
            });
        }
        records.Add(record);
        SaveCardGroupingRecords(records);
    }

    /// <summary>
    /// A fresh list each call (callers consume it), or null when nothing is stored for the table.
    /// </summary>
    public List<CardGroupingData.CardGroup> GetCardGroupingData(string tableId)
    {
        CardGroupingData record = GetCardGroupingRecords().Find(o => o.tableId == tableId);
        return record != null ? record.cardGroups : null;
    }

    /// <summary>
    /// Drops the grouping of tables that are no longer in the saved running tables.
    /// </summary>
    public void UpdateCardGroupingRecords()
    {
        List<string> savedTableIds = GetSavedRunningGames().Select(o => o._socketTableId).ToList();
        List<CardGroupingData> records = GetCardGroupingRecords();
        records.RemoveAll(o => !savedTableIds.Contains(o.tableId));
        SaveCardGroupingRecords(records);
    }

    private List<CardGroupingData> GetCardGroupingRecords()
    {
        string savedData = PlayerPrefs.GetString(GameConstants.Prefs.Keys.CardGroupingData.ToString());
        if (string.IsNullOrEmpty(savedData))
        {
            return new List<CardGroupingData>();
        }
        return JsonConvert.DeserializeObject<List<CardGroupingData>>(savedData);
    }

    private void SaveCardGroupingRecords(List<CardGroupingData> records)
    {
        PlayerPrefs.SetString(GameConstants.Prefs.Keys.CardGroupingData.ToString(), JsonConvert.SerializeObject(records));
        PlayerPrefs.Save();
    }

    #endregion

    #region Settings, Banners & Popup

    /// <summary>
    /// Downloads the server settings as the lobby's join check does: sets the global flags, keeps
    /// the banners and popup, then opens the update screen when the app is out of date, or shows
    /// the maintenance message.
    /// </summary>
    public void CheckIfAppIsUpToDate()
    {
        WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.GetSettings)
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack((responseData) =>
            {
                if (!UtilityScript.IsValidJson(responseData.response))
                {
                    return;
                }
                JsonData jsonData = JsonMapper.ToObject(responseData.response);
                if (!jsonData["status"].Equals(true))
                {
                    return;
                }
                ForceUpdateScript.SettingsResponseData settings = JsonConvert.DeserializeObject<ForceUpdateScript.SettingsResponseData>(jsonData["data"][0].ToJson());

                GameConstants.BaseURLS.APP_DOWNLOAD_LINK = settings.GetAppDownloadLink();
                GameConstants.IsShowFakeOnlinePlayers = settings.isShowFakeOnlinePlayer == 1;
                GameConstants.IsArrangeRoomsBasedOnOnlinePlayerCount = settings.arrangeRoomsBasedOnOnlinePlayerCount == 1;
                GameConstants.IsShowActivePlayersOnRooms = settings.showActivePlayersOnRooms == 1;
                GameConstants.ForceExitPopupMessage = settings.forceExitPopupMessage;
                if (settings.tournamentMasterData != null)
                {
                    GameConstants.tournamentMasterData = settings.tournamentMasterData;
                }

                popupDetails = settings.GetPopupDetails();
                LoadImage(settings.GetLoginBanner(), "LoginBannerURL", (sprite) => { loginBannerSprite = sprite; });
                LoadImage(settings.GetRegistrationBanner(), "RegistrationBannerURL", (sprite) => { registrationBannerSprite = sprite; });
                // The player's own carousel (from the user details) wins; the settings carousel is
                // used only while there is none.
                if (caroselBanner == null || caroselBanner.Count == 0)
                {
                    caroselBanner = settings.GetCarouselBanner();
                    PlayerDataManager.GetPlayerData().LoadCarouselImage();
                }

                if (MainMenuController.instance == null)
                {
                    return;
                }
                if (!settings.IsAppUpToDate())
                {
                    MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.ForceUpdate, new object[] { settings });
                }
                else if (settings.maintenanceMode == 1)
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters(settings.maintenanceeDesc, null, "Ok"));
                }
            }));
    }

    /// <summary>
    /// Shows the promotion popup over the main menu once per run, as soon as the settings have
    /// given its details and its image is loaded.
    /// </summary>
    public void ShowPopupPromotion()
    {
        if (!isPopupPromotionShown)
        {
            isPopupPromotionShown = true;
            StartCoroutine(WaitAndShowPopupPromotion());
        }
    }

    IEnumerator WaitAndShowPopupPromotion()
    {
        yield return new WaitUntil(() => popupDetails != null);
        LoadImage(popupDetails.url, "PopupURL", (sprite) =>
        {
            if (MainMenuController.instance != null && canvas != null)
            {
                Instantiate(PrefabsContainer.Prefabs.common.PopupPanel, canvas.transform).GetComponent<PopupScript>().ShowPopupImage(sprite);
            }
        });
    }

    /// <summary>
    /// Downloads an image as a sprite through WebServices; loaded sprites are kept by cacheKey and
    /// url. Nothing is called back for an empty url or a failed download.
    /// </summary>
    public void LoadImage(string url, string cacheKey, Action<Sprite> onImageLoaded)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        string key = cacheKey + "|" + url;
        Sprite loadedSprite;
        if (loadedImages.TryGetValue(key, out loadedSprite))
        {
            onImageLoaded?.Invoke(loadedSprite);
            return;
        }
        WebServices.instance.SendWebRequest(new RequestParameters().SetMethodType(WebRequestMethod.GetTexture)
            .SetURL(url).SetCallBack((responseData) =>
            {
                if (responseData.downloadedTexture == null)
                {
                    return;
                }
                Texture2D texture = responseData.downloadedTexture;
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                loadedImages[key] = sprite;
                onImageLoaded?.Invoke(sprite);
            }));
    }

    #endregion

    #region Profile Picture

    /// <summary>
    /// Keeps the downloaded (or chosen) picture; null means none, and the default picture is shown.
    /// </summary>
    public void SetDownloadedProfilePicture(Sprite sprite)
    {
        downloadedProfileImage = sprite;
        userProfileImage = sprite != null ? sprite : defaultProfileImage;
        OnProfilePictureUpdated?.Invoke(userProfileImage);
    }

    /// <summary>
    /// Forgets the picture on logout, so the next login downloads it again.
    /// </summary>
    public void FlushDownloadedUserProfileImage()
    {
        SetDownloadedProfilePicture(null);
    }

    #endregion

    #region Session Check

    /// <summary>
    /// Starts (if not running) or stops the routine that checks the session every
    /// sessionCheckInterval seconds.
    /// </summary>
    public void ToggleCheckSessionValidRoutine(bool isStart)
    {
        if (isStart && sessionCheckRoutine == null)
        {
            sessionCheckRoutine = CheckSessionValidRoutine();
            StartCoroutine(sessionCheckRoutine);
        }
        else if (!isStart && sessionCheckRoutine != null)
        {
            StopCoroutine(sessionCheckRoutine);
            sessionCheckRoutine = null;
        }
    }

    IEnumerator CheckSessionValidRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(sessionCheckInterval);
            WebServices.instance.CheckSessionValid((isValid, errorMessage) =>
            {
                if (!isValid && sessionCheckRoutine != null)
                {
                    OnSessionExpired();
                }
            });
        }
    }

    /// <summary>
    /// Reopens the main menu, which closes the tables, tells the player and logs out.
    /// </summary>
    private void OnSessionExpired()
    {
        ToggleCheckSessionValidRoutine(false);
        isSessionExpired = true;
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.DestroyScene();
        }
        SceneManager.instance.LoadScene((int)GameConstants.ScreenName.Scenes.MainMenu);
    }

    #endregion

    #region Deep Link

    /// <summary>
    /// Keeps the link's token (the app is opened with it, or it comes while running); the main menu
    /// logs in with it when it starts.
    /// </summary>
    private void OnDeepLinkActivated(string url)
    {
        string token = url.GetParamFromURL("token");
        deepLinkCallData = new DeepLinkCallData() { isLogin = !string.IsNullOrEmpty(token), token = token };
    }

    public DeepLinkCallData GetDeepLinkCallData()
    {
        return deepLinkCallData;
    }

    /// <summary>
    /// Called once the deep-link login has succeeded or failed, so later main-menu loads start normally.
    /// </summary>
    public void ResetDeepLinkCallData()
    {
        deepLinkCallData = null;
        DeepLinkCallData.isGettingUserData = false;
    }

    #endregion

    #region Utility

    /// <summary>
    /// The canvas of the scene that opened last (main menu or table); popups are spawned on it.
    /// </summary>
    public void SetCanvasDetails(Canvas canvas)
    {
        this.canvas = canvas;
    }

    /// <summary>
    /// Opens the date picker under parent at initial. The end-date picker of the transaction filter
    /// passes the start date as limitDate.
    /// </summary>
    public GameObject ShowCalender(Transform parent, DateTime initial, Action<DateTime, bool> onPicked, DateTime? limitDate = null)
    {
        return DatePicker.Show(parent, initial, onPicked, limitDate);
    }

    public void CloseApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Device type sent with logins and sign-ups: "ANDROID", "IOS", or "WEB" elsewhere.
    /// </summary>
    public string GetDeviceType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android: return "ANDROID";
            case RuntimePlatform.IPhonePlayer: return "IOS";
            default: return "WEB";
        }
    }

    #endregion
}
