/*
 * Drives the private table screen, which switches between child views for creating or joining a
 * room, entering a room code, room details and a message box. ShowScreen activates the matching
 * ChildScreens entry, and UpdateScreens fills it from tableParameters and currentRoomCode. Room
 * requests go out through LobbySocketController with the loading screen shown: createPrivateRoom
 * from Start for a creator, and getPrivateRoomDetails from Submit. OnRoomDetailsFound takes a
 * socket reply, stores the room code and room data, and opens the details view. Submitting on the
 * details view calls JoinRoom, which checks the wallet balance before leaving the menu to start
 * the game.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class PrivateTableUiManager : ClickListner
{
    /// <summary>
    /// Set in Awake and holds the most recently awakened instance.
    /// </summary>
    public static PrivateTableUiManager instance;

    /// <summary>
    /// Inspector mapping from each PrivateTableScreenName to the object that ShowScreen toggles.
    /// </summary>
    [SerializeField] List<ChildScreens> childScreens = new List<ChildScreens>();
    [SerializeField] InputField roomCodeInputField;
    [SerializeField] Text roomCode;
    [SerializeField] Text gameType;
    [SerializeField] Text playersCount;
    [SerializeField] Text entry;
    /// <summary>
    /// The view shown last; Back and Submit branch on it.
    /// </summary>
    private PrivateTableScreenName currentScreen;
    [SerializeField] GameObject loadingScreen;
    /// <summary>
    /// Code of the room from the last successful reply, empty until then; it is shown, shared and
    /// passed to StartNewGame.
    /// </summary>
    string currentRoomCode = "";
    private PrivateTableParameters tableParameters;
    bool isCameraPermissionGiven;
    void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        // Pending private table requests are flushed when this screen goes away.
        LobbySocketController.instance.FlushPrivateTableRequests();
    }
    void Start()
    {
        isCameraPermissionGiven = false;
        if (TryGetComponent(out ParametersHolder parametersHolder))
        {
            var screenParameters = parametersHolder.GetParameters();
            if (screenParameters.parameters.Length > 0)
            {
                tableParameters = (PrivateTableParameters)screenParameters.parameters[0];
                // A creator who arrives on RoomDetails with room data has the room created on the
                // server first. No child view is activated here, and the loading screen stays up
                // until ToggleLoadingScreen(false), which OnRoomDetailsFound calls.
                if (tableParameters.screenName == PrivateTableScreenName.RoomDetails && tableParameters.isRoomCreator && tableParameters.roomData != null)
                {
                    ToggleLoadingScreen(true);
                    // Payload fields: room id, player count, point value or entry, and the current
                    // user id.
                    var param = new
                    {
                        roomId = tableParameters.roomData.roomId,
                        playersCount = tableParameters.roomData.GetPlayersCount(),
                        pointOrEntry = tableParameters.roomData.GetPointOrEntry(),
                        userId = PlayerDataManager.GetPlayerData().userId
                    };
                    LobbySocketController.instance.SendPrivateTableRequest("createPrivateRoom", JsonConvert.SerializeObject(param));
                    return;
                }
                // Any other parameters, or none at all, open CreateOrJoin.
                ShowScreen(PrivateTableScreenName.CreateOrJoin);
            }
            else
                ShowScreen(PrivateTableScreenName.CreateOrJoin);
        }
        else
            ShowScreen(PrivateTableScreenName.CreateOrJoin);

    }

    void ToggleLoadingScreen(bool isShow)
    {
        loadingScreen.SetActive(isShow);
    }

    public void ShowScreen(PrivateTableScreenName screenName)
    {
        for (int i = 0; i < childScreens.Count; i++)
        {
            // Each entry whose name matches is shown and all others are hidden; if nothing
            // matches, every child view is hidden.
            childScreens[i].screenObject.SetActive(childScreens[i].screenName == screenName);
        }
        currentScreen = screenName;
        UpdateScreens(screenName);
    }

    void UpdateScreens(PrivateTableScreenName screenName)
    {
        switch (screenName)
        {
            case PrivateTableScreenName.JoinRoom:
                // Going back to JoinRoom refills the input with the last found code.
                roomCodeInputField.text = currentRoomCode;
                break;
            case PrivateTableScreenName.RoomDetails:
                if (tableParameters != null && tableParameters.roomData != null)
                {
                    roomCode.text = currentRoomCode;
                    gameType.text = tableParameters.roomData.GetRoomName();
                    playersCount.text = tableParameters.roomData.GetPlayersCount() + "";
                    // Point games show the point value and the minimum entry, while other types
                    // show only the entry fee, rounded by UtilityScript.GetRound.
                    if (tableParameters.roomData.type == GameType.Point)
                        entry.text = "Point Value : " + UtilityScript.GetRound(tableParameters.roomData.GetPointOrEntry()) + "    Min Entry : " + tableParameters.roomData.GetEntryAmount();
                    else
                        entry.text = "Entry Fee : " + UtilityScript.GetRound(tableParameters.roomData.GetEntryAmount());

                    // Any table name that contains "video" in any letter case asks for camera and
                    // microphone access.
                    if (tableParameters.roomData.GetTableName().ToLower().Contains("video"))
                    {
                        StartCoroutine(RequestPermission());
                    }
                }
                break;
        }
    }

    IEnumerator RequestPermission()
    {
        // Each permission is requested only when not already granted: camera first, then
        // microphone after 0.1 s.
        if (!Permission.HasUserAuthorizedPermission(Permission.Camera))
        {
            Permission.RequestUserPermission(Permission.Camera);
        }
        yield return new WaitForSeconds(0.1f);
        if (!Permission.HasUserAuthorizedPermission(Permission.Microphone))
        {
            Permission.RequestUserPermission(Permission.Microphone);
        }
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                if (currentScreen == PrivateTableScreenName.CreateOrJoin)
                {
                    if (LobbyUIManager.instance != null)
                    {
                        // One click sound is skipped before CashGame is forwarded to the lobby,
                        // since this handler has already played one.
                        SoundController.IgnoreClickSound(1);
                        LobbyUIManager.instance.OnClickOnButton(ClickEvents.CashGame);
                    }
                    // The screen is destroyed whether or not a lobby exists.
                    MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.PrivateTable);
                }
                else if (currentScreen == PrivateTableScreenName.RoomDetails)
                {
                    // From the details view a creator goes back to CreateOrJoin, and a joiner goes
                    // back to JoinRoom, where the code is refilled.
                    if (tableParameters != null && tableParameters.isRoomCreator)
                    {
                        ShowScreen(PrivateTableScreenName.CreateOrJoin);
                    }
                    else
                    {
                        ShowScreen(PrivateTableScreenName.JoinRoom);
                    }
                }
                else
                    ShowScreen(PrivateTableScreenName.CreateOrJoin);
                break;
            case ClickEvents.CreateRoom:
                print(" The user authorized use of the camera.");
                // Create Room only opens the message box; MessageOk then closes the whole screen.
                ShowScreen(PrivateTableScreenName.MessageBox);
                break;
            case ClickEvents.JoinRoom:
                print(" The user authorized use of the camera.");
                ShowScreen(PrivateTableScreenName.JoinRoom);
                break;
            case ClickEvents.Submit:
                if (currentScreen == PrivateTableScreenName.JoinRoom)
                {
                    if (!string.IsNullOrEmpty(roomCodeInputField.text))
                    {
                        ToggleLoadingScreen(true);
                        // The entered text is sent as tableId, and the loading screen stays up
                        // until a reply is handled.
                        var param = new { tableId = roomCodeInputField.text };
                        LobbySocketController.instance.SendPrivateTableRequest("getPrivateRoomDetails", JsonConvert.SerializeObject(param));
                    }
                    else
                    {
                        MainMenuController.instance.ShowMessage(new MessageParameters("Please enter room code"));
                    }
                }
                else if (currentScreen == PrivateTableScreenName.RoomDetails)
                {
                    JoinRoom();
                }
                break;
            case ClickEvents.Share:
                {
                    // The shared text ends with currentRoomCode, which is empty until a room reply
                    // has set it.
                    string shareText = "I want to play TelmeNex rummy with you, Please install it from https://share.example/apptest open private table and join me room code is " + currentRoomCode;
                    NativeFunctionalityIntegration.SharedInstance.ShareText(shareText);
                    break;
                }
            case ClickEvents.MessageOk:
                {
                    MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.PrivateTable);
                    break;
                }
        }
    }

    private void JoinRoom()
    {
        // Needs room data, from the parameters or OnRoomDetailsFound, and a code, which only
        // OnRoomDetailsFound sets.
        if (tableParameters == null || tableParameters.roomData == null || string.IsNullOrEmpty(currentRoomCode))
        {
            Debug.LogError("NullReferrence Exception found");
            return;
        }

        // The total balance is compared with the entry amount: a balance of 50 against an entry of
        // 100 shows the recharge prompt, whose ADD CASH button opens AddCash.
        if (PlayerDataManager.GetPlayerData().GetTotalBalance() < tableParameters.roomData.GetEntryAmount())
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Recharge your wallet now to play.", () =>
            {
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.AddCash);
            },
            "ADD CASH"));
        }
        else
        {
            if (MainMenuController.instance != null)
            {
                // The menu scene is torn down before the game starts.
                MainMenuController.instance.DestroyScene();
            }
            // The room object is marked as a private table game and then handed to StartNewGame
            // along with the code.
            tableParameters.roomData.gameMode = GameMode.PrivateTable;
            SceneManager.instance.StartNewGame(tableParameters.roomData, currentRoomCode);
        }
    }

    public void OnRoomDetailsFound(string socketResponse)
    {
        ToggleLoadingScreen(false);
        var jsonResponse = LitJson.JsonMapper.ToObject(socketResponse);
        // The reply is a JSON array and only its first element is read; it counts as found when
        // success parses to 1 and result is present.
        if (int.Parse(jsonResponse[0]["success"].ToString()) == 1 && jsonResponse[0]["result"] != null)
        {
            string roomId = jsonResponse[0]["result"]["roomId"].ToString();
            currentRoomCode = jsonResponse[0]["result"]["tableId"].ToString();
            if (tableParameters == null)
                tableParameters = new PrivateTableParameters();
            // roomId arrives as text and is parsed to a long to look the room up in GameManager,
            // e.g. "12" finds the room with id 12.
            tableParameters.roomData = GameManager.instance.GetRoomById(long.Parse(roomId));
            ShowScreen(PrivateTableScreenName.RoomDetails);
        }
        else
            MainMenuController.instance.ShowMessage(new MessageParameters(jsonResponse[0]["message"].ToString()));
    }

    [System.Serializable]
    public class ChildScreens
    {
        public PrivateTableScreenName screenName;
        public GameObject screenObject;
    }

    /// <summary>
    /// Names of the child views; ChildScreens maps each one to its object.
    /// </summary>
    [System.Serializable]
    public enum PrivateTableScreenName
    {
        CreateOrJoin,
        JoinRoom,
        RoomDetails,
        MessageBox
    }
}
