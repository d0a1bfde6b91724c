/*
 * Runs the game lobby screen: it lists the rooms held by GameManager as rows under a container,
 * filters them by mode, game type and filter settings, shows live player counts, and starts a game
 * when a row's Play button is pressed. Start waits for the room list, shows Point rooms, then
 * polls the socket controller every three seconds for player counts. Clicks reach OnClickOnButton,
 * whose game-type and mode cases lead to ShowRooms. ShowRooms rebuilds the rows and records each
 * in spawnedRoomData, and count answers use those records to reach the row images. Play passes
 * through a details check and a coroutine that checks balance, app settings and session before
 * handing the room to SceneManager or the private table screen.
 */
using Facebook.Unity;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inherits button dispatch from ClickListner. OnClickOnButton and OnClickOnBack are the
/// overridable entry points, and the static instance lets other screens reach the live lobby.
/// </summary>
public class LobbyUIManager : ClickListner
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened lobby.
    /// </summary>
    public static LobbyUIManager instance;
    /// <summary>
    /// Filled in Start from a ParametersHolder on the same object when it has parameters; otherwise
    /// it stays null and GetInstance returns null.
    /// </summary>
    private GameInstance _gameInstances;

    #region Serialized Fields
    [SerializeField] private Transform container;
    [SerializeField] private Text _totalOnlinePlayersCountText;
    [SerializeField] private ModeButtons _buttons;
    [SerializeField] private HeadingTexts _headingText;
    [SerializeField] private Modes _modes;
    [SerializeField] private GameObject _loadingScreen;
    [SerializeField] private FilterUiManager _filters;
    #endregion

    #region Private Fields
    /// <summary>
    /// Row prefab. UpdateDetails can set it with isInGameRooms true; otherwise Start replaces it
    /// with the main menu room prefab.
    /// </summary>
    private GameObject roomPrefab;
    private bool isInGameRooms;
    [SerializeField] private List<RoomData> roomsData = new List<RoomData>();
    private GameMode _selectedMode = GameMode.Cash;
    private GameType _currentGameType;
    private LobbyFilterParameters _lobbyFilterParameters = new LobbyFilterParameters();
    /// <summary>
    /// In private-table mode, ShowRooms adds the logos of rows whose title contains "Video", and
    /// ShowVideoImage switches them on.
    /// </summary>
    public List<GameObject> videoObjects;
    bool isRefreshed = true;
    public bool isValue = false;
    private TournamentParameters tournamentParameters;
    #endregion

    #region Spawned Rooms Data
    /// <summary>
    /// One entry per spawned row, in spawn order. ClearContainer clears it together with the rows,
    /// so count updates never reach destroyed rows.
    /// </summary>
    List<SpawnRoomsData> spawnedRoomData = new List<SpawnRoomsData>();
    public class SpawnRoomsData
    {
        public GameObject parentRoom;
        public Image image;
        public string roomId;
        public Text entryFeeText;
        public Text winningAmountText;
        /// <summary>
        /// Index of the room in the sorted, filtered list that ShowRooms walked, with skipped
        /// tables counted too; used to restore the row's sibling order.
        /// </summary>
        public int position;
        public Transform transform;
        RoomData room;
        public SpawnRoomsData()
        {
        }
        public SpawnRoomsData(GameObject m_parentRoom, Image m_image, string m_roomId, Text m_entryFee, Text m_winningAmount, RoomData m_room, Transform m_trans, int pos)
        {
            parentRoom = m_parentRoom;
            position = pos;
            transform = m_trans;
            entryFeeText = m_entryFee;
            winningAmountText = m_winningAmount;
            image = m_image;
            roomId = m_roomId;
            room = m_room;
        }
        /// <summary>
        /// Repeats the text formatting ShowRooms applies at spawn time, so changing one without the
        /// other makes refreshed rows differ from new ones. Example: a Point room in cash mode
        /// shows its point value in the fee column and its entry amount, with a rupee sign, in the
        /// prize column, which HeadingTexts labels "Min Entry".
        /// </summary>
        public void UpdateEntryAmount(GameType gameType, GameMode gameMode)
        {
            if(gameMode == GameMode.Practice)
            {
                winningAmountText.text = "Free";
                if (gameType == GameType.Point)
                {
                    entryFeeText.text = UtilityScript.GetRound(room.GetPointOrEntry());
                }
                else
                {
                    entryFeeText.text = "Free";
                }
            }
            else
            {
                if (gameType == GameType.Point)
                {
                    entryFeeText.text = UtilityScript.GetRound(room.GetPointOrEntry());
                    winningAmountText.text = "₹" + UtilityScript.GetRound(room.GetEntryAmount());
                }
                else
                {
                    entryFeeText.text = "₹" + UtilityScript.GetRound(room.GetEntryAmount());
                    winningAmountText.text = "₹" + room.GetWinningAmount();
                }
            }
        }
    }
    #endregion

    #region UpdateDetails
    /// <summary>
    /// Takes effect on the prefab only if called before Start runs, because Start replaces
    /// roomPrefab unless isInGame is true. With isInGame true, ShowRooms records rows without the
    /// active-player image.
    /// </summary>
    public void UpdateDetails(GameObject prefab, bool isInGame)
    {
        isInGameRooms = isInGame;
        roomPrefab = prefab;
    }
    #endregion

    #region Awake
    private void Awake()
    {
        instance = this;
    }
    #endregion

    #region Start

    /// <summary>
    /// Steps run in order: loading screen on, Modes ensured, prefab chosen, then button icons
    /// cached by LoadData, which ActivateButton needs. Rooms are then shown now or after download,
    /// followed by tournament or cash mode, filters and player-count polling.
    /// </summary>
    public void Start()
    {
        GameManager.instance.ShowPopupPromotion();
        tournamentParameters = MainMenuController.instance.tournamentParameters;
        ToggleLoadingScreen(true);
        if (_modes == null)
        {
            _modes = new Modes();
        }

        if(isInGameRooms == false)
        {
            roomPrefab = PrefabsContainer.Prefabs.mainMenu.ChildPrefab.room;
        }

        _buttons.LoadData();
        ParametersHolder parametersHolder;
        if (TryGetComponent(out parametersHolder) && parametersHolder.GetParameters() != null)
        {
            _gameInstances = parametersHolder.GetParameters()._gameInstances;
        }

        roomsData = GameManager.instance.GetDownloadedRooms();

        // If GameManager already holds rooms they are shown at once; otherwise the coroutine polls
        // until they arrive.
        if (roomsData.Count > 0)
        {
            ToggleLoadingScreen(false);
            ShowRooms(ClickEvents.Points, GameType.Point);
        }
        else
        {
            StartCoroutine(WaitForRoomsToDownload());
        }

        // A pending tournament request from MainMenuController opens the tournament panel instead
        // of cash mode. Clearing it afterwards means it is acted on only once.
        if (tournamentParameters != null)
        {
            OnClickOnButton(ClickEvents.Tournament);
            if(!string.IsNullOrEmpty(tournamentParameters.popUpMessage))
                MainMenuController.instance.ShowTournamentMessage(TournamentMessageParameters.SingleButtonWithDesc("Message", tournamentParameters.popUpMessage, () => {}));
            MainMenuController.instance.tournamentParameters = null;
        }
        else
        {
            _selectedMode = GameMode.Cash;
            _modes.ChangeMode(GameMode.Cash);
        }

        // Filters start on the Point type, report changes through OnFilterValueUpdated and begin
        // closed.
        if (_filters != null)
        {
            _filters.OnScreenChanged(GameType.Point);
            _filters.SetCallBackMethod(OnFilterValueUpdated);
            _filters.CloseScreen();
        }

        if (MainMenuSocketController.instance != null)
        {
            if (_totalOnlinePlayersCountText != null)
            {
                // Shows the last count that OnOnlinePlayersCountFound saved in PlayerPrefs until
                // the first fresh answer arrives. With nothing saved, GetFloat returns 0.
                GameManager.currentOnlinePlayers = (long)PlayerPrefs.GetFloat("OnlinePlayer");
                _totalOnlinePlayersCountText.text = GameManager.currentOnlinePlayers.ToString();
            }
            MainMenuSocketController.instance.SetCallBack(OnOnlinePlayersCountFound);
            // Invoked by name, so renaming UpdateOnlinePlayersCount stops the repeat without a
            // compile error. The first request goes out after 0.1 s and then every 3 s; answers
            // come back through the callback registered above.
            InvokeRepeating("UpdateOnlinePlayersCount", 0.1f, 3.0f);
        }
    }

    private void UpdateScreen()
    {
    }

    private void ToggleLoadingScreen(bool isShow)
    {
        if (_loadingScreen != null)
        {
            _loadingScreen.SetActive(isShow);
        }
    }

    /// <summary>
    /// Waits one frame, then checks every 0.2 s, treating a null or empty list as not ready. It has
    /// no time limit, so the loading screen stays up until rooms arrive.
    /// </summary>
    IEnumerator WaitForRoomsToDownload()
    {
        yield return new WaitForEndOfFrame();
        while (GameManager.instance.GetDownloadedRooms() == null || GameManager.instance.GetDownloadedRooms().Count <= 0)
        {
            yield return new WaitForSeconds(0.2f);
        }
        ToggleLoadingScreen(false);
        roomsData = GameManager.instance.GetDownloadedRooms();
        ShowRooms(ClickEvents.Points, GameType.Point);
    }

    #endregion

    #region Update Online Players Count

    private void UpdateOnlinePlayersCount()
    {
        if (MainMenuSocketController.instance != null)
        {
            MainMenuSocketController.instance.GetUpdatedOnlinePlayersCount();
        }
    }

    /// <summary>
    /// Reads the first element of a JSON array. Room activity is updated first, whether or not a
    /// total text exists. The total is allPlayers plus randomCount when present: allPlayers 120 and
    /// randomCount 30 show and store 150. Without allPlayers or without the text, the total is left
    /// as it was.
    /// </summary>
    private void OnOnlinePlayersCountFound(string responseData)
    {        
        var data = JsonMapper.ToObject(responseData);
        ShowRoomBasedOnlinePlayer(data);
        isRefreshed = false;
        long count = 0;
        if (data[0].ContainsKey("allPlayers") && _totalOnlinePlayersCountText != null)
        {
            var allPlayers = long.Parse(data[0]["allPlayers"].ToString());
            count = allPlayers;
            if (data[0].ContainsKey("randomCount"))
            {
                var randomPlayers = long.Parse(data[0]["randomCount"].ToString());
                count = allPlayers + randomPlayers;
            }
            // Stored as a float because PlayerPrefs has no long setter; Start reads it back and
            // casts it to long.
            PlayerPrefs.SetFloat("OnlinePlayer", count);
            GameManager.currentOnlinePlayers = count;
            _totalOnlinePlayersCountText.text = count.ToString();
        }
    }
    #endregion
    /// <summary>
    /// For each spawned row whose room id appears under inRoomPlayers, the image turns on when that
    /// room's count is above zero. Rows not listed are turned off and moved back to their recorded
    /// position. Rows spawned without an image (the in-game list) are skipped in both cases.
    /// </summary>
    public void ShowRoomBasedOnlinePlayer(JsonData data)
    {
        // The key list and the positional value read below follow the same object order, so the
        // j-th key and the j-th value belong to the same room.
        List<string> roomIds = data[0]["inRoomPlayers"].Keys.ToList();

        for (int i = 0; i < spawnedRoomData.Count; i++)
        {
            if (GameConstants.IsShowActivePlayersOnRooms)
            {
                bool found = false;
                for (int j = 0; j < roomIds.Count; j++)
                {
                    if (roomIds[j] == spawnedRoomData[i].roomId)
                    {
                        found = true;
                        if (spawnedRoomData[i].image != null)
                        {
                            // The image is on while the listed room has players and off once its
                            // count drops to zero.
                            if (int.Parse(data[0]["inRoomPlayers"][j].ToString()) > 0)
                            {
                                spawnedRoomData[i].image.enabled = true;
                            }
                            else
                            {
                                spawnedRoomData[i].image.enabled = false;
                            }
                        }
                        break;
                    }
                }

                if (!found)
                {
                    if (spawnedRoomData[i].image != null)
                    {
                        spawnedRoomData[i].image.enabled = false;
                        // Example: a row recorded at position 2 is moved back to sibling index 2
                        // under the container.
                        spawnedRoomData[i].transform.SetSiblingIndex(spawnedRoomData[i].position);
                    }
                }
            }
            else
            {
                // With active-player display turned off, the parent and image are hidden; rooms
                // spawned with null references (the in-game case) have none to hide.
                if (spawnedRoomData[i].image != null)
                {
                    spawnedRoomData[i].parentRoom.SetActive(false);
                    spawnedRoomData[i].image.enabled = false;
                }
            }
        }
    }
    public GameInstance GetInstance()
    {
        return _gameInstances;
    }

    public GameMode GetSelectedMode()
    {
        return _selectedMode;
    }

    #region UI MANANGEMENT

    #region Filters Methods

    /// <summary>
    /// Called by FilterUiManager after a change; copies its parameters and rebuilds the current
    /// type's rows with them.
    /// </summary>
    public void OnFilterValueUpdated()
    {
        if (_filters != null)
        {
            _lobbyFilterParameters = _filters.GetFilterParameters();
            UpdateCurrentRoomList();
        }
    }

    #endregion

    public void LoginWithApple()
    {
        SocialAuth.instance.Login();
    }

    /// <summary>
    /// Any open tournament panel is destroyed first, so switching tab or mode closes it. The
    /// Tournament case then creates a fresh panel on each click.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        if (TournamentUiManager.Instance() != null)
        {
            Destroy(TournamentUiManager.Instance().gameObject);
        }

        switch (clickEvents)
        {
            case ClickEvents.Points:
                ShowRooms(clickEvents, GameType.Point); 
                break;
            case ClickEvents.Pool:
                ShowRooms(clickEvents, GameType.Pool);
                break;
            case ClickEvents.Deal:
                ShowRooms(clickEvents, GameType.Deal);
                break;
            case ClickEvents.HowToPlay:
                _buttons.ActivateButton(clickEvents);
                HowToPlayClicked();
                break;
            case ClickEvents.Filter:
                if (_filters != null)
                {
                    _filters.ActivateScreen();
                }
                break;
            case ClickEvents.CashGame:
                // Mode cases act only on an actual change, so pressing the active mode does not
                // rebuild rows. ShowRooms gets the current game type, so the tab stays the same
                // while the room category filter changes.
                if (_selectedMode != GameMode.Cash)
                {
                    _selectedMode = GameMode.Cash;
                    _modes.ChangeMode(GameMode.Cash);
                    ShowRooms(clickEvents, _currentGameType);
                    HideVideoImage();
                }
                break;
            case ClickEvents.Practice:
                if (_selectedMode != GameMode.Practice)
                {
                    _selectedMode = GameMode.Practice;
                    _modes.ChangeMode(GameMode.Practice);
                    ShowRooms(clickEvents, _currentGameType);
                    HideVideoImage();
                }
                break;
            case ClickEvents.PrivateTable:
                if (_selectedMode != GameMode.PrivateTable)
                {
                    _selectedMode = GameMode.PrivateTable;
                    _modes.ChangeMode(GameMode.PrivateTable);
                    ShowRooms(clickEvents, _currentGameType);
                    // Must follow ShowRooms, since that rebuild is what collects the video logos
                    // of the private rows.
                    ShowVideoImage();
                    var data = new PrivateTableParameters();
                    MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.PrivateTable, data);
                }
                break;
            case ClickEvents.Tournament:
                _selectedMode = GameMode.Tournament;
                _modes.ChangeMode(GameMode.Tournament);
                Instantiate(PrefabsContainer.Prefabs.mainMenu.ChildPrefab.tournamentPanel, gameObject.transform);
                break;
            case ClickEvents.Back:
                OnClickOnBack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Logs an analytics event with the player's id and name, then starts the first Point room with
    /// TutorialState set to 1. With no Point room, only the event is logged.
    /// </summary>
    public void HowToPlayClicked()
    {
        Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
        eventAttributes.Add("Identity", PlayerDataManager.GetPlayerData().userId);
        eventAttributes.Add("Name", PlayerDataManager.GetPlayerData().userName);
        eventAttributes.Add("How_To_Play", "Clicked");
        CleverTapUnity.SharedInstance.LogEvent("How_To_Play", eventAttributes);

        RoomData data = roomsData.Where(o => o.type == GameType.Point).FirstOrDefault();
        if (data != null)
        {
            if (MainMenuController.instance != null)
            {
                MainMenuController.instance.DestroyScene();
            }
            GameManager.TutorialState = 1;
            SceneManager.instance.StartNewGame(data);
        }
    }
    /// <summary>
    /// Uses the first Point room as the table template, seats six and stamps the current mode on
    /// it. The tournament id is written into GameManager's tournament data even when no Point room
    /// exists and nothing starts.
    /// </summary>
    public void TournamentTakeSeat(string tournamentId)
    {
        RoomData data = roomsData.Where(o => o.type == GameType.Point).FirstOrDefault();
        TourData tourData = GameManager.instance.GetTournamentData();
        tourData.tournamentId = tournamentId;
        if (data != null)
        {
            data.players = 6;
            if (MainMenuController.instance != null)
            {
                MainMenuController.instance.DestroyScene();
            }
            data.gameMode = _selectedMode;
            SceneManager.instance.StartNewTournament(data, tourData);
        }
    }

    /// <summary>
    /// Turns on the video logos gathered by ShowRooms; null entries from destroyed rows are
    /// skipped.
    /// </summary>
    public void ShowVideoImage()
    {
        if (videoObjects.Count > 0)
        {
            foreach (GameObject video in videoObjects)
            {
                if (video != null)
                {
                    video.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Only empties the reference list, so the next private-table rebuild starts fresh. The logo
    /// objects are not touched here, and rows spawned later start with their logo off.
    /// </summary>
    public void HideVideoImage()
    {
        if (videoObjects != null && videoObjects.Count > 0)
        {
            videoObjects.Clear();
        }
    }

    public void OnClickOnBackButton()
    {
        OnClickOnBack();
    }

    /// <summary>
    /// Yes closes the application; No just dismisses the message.
    /// </summary>
    public virtual void OnClickOnBack()
    {
        MainMenuController.instance.ShowMessage(new MessageParameters("Are you sure you want to exit?", () =>
        {
            GameManager.instance.CloseApplication();
        }, () => {
        }, "Yes", "No"));
    }

    /// <summary>
    /// Rebuilds with the current game type only, without changing the tab highlight or heading, for
    /// example after a filter change.
    /// </summary>
    public void UpdateCurrentRoomList()
    {
        var roomsToShow = roomsData.Where(o => o.type == _currentGameType).ToList();
        ShowRooms(roomsToShow, _currentGameType);
    }

    /// <summary>
    /// The clickEvents argument does not pick the highlight; the game type does. Point and Pool
    /// light their own tab, and every other type lights Deal.
    /// </summary>
    public void ShowRooms(ClickEvents clickEvents, GameType gameType)
    {
        if (_filters != null)
        {
            _filters.OnScreenChanged(gameType);
        }
        if (gameType == GameType.Point)
        {
            _buttons.ActivateButton(ClickEvents.Points);
        }
        else if (gameType == GameType.Pool)
        {
            _buttons.ActivateButton(ClickEvents.Pool);
        }
        else
        {
            _buttons.ActivateButton(ClickEvents.Deal);
        }
        _headingText.UpdateHeading(gameType);
        _currentGameType = gameType;
        var roomsToShow = roomsData.Where(o => o.type == gameType).ToList();
        ShowRooms(roomsToShow, gameType);
    }

    /// <summary>
    /// Filters run in this order: category by mode, then player count, pool value, deal value and
    /// bet size, then the list is sorted by orderNo. A filter value of 0 or BetType.Null means that
    /// filter is off.
    /// </summary>
    public void ShowRooms(List<RoomData> roomsToShow, GameType gameType)
    {
        // Category filter: Cash and Practice drop Private rooms, PrivateTable drops Online rooms,
        // and Tournament mode keeps both.
        isRefreshed = true;
        if (_selectedMode == GameMode.Cash || _selectedMode == GameMode.Practice)
        {
            roomsToShow = roomsToShow.Where(o => o.gameCategory != GameCategory.Private).ToList();
        }
        else if (_selectedMode == GameMode.PrivateTable)
        {
            roomsToShow = roomsToShow.Where(o => o.gameCategory != GameCategory.Online).ToList();
        };
        if (_lobbyFilterParameters.playersCount > 0)
        {
            roomsToShow = roomsToShow.Where(o => o.players == _lobbyFilterParameters.playersCount).ToList();
        }
         // Pool and deal values are both matched against gameOrpoint, so with both set only rooms
         // equal to both remain. With two different values the list comes out empty.
         if(_lobbyFilterParameters.poolValue > 0)
        {
            roomsToShow = roomsToShow.Where(o => o.gameOrpoint == _lobbyFilterParameters.poolValue).ToList();
        }
        if(_lobbyFilterParameters.dealValue > 0)
        {
            roomsToShow = roomsToShow.Where(o => o.gameOrpoint == _lobbyFilterParameters.dealValue).ToList();
        }

        // Entry amounts fall into bands: below SMALL_BET is Small, SMALL_BET through MEDIUM_BET
        // inclusive is Medium, and above MEDIUM_BET is High. A room exactly at SMALL_BET counts as
        // Medium.
        if(_lobbyFilterParameters.betType != BetType.Null)
        {
            if(_lobbyFilterParameters.betType == BetType.Small)
            {
                roomsToShow = roomsToShow.Where(o => o.GetEntryAmount() < LobbyFilterParameters.SMALL_BET).ToList();
            }
            else if(_lobbyFilterParameters.betType == BetType.Medium)
            {
                roomsToShow = roomsToShow.Where(o => o.GetEntryAmount() >= LobbyFilterParameters.SMALL_BET && o.GetEntryAmount() <= LobbyFilterParameters.MEDIUM_BET).ToList();
            }
            else if (_lobbyFilterParameters.betType == BetType.High)
            {
                roomsToShow = roomsToShow.Where(o => o.GetEntryAmount() > LobbyFilterParameters.MEDIUM_BET).ToList();
            }
        }

        // OrderBy is stable, so rooms with equal orderNo keep their filtered order.
        roomsToShow = roomsToShow.OrderBy(o => o.orderNo).ToList();

        // Old rows and their records are removed before new ones are added, keeping
        // spawnedRoomData aligned with the container's children.
        ClearContainer();
        // Gives alternating stripes: showEffect flips before each spawned row, so the first row
        // keeps its image colour, the second gets alpha 0, the third keeps it, and so on. Skipped
        // tables do not flip it.
        bool showEffect = true;
        for (int i = 0; i < roomsToShow.Count; i++)
        {
            // Tables that GameManager reports as already being played are not listed. i still
            // advances, so later positions include the skipped index.
            if (GameManager.instance.IsPlayingToThisTable(roomsToShow[i]))
            { continue; }

            showEffect = !showEffect;
            var room = roomsToShow[i];
            GameObject spawnedRoom = Instantiate(roomPrefab, container);
            spawnedRoom.transform.Find("Name").GetComponent<Text>().text = room.GetRoomName();
            spawnedRoom.transform.Find("Players").GetComponent<Text>().text = room.GetPlayersCount().ToString();

            Text entryFee = spawnedRoom.transform.Find("EntryFee").GetComponent<Text>();
            Text prize = spawnedRoom.transform.Find("Prize").GetComponent<Text>();

            // Practice rows show "Free" as the prize and hide the bonus badge; Point practice
            // rooms still show their point value as the fee.
            if (_selectedMode == GameMode.Practice)
            {
                prize.text = "Free";
                if (gameType == GameType.Point)
                {
                    entryFee.text = UtilityScript.GetRound(room.GetPointOrEntry());
                }
                else
                {
                    entryFee.text = "Free";
                }
                spawnedRoom.transform.Find("Bonus").gameObject.SetActive(false);
            }
            else
            {
                if (room.bonus > 0)
                {
                    spawnedRoom.transform.Find("Bonus").gameObject.SetActive(true);
                    // For example, a bonus of 15 shows "15%" below a line break.
                    spawnedRoom.transform.Find("Bonus/Text").GetComponent<Text>().text = "\n" + room.bonus.ToString("0") + "%";
                }
                else
                {
                    spawnedRoom.transform.Find("Bonus").gameObject.SetActive(false);
                }
                if (gameType == GameType.Point)
                {
                    entryFee.text = UtilityScript.GetRound(room.GetPointOrEntry());
                    prize.text = "₹" + UtilityScript.GetRound(room.GetEntryAmount());
                }
                else
                {
                    entryFee.text = "₹" + UtilityScript.GetRound(room.GetEntryAmount());
                    prize.text = "₹" + room.GetWinningAmount();
                }
            }
            // Only main menu rows have the RoomPlayer child with the activity image. The image
            // starts disabled and stays so until a player-count answer turns it on; private-table
            // rows hide the whole child.
            if (isInGameRooms == false)
            {
                var image = spawnedRoom.transform.Find("RoomPlayer/ActivePlayerImage").GetComponent<Image>();
                image.enabled = false;

                var activePlayer = spawnedRoom.transform.Find("RoomPlayer").gameObject;
                activePlayer.SetActive(GameConstants.IsShowActivePlayersOnRooms);

                if (GetSelectedMode() == GameMode.PrivateTable)
                {
                    image.enabled = false;
                    activePlayer.SetActive(false);
                }
                spawnedRoomData.Add(new SpawnRoomsData(activePlayer, image, room.roomId, entryFee, prize, room, spawnedRoom.transform, i));
            }
            else
            {
                // In-game rows keep no parent or image, so ShowRoomBasedOnlinePlayer leaves them
                // alone.
                spawnedRoomData.Add(new SpawnRoomsData(null, null, room.roomId, entryFee, prize, room, spawnedRoom.transform, i));

            }
            if (showEffect)
            {
                Image image = spawnedRoom.GetComponent<Image>();
                image.color = UtilityScript.ChangeAlpha(image.color, 0);
            }

            if(GetSelectedMode() == GameMode.PrivateTable)
            {
                // The title check is case sensitive. Matching rows add their logo so
                // ShowVideoImage can reveal it, while the line below hides every logo at spawn.
                if (room.roomTitle.Contains("Video"))
                {
                    videoObjects.Add(spawnedRoom.transform.Find("VideoLogo").gameObject);
                }

                spawnedRoom.transform.Find("Play").GetComponentInChildren<Text>().text = "Create Now";
            }
            else
            {
                spawnedRoom.transform.Find("Play").GetComponentInChildren<Text>().text = "Play Now";
            }

            spawnedRoom.transform.Find("VideoLogo").gameObject.SetActive(false);

            // room is declared inside the loop, so each listener keeps its own room rather than
            // the last one.
            spawnedRoom.transform.Find("Play").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickOnRoom(room);
            });
        }
    }

    /// <summary>
    /// Reapplies the fee and prize texts to every recorded row for the current type and mode
    /// without rebuilding.
    /// </summary>
    private void UpdateEntryAmounts()
    {
        if(spawnedRoomData != null && spawnedRoomData.Count > 0)
        {
            for (int i = 0; i < spawnedRoomData.Count; i++)
            {
                spawnedRoomData[i].UpdateEntryAmount(_currentGameType, _selectedMode);
            }
        }
    }
    #endregion

    #region GAMEMANAGEMENT
    /// <summary>
    /// Steps run in order: a balance check (skipped in Practice), a settings request repeated until
    /// it succeeds, and a session check. The loading screen is then removed, and either the private
    /// table room screen opens or a new game starts. A force update, maintenance or an invalid
    /// session ends it before any start.
    /// </summary>
    IEnumerator CheckIfVersionUpToDateAndStartGame(RoomData roomData)
    {
        // Example: a total balance of 40 against an entry of 50 shows the recharge message and
        // stops before any request.
        if (GetSelectedMode() != GameMode.Practice && PlayerDataManager.GetPlayerData().GetTotalBalance() < roomData.GetEntryAmount())
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Recharge your wallet now to play.", () => {
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.AddCash);
            }, "ADD CASH"));
            yield break;
        }
        bool isWaitForResponse = true;
        bool isDataDownloaded = false;
        bool isAppNotUpdated = false;
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Loading);
        }
        // A response that is not valid JSON, or whose status is not true, leaves isDataDownloaded
        // false, so the request goes out again as soon as the callback returns; there is no retry
        // limit or delay.
        while (isDataDownloaded == false)
        {
            isWaitForResponse = true;
            WebServices.instance.SendWebRequest(new RequestParameters()
                .SetRequestKey(WebRequestKey.GetSettings)
                .SetMethodType(WebRequestMethod.Post)
                .SetCallBack((ResponseData responseData) =>
                {
                    if (UtilityScript.IsValidJson(responseData.response))
                    {
                        var jsonData = LitJson.JsonMapper.ToObject(responseData.response);
                        if (jsonData["status"].Equals(true))
                        {
                            // Only the first element of data is read as settings, and it also
                            // updates the global download link and fake-player flag.
                            var data = jsonData["data"][0].ToJson();
                            var jsonResponseData = Newtonsoft.Json.JsonConvert.DeserializeObject<ForceUpdateScript.SettingsResponseData>(data);

                            GameConstants.BaseURLS.APP_DOWNLOAD_LINK = jsonResponseData.GetAppDownloadLink();
                            GameConstants.IsShowFakeOnlinePlayers = jsonResponseData.isShowFakeOnlinePlayer == 1;
                            if (jsonResponseData.IsAppUpToDate() == false)
                            {
                                if (MainMenuController.instance != null)
                                {
                                    MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.ForceUpdate, jsonResponseData);
                                    isAppNotUpdated = true;
                                }
                            } 
                        
                            // Maintenance is reported only when no force update was shown, so at
                            // most one of the two appears. Both set isAppNotUpdated, which the
                            // later check uses to stop.
                            if (!isAppNotUpdated && jsonResponseData.maintenanceMode == 1)
                            {
                                if (MainMenuController.instance != null)
                                {
                                    MainMenuController.instance.ShowMessage(new MessageParameters(jsonResponseData.maintenanceeDesc, null, "Ok"));
                                    isAppNotUpdated = true;

                                }
                            }

                            isDataDownloaded = true;
                        }
                    }
                    // Cleared on every answer, valid or not, so the WaitWhile below resumes for
                    // each response.
                    isWaitForResponse = false;
                }));
            yield return new WaitWhile(() => isWaitForResponse);
        }

        bool isSessionResponseFound = false;
        bool isSessionValid = false;

        {
            // An invalid session shows the error with a button that logs out, and the flag set
            // here stops the start below.
            WebServices.instance.CheckSessionValid((bool isValid, string errorMessage) =>
            {
                isSessionValid = isValid;
                isSessionResponseFound = true;
                if (!isValid)
                {
                    MainMenuController.instance.ShowMessage(MessageParameters.SingleButton(errorMessage, () =>
                    {
                        MainMenuController.instance.Logout();
                    }));
                }
            });

            yield return new WaitUntil(() => isSessionResponseFound);

        }

        // The loading screen is removed before the stop checks, so it does not stay up when the
        // start is abandoned.
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.Loading);
        }

        if (isAppNotUpdated || isSessionValid == false)
        {
            yield break;
        }

        // Private tables open the room details screen as creator instead of starting a game here.
        if (_selectedMode == GameMode.PrivateTable && MainMenuController.instance != null)
        {
            var data = new PrivateTableParameters();
            data.screenName = PrivateTableUiManager.PrivateTableScreenName.RoomDetails;
            data.roomData = roomData;
            data.isRoomCreator = true;
            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.PrivateTable, data);
        }
        else
        {
            if (MainMenuController.instance != null)
            {
                MainMenuController.instance.DestroyScene();
            }
            // The mode is stamped onto the shared RoomData before it is handed to SceneManager.
            roomData.gameMode = _selectedMode;
            SceneManager.instance.StartNewGame(roomData);
        }

        yield return new WaitForSeconds(1);
    }
    /// <summary>
    /// In paid modes, missing details from GetKYCDetails route through the state selection screen,
    /// whose callback resumes with OnClickOnPlay. Practice goes straight to play.
    /// </summary>
    public virtual void OnClickOnRoom(RoomData roomData)
    {
        Debug.Log("Enter in click room 1 = " + _selectedMode);
        if (_selectedMode != GameMode.Practice)
        {
            Debug.Log("selected mode = " + _selectedMode);

            var panDetails = PlayerDataManager.GetKYCDetails().panDetails;
            var bankDetails = PlayerDataManager.GetKYCDetails().bankDetails;
            var mailDetails = PlayerDataManager.GetKYCDetails().mailDetails;

            // Triggers when the PAN state or PAN number is empty, or when both the PAN name and
            // the bank account name are empty; either name alone is enough.
            if (string.IsNullOrEmpty(panDetails.stateOnPan) || ((string.IsNullOrEmpty(panDetails.fullNameOnPan) && string.IsNullOrEmpty(bankDetails.fullName)) || string.IsNullOrEmpty(panDetails.panNumber)))
            {
                var data = new StateParameters(() =>
                {
                    OnClickOnPlay(roomData);
                });
                data.ComingFromEvent = "OnClickOnPlay";
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.SelectYourState, data);
            }
            else
            {
                OnClickOnPlay(roomData);
            }
        }
        else
        {

            OnClickOnPlay(roomData);
        }
    }

    private void OnClickOnPlay(RoomData roomData)
    {
        SoundController.PlaySound(SoundType.Click);
        StartCoroutine(CheckIfVersionUpToDateAndStartGame(roomData));
    }
    #endregion

    /// <summary>
    /// Clears the records along with the rows, so no record outlives its row.
    /// </summary>
    private void ClearContainer()
    {
        spawnedRoomData.Clear();
        UtilityScript.EmptyContainer(container);
    }

    #region ModeButtons
    /// <summary>
    /// Game-type tab buttons with their ActiveIcon children. LoadData caches the icons and must run
    /// before ActivateButton; the How to Play button is optional.
    /// </summary>
    [Serializable]
    public class ModeButtons
    {
        [SerializeField] public ButtonScript pointMode;
        [SerializeField] public ButtonScript poolMode;
        [SerializeField] public ButtonScript dealMode;
        [SerializeField] public ButtonScript howToPlay;

        private GameObject pointModeActiveEffect;
        private GameObject poolModeActiveEffect;
        private GameObject dealModeActiveEffect;
        private GameObject howtoPlayActiveEffect;

        public void LoadData()
        {
            pointModeActiveEffect = pointMode.transform.Find("ActiveIcon").gameObject;
            poolModeActiveEffect = poolMode.transform.Find("ActiveIcon").gameObject;
            dealModeActiveEffect = dealMode.transform.Find("ActiveIcon").gameObject;
            if (howToPlay != null)
            {
                howtoPlayActiveEffect = howToPlay.transform.Find("ActiveIcon").gameObject;

            }
        }
        /// <summary>
        /// Resets every tab to clickable with no icon, then marks the chosen one unclickable with
        /// its icon shown; any other event leaves all tabs reset. For example, Pool leaves Points,
        /// Deal and How to Play clickable.
        /// </summary>
        public void ActivateButton(ClickEvents clickEvents)
        {
            pointMode.interactable = true;
            poolMode.interactable = true;
            dealMode.interactable = true;
            if (howToPlay != null)
            {
                howToPlay.interactable = true;
                howtoPlayActiveEffect.SetActive(false);
            }

            pointModeActiveEffect.SetActive(false);
            poolModeActiveEffect.SetActive(false);
            dealModeActiveEffect.SetActive(false);
            switch (clickEvents)
            {
                case ClickEvents.Points:
                    pointMode.interactable = false;
                    pointModeActiveEffect.SetActive(true);
                    break;
                case ClickEvents.Deal:
                    dealMode.interactable = false;
                    dealModeActiveEffect.SetActive(true);
                    break;
                case ClickEvents.Pool:
                    poolMode.interactable = false;
                    poolModeActiveEffect.SetActive(true);
                    break;
                case ClickEvents.HowToPlay:
                    if (howToPlay != null)
                    {
                        howToPlay.interactable = false;
                        howtoPlayActiveEffect.SetActive(true);

                    }
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
    #region HeadingTexts
    /// <summary>
    /// The headings follow the texts ShowRooms writes. For Point, the fee column holds the point
    /// value and the prize column holds the entry amount, hence "Min Entry".
    /// </summary>
    [Serializable]
    public class HeadingTexts
    {
        public Text value;
        public Text prize;
        public void UpdateHeading(GameType gameType)
        {
            if (gameType == GameType.Point)
            {
                value.text = "Point Value";
                prize.text = "Min Entry";
            }
            else if (gameType == GameType.Pool)
            {
                value.text = "Entry Fee";
                prize.text = "Winnings";
            }
            else
            {
                value.text = "Entry Fee";
                prize.text = "Prize";
            }
        }
    }
    #endregion
    #region inGameModes
    /// <summary>
    /// Holds the visual state of the mode tabs. Start creates an empty instance if none is
    /// serialized, and with an empty instance ChangeMode does nothing.
    /// </summary>
    [Serializable]
    public class Modes
    {
        public ModeButtons[] modeButtons;
        #region CHANGE MODE
        public void ChangeMode(GameMode mode)
        {
            if (modeButtons != null && modeButtons.Length > 0)
            {
                for (int i = 0; i < modeButtons.Length; i++)
                {
                    // Each entry shows exactly one of its two effects: active if its mode matches,
                    // normal otherwise. Entries sharing a mode change together.
                    modeButtons[i].activeEffect.SetActive(modeButtons[i].gameMode == mode);
                    modeButtons[i].normalEffect.SetActive(modeButtons[i].gameMode != mode);
                }
            }
        }
        [Serializable]
        public class ModeButtons
        {
            public GameMode gameMode;
            public GameObject activeEffect;
            public GameObject normalEffect;
        }
        #endregion
    }
    #endregion
}
