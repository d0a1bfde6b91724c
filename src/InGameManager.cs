/*
 * Runs one card-table scene: it takes the GameData passed to the scene, sets up the socket
 * controller, and turns socket events from OnSocketResponseFound into table, player and screen
 * updates. Player-object events rebuild the turn order and, once a match has started, spawn one
 * PlayerScript per seat and either play the card-distribution animation or skip straight to its
 * end handler. Turn-change events refill the deck and discard piles and pass the turn through
 * OnPlayerActionEventFound. Handlers share GameData, the GameFlags instance from Flags(),
 * playerTurnOrder and currentPlayer, so later events rely on earlier ones having filled them in. A
 * turn change, for example, can only name the next player after a player object has set the turn
 * order. Leaving goes through LoadMainMenu, LeaveTableAndDestroyScene or
 * RemoveTableWithoutSendingLeaveRequest, which differ in whether a leave request is sent and in
 * how long the scene stays before it is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Facebook.Unity;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class InGameManager : MonoBehaviour
{
    /// <summary>
    /// Per-table state flags read and written by the socket handlers and the animation callbacks.
    /// [Serializable] lets Unity show and keep them on the serialized _gameFlags field.
    /// </summary>
    [Serializable]
    public class GameFlags
    {
        public bool IsResultShown;
        public bool IsCardSubmited;
        public bool IsGameAdded;
        public bool IsCardDistributionAnimationEnded;
        public bool IsShowCardDistributionAnimation;
        public bool IsGameInitialized;
        public bool IsJustReconnected;
        public bool IsTossAnimationRunningOrDone;
        public bool IsReconnectingWhileGameIsRunning;
        public bool IsOpenDeckCardValidatedAfterReconnecting;
        public bool isPlayerDropped;
        public bool IsBonusTimeExpired;
        public bool IsExitStopped;
        /// <summary>
        /// -1 means no TOSS_TIMER has arrived yet. TOSS_DATA is acted on only while this is above
        /// 0, and the toss animation plays only when it is 9 or more.
        /// </summary>
        public int currentTossCountDown = -1;
    }

    /// <summary>
    /// Public link to the scene's UI manager, socket controller and screen managers. Start copies
    /// it into GameData so that code holding only GameData can reach the same objects.
    /// </summary>
    public GameInstance _gameInstances;

    /// <summary>
    /// The serialized default is replaced in Start by the GameData that the scene was loaded with.
    /// </summary>
    [SerializeField] private GameData _gameData;
    /// <summary>
    /// Starts as an empty CardData so GetWildJoker().rank can be read before JOKER_CARD_DETAILS has
    /// set a real card.
    /// </summary>
    [SerializeField] private CardData _wildJokerCard = new CardData();
    /// <summary>
    /// User IDs in the order the latest player object listed them. OnTurnChangeDataFound turns
    /// currentTurnIndex into a user through this list, and MATCH_MAKING_COUNT_DOWN uses its size to
    /// decide whether an opponent was found.
    /// </summary>
    List<string> playerTurnOrder = new List<string>();
    /// <summary>
    /// Player holding the turn. Only OnPlayerActionEventFound assigns it, and
    /// PLAYER_TURN_COUNT_DOWN draws its countdown.
    /// </summary>
    PlayerScript currentPlayer;

    Table_Cards tableCards;
    /// <summary>
    /// Counts JOIN_ROOM failures whose message asks to join again. It is raised after each such
    /// failure and limits how many times the join is resent.
    /// </summary>
    int reJoinRetryCount;

    [SerializeField] private GameFlags _gameFlags = new GameFlags();
    /// <summary>
    /// Keeps the opponent-is-declaring message to one showing. TABLE_RESULT clears it, so it can
    /// show again in the next round.
    /// </summary>
    bool isMessageOnResultScreenShown;

    /// <summary>
    /// Written only by CheckPrivateTableForVideoChat and cleared in Start.
    /// </summary>
    public bool isForVideoChat;
    /// <summary>
    /// Passed as the popup message when a tournament table is left through LoadMainMenu.
    /// </summary>
    public string popUpString;

    private PlayerScript _myPlayer;

    /// <summary>
    /// Resolved lazily: the first read after players exist finds the player whose IsMe() is true
    /// and caches it in _myPlayer.
    /// </summary>
    public PlayerScript MyPlayer
    {
        get
        {
            // While the player list is missing or empty, or no player is the local user, this
            // returns null instead of throwing, which is why callers check MyPlayer against null.
            if (_myPlayer == null && _gameData != null && _gameData.players != null && _gameData.players.Count > 0)
            {
                List<PlayerScript> playerScript = _gameData.players.Where(o => o.IsMe()).ToList();
                if (playerScript.Count > 0) _myPlayer = playerScript[0];
            }

            return _myPlayer;
        }
    }

    public static InGameManager Instance { get; private set; }

    /// <summary>
    /// Assigning Instance in Awake makes it available before any Start runs. An InGameManager that
    /// wakes later replaces it.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Fills GameData, hides the table cards and starts the socket controller, so socket events
    /// find a fully wired scene.
    /// </summary>
    void Start()
    {
        
        reJoinRetryCount = 0;
        GameManager.instance.IsFirstTimeLoadingMainMenu = false;

        // The scene must be loaded with a GameData as its first parameter, as the reconnect path
        // in ON_RECONNECTED does. Any other type fails this cast.
        _gameData = (GameData) UtilityScript.GetParameters(gameObject).parameters[0];
        // Attaching the instances, scene object and canvas lets other components that hold this
        // GameData reach this scene's objects.
        _gameData.gameInstances = _gameInstances;
        _gameData.sceneObject = gameObject;
        _gameData.canvas = _gameInstances.InGame.inGameUiManager.GetCanvas();

        tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();
        // All four table slots, their glow and the discard history stay hidden until
        // OnCardDistributionAnimationEnded turns them back on.
        tableCards.deck.ToggleCard(false);
        tableCards.wildJoker.ToggleCard(false);
        tableCards.show.ToggleCard(false);
        tableCards.discards.ToggleCard(false);
        tableCards.deck.ToggleGlowEffectScale(false);
        tableCards.discards.ToggleGlowEffectScale(false);
        tableCards.discards.ToggleDiscardHistory(false);

        _gameInstances.InGame.socketController.Init(_gameInstances);

        // A fresh join plays the distribution animation. A scene reloaded for reconnection has
        // IsReconnecting set, so StartGame shows the cards at once.
        Flags().IsShowCardDistributionAnimation = !GetGameData().IsReconnecting;
        Flags().IsOpenDeckCardValidatedAfterReconnecting = true;
        isForVideoChat = false;
        
        // Moving the tutorial state from 1 to 2 spawns the tutorial panel only once. Other states
        // skip it.
        if (GameManager.TutorialState == 1)
        {
            GameManager.TutorialState = 2;
            _gameInstances.InGame.inGameUiManager.SpawnTutorialPanel();
        }
    }

    public void DestroyScene()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs on every way out of the scene, so exit paths that already called RemoveGame call it
    /// again here with false.
    /// </summary>
    void OnDestroy()
    {
        GameManager.instance.RemoveGame(ref _gameData, false);
    }

    /// <summary>
    /// Returns the table to its pre-deal state for the next round. Cards are hidden, piles are
    /// cleared and players are removed. The socket state goes back to WaitingForOpponent, so the
    /// next player object with a started match runs StartGame again and, with
    /// IsShowCardDistributionAnimation set, plays the deal animation.
    /// </summary>
    public void ResetTableForNextRound()
    {
        if (MyPlayer != null) MyPlayer.DestroyAssets();

        tableCards.show.SetCard(null);
        tableCards.discards.SetCard(null);

        tableCards.deck.ToggleCard(false);
        tableCards.wildJoker.ToggleCard(false);
        tableCards.show.ToggleCard(false);
        tableCards.discards.ToggleCard(false);
        tableCards.discards.ToggleDiscardHistory(false);

        _gameInstances.InGame.socketController.SetSocketState(SocketState.WaitingForOpponent);

        Flags().IsCardDistributionAnimationEnded = false;
        Flags().IsGameInitialized = false;
        Flags().isPlayerDropped = false;
        Flags().IsShowCardDistributionAnimation = true;
        GetGameData().IsReconnecting = false;
        Flags().IsOpenDeckCardValidatedAfterReconnecting = false;

        // ResetTurn runs before Destroy, because Destroy takes effect only at the end of the
        // frame. The list is cleared after the loop, so GetPlayer finds nobody from then on.
        for (int i = 0; i < _gameData.players.Count; i++)
        {
            _gameData.players[i].ResetTurn();
            Destroy(_gameData.players[i].gameObject);
        }

        _gameInstances.InGame.inGameUiManager.SetPointText("--");
        
        _gameData.players.Clear();
        Debug.LogError("ToggleBlockCardBg ResetTableForNextRound : false");
        _gameInstances.InGame.inGameUiManager.ToggleBlockCardBg(false);
    }

    /// <summary>
    /// data[0] is the array of player entries. Each entry gives a PlayerData and the cards parsed
    /// from its "cards" field, kept in the same order as the array.
    /// </summary>
    List<PlayersGameDetails> GetPlayerDetails(JsonData data)
    {
        List<PlayersGameDetails> playerDetails = new List<PlayersGameDetails>();
        for (int i = 0; i < data[0].Count; i++)
        {
            PlayersGameDetails pd = new PlayersGameDetails();
            pd.playerData = new PlayerData(data[0][i]);
            pd.cardData = CardData.ParseServerObjectList(data[0][i]["cards"]);
            playerDetails.Add(pd);
        }

        return playerDetails;
    }

    /// <summary>
    /// Spawns one player per entry and pairs entry i with UI slot i. Seat order therefore follows
    /// the order of playerGameData, which the player-object handler sorts against the local user
    /// ID. There must be no more entries than UI slots, or the slot index runs past the array.
    /// Slots without a player are hidden.
    /// </summary>
    public void StartGame(List<PlayersGameDetails> playerGameData)
    {
        _gameInstances.InGame.inGameUiManager.ToggleBackButton(true);
        Flags().IsResultShown = false;
        Flags().IsCardSubmited = false;
        Flags().isPlayerDropped = false;
        _gameInstances.InGame.inGameUiManager.GetTableText().SetText("");
        GameObject playerPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.player;
        GameLayers allLayers = _gameInstances.InGame.inGameUiManager.GetAllGameLayers();
        PlayerUiManager[] allPlayerUiManager = _gameInstances.InGame.inGameUiManager.GetPlayerUIManager();

        // A new list replaces any earlier one. ResetTableForNextRound is what destroys the
        // previous player objects.
        _gameData.players = new List<PlayerScript>();

        for (int i = 0; i < playerGameData.Count; i++)
        {
            PlayerScript player = Instantiate(playerPrefab, transform).GetComponent<PlayerScript>();
            player.transform.parent = transform;
            _gameData.players.Add(player);
            player.Init(allPlayerUiManager[i], playerGameData[i].playerData, playerGameData[i].cardData, _gameInstances);
        }

        for (int i = playerGameData.Count; i < allPlayerUiManager.Length; i++)
        {
            allPlayerUiManager[i].ToggleUI(false);
        }

        // The animation needs the local player and needs that player to still be in the game.
        // Otherwise the end handler runs at once and the local cards load their sprites here from
        // the shared CardProperties.
        if (Flags().IsShowCardDistributionAnimation && MyPlayer != null && !MyPlayer.GetPlayerData().IsOutOfGame)
        {
            CardDistributionAnimationParameters parameters = new CardDistributionAnimationParameters();
            parameters.gameData = GetGameData();
            parameters.myPlayerObject = MyPlayer;
            parameters.tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();
            parameters.cardsContainer = allLayers.allCardsParent;
            parameters.canvas = _gameInstances.InGame.inGameUiManager.GetCanvas();
            parameters.cardPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.card;
            // OnCardDistributionAnimationEnded is handed over as the completion callback, so the
            // table stays hidden until the animation calls it.
            CardAnimationController.instance.ShowCardDistributionAnimation(parameters, OnCardDistributionAnimationEnded);
        }
        else
        {
            OnCardDistributionAnimationEnded();
            if (MyPlayer != null)
            {
                List<Card> myCards = MyPlayer.GetPlayerData().cards;
                if (myCards != null)
                {
                    CardProperties cardProperties = CardProperties.GetCardProperties;
                    for (int i = 0; i < myCards.Count; i++)
                    {
                        myCards[i].LoadCardSprites(cardProperties);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Completes the deal: shows all four table slots with glow and discard history, and enables
    /// chat. IsCardDistributionAnimationEnded gates turn countdowns and reconnection rebuilds.
    /// IsGameInitialized stops later player objects from rewriting the round details and is passed
    /// on by SetWildJoker.
    /// </summary>
    private void OnCardDistributionAnimationEnded()
    {
        _gameInstances.InGame.inGameUiManager.ToggleChatButton(true);
        tableCards.deck.ToggleGlowEffectScale(true);
        tableCards.discards.ToggleGlowEffectScale(true);
        tableCards.discards.ToggleDiscardHistory(true);
        tableCards.deck.ToggleCard(true);
        tableCards.discards.ToggleCard(true);
        tableCards.show.ToggleCard(true);
        tableCards.wildJoker.ToggleCard(true);
        
        Flags().IsCardDistributionAnimationEnded = true;
        

        if (MyPlayer != null)
        {
            // If no turn event has arrived yet, GetCurrentPlayer is null and the local player is
            // told it is not its turn.
            MyPlayer.OnCardAnimationEnded((GetCurrentPlayer() != null && GetCurrentPlayer().IsMe()));
            _gameInstances.InGame.socketController.SetSocketState(SocketState.Game_Running);
        }

        Flags().IsGameInitialized = true;
        _gameInstances.InGame.inGameUiManager.GetAllGameLayers().emojiAndMessageLayer.gameObject.SetActive(true);
    }

    public GameData GetGameData()
    {
        return _gameData;
    }

    /// <summary>
    /// Logs a Leave_Table analytics event with room details, sends the leave request and removes
    /// the game from GameManager. A tournament table then disconnects and loads the main menu at
    /// once with popUpString. Other tables leave through WaitAndLeaveTable, which can first show
    /// tableText.
    /// </summary>
    public void LoadMainMenu(string tableText = "")
    {
        RoomData gameRoomData = GetGameData().roomData;
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("userId", PlayerDataManager.GetPlayerData().userId);
        eventValues.Add("userName", PlayerDataManager.GetPlayerData().userName);
        eventValues.Add("mode", gameRoomData.gameMode.ToString() + " " + gameRoomData.gameOrpoint);
        eventValues.Add("type", gameRoomData.type.ToString() + " " + gameRoomData.gameOrpoint);
        // GetRound may return null, and ?? "" keeps the event value a non-null string.
        eventValues.Add("entry", UtilityScript.GetRound(gameRoomData.entryFee) ?? "");
        eventValues.Add("players", gameRoomData.players.ToString() ?? "");
        AppsFlyerIntegration.instance.LogEvent("Leave_Table", eventValues);
        _gameInstances.InGame.socketController.LeaveTable();
        GameManager.instance.RemoveGame(ref _gameData, true);
        GameManager.instance.UpdateCardGroupingRecords();
        if (_gameData.roomData.gameMode == GameMode.Tournament)
        {
            _gameInstances.InGame.socketController.DisconnectSocket();
            TournamentParameters tournamentParameters = new TournamentParameters();
            tournamentParameters.isComingFromTournament = true;
            tournamentParameters.popUpMessage = popUpString;
            SceneManager.instance.LoadScene((int)GameConstants.ScreenName.Scenes.MainMenu, tournamentParameters);
            DestroyScene();
            return;
        }

        StartCoroutine(WaitAndLeaveTable(tableText));
    }

    /// <summary>
    /// Drops the table without telling the server. The socket is disconnected and the scene
    /// destroyed in the same call. ON_RECONNECTED uses it before reloading a fresh InGame scene.
    /// </summary>
    public void RemoveTableWithoutSendingLeaveRequest()
    {
        _gameInstances.InGame.socketController.DisconnectSocket();
        GameManager.instance.RemoveGame(ref _gameData, false);
        GameManager.instance.UpdateCardGroupingRecords();
        DestroyScene();
    }

    /// <summary>
    /// Sends the leave request but keeps the scene alive, hidden, for three more seconds. Used
    /// after Rematch has started the next game.
    /// </summary>
    public void LeaveTableAndDestroyScene()
    {
        _gameInstances.InGame.socketController.LeaveTable();
        GameManager.instance.RemoveGame(ref _gameData, false);
        GameManager.instance.UpdateCardGroupingRecords();
        StartCoroutine(WaitAndDestroyCurrentScene());
    }

    IEnumerator WaitAndDestroyCurrentScene()
    {
        // Scaling to zero hides the table at once while the socket and the object stay alive until
        // DestroyScene.
        transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(3);
        DestroyScene();
    }

    /// <summary>
    /// Timing example: with "Opponent not found" the text shows for 2 s, then the socket closes 1 s
    /// later, which is 3 s in total. With empty text the loading screen shows for 3 s, then 1 s
    /// more, which is 4 s in total.
    /// </summary>
    IEnumerator WaitAndLeaveTable(string tableText)
    {
        if (!string.IsNullOrEmpty(tableText))
        {
            _gameInstances.InGame.inGameUiManager.GetTableText().SetText(tableText);
            yield return new WaitForSeconds(2);
        }

        // SwitchToOtherTable's result decides the destination. If no other table was switched to,
        // the main menu is loaded.
        bool isSwitched = GameManager.instance.SwitchToOtherTable();
        transform.localScale = Vector3.zero;
        if (!isSwitched)
        {
            SceneManager.instance.LoadScene((int) GameConstants.ScreenName.Scenes.MainMenu);
        }

        if (string.IsNullOrEmpty(tableText))
        {
            _gameInstances.InGame.inGameUiManager.LoadScreen(GameConstants.ScreenName.InGame.Loading);
            yield return new WaitForSeconds(3);
        }

        _gameInstances.InGame.socketController.DisconnectSocket();
        yield return new WaitForSeconds(1);
        DestroyScene();
    }

    /// <summary>
    /// Linear search by userId. Returns null when there is no GameData or player list, or when no
    /// player matches.
    /// </summary>
    public PlayerScript GetPlayer(string userId)
    {
        if (_gameData != null && _gameData.players != null)
        {
            for (int i = 0; i < _gameData.players.Count; i++)
            {
                if (_gameData.players[i].GetPlayerData().userId == userId)
                {
                    return _gameData.players[i];
                }
            }
        }

        return null;
    }

    public PlayerScript GetCurrentPlayer()
    {
        return currentPlayer;
    }

    /// <summary>
    /// Moves the turn. If nobody holds the turn yet, or the player who acted is not the next
    /// player, every turn is reset and the next player starts at PickCard. If the same player keeps
    /// the turn after picking, that player moves on to Discard. Example: A picks and the server
    /// names A next, so A discards. Then A drops and B is named, so B picks.
    /// </summary>
    public void OnPlayerActionEventFound(int totalTurnCount, string nextPlayerId,
        PlayerAction actionPerformed = PlayerAction.PickCard, TableCardType tableCardType = TableCardType.Deck,
        string userIdWhoPerformedAction = "", CardData dropCardData = null)
    {
        // Every turn event turns the session-check routine back on.
        GameManager.instance.ToggleCheckSessionValidRoutine(true);
        if (currentPlayer == null || userIdWhoPerformedAction != nextPlayerId)
        {
            if (_gameData != null && _gameData.players != null)
            {
                for (int i = 0; i < _gameData.players.Count; i++)
                {
                    _gameData.players[i].ResetTurn();
                }
            }

            currentPlayer = GetPlayer(nextPlayerId);
            if (currentPlayer != null)
                currentPlayer.ChangePlayerAction(PlayerAction.PickCard, totalTurnCount, dropCardData);
        }
        else if (actionPerformed == PlayerAction.PickCard)
        {
            if (currentPlayer != null)
                currentPlayer.ChangePlayerAction(PlayerAction.Discard, totalTurnCount, dropCardData);
        }

        // An action with no actor, or one by the local user, gets no animation here. Only other
        // players' picks and discards are animated.
        if (!string.IsNullOrEmpty(userIdWhoPerformedAction) &&
            userIdWhoPerformedAction != PlayerDataManager.GetPlayerData().userId)
        {
            ShowPlayerActionAnimation(actionPerformed, tableCardType, userIdWhoPerformedAction, dropCardData);
        }
    }

    public void ShowPlayerActionAnimation(PlayerAction actionPerformed, TableCardType tableCard,
        string userIdWhoPerformedAction, CardData dropCardData = null, System.Action callBack = null)
    {
        StartCoroutine(WaitAndShowPlayerActionAnimation(actionPerformed, tableCard, userIdWhoPerformedAction,
            dropCardData, callBack));
    }

    /// <summary>
    /// Plays a throwaway card for 0.6 s. A pick takes the card from the chosen pile, then flies and
    /// shrinks into the actor's UI. A drop grows from the actor's toss position onto the discard
    /// pile, and the pile shows the card only after the flying copy is destroyed. If the actor is
    /// not found, nothing animates but the callback still runs.
    /// </summary>
    IEnumerator WaitAndShowPlayerActionAnimation(PlayerAction actionPerformed, TableCardType tableCard,
        string userIdWhoPerformedAction, CardData dropCardData, System.Action callBack)
    {
        PlayerScript playerWhoPerformedAction = GetPlayer(userIdWhoPerformedAction);
        float changeActionDuration = 0.6f;
        if (playerWhoPerformedAction != null)
        {
            Card card = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.card,
                _gameInstances.InGame.inGameUiManager.GetAllGameLayers().allCardsParent).GetComponent<Card>();
            if (actionPerformed == PlayerAction.PickCard)
            {
                CardData pickedCardData = null;
                if (tableCard == TableCardType.Discards)
                {
                    // The picked card data comes from the pile's Pick, and the flying card starts
                    // at that pile's position and scale.
                    pickedCardData = tableCards.discards.Pick();
                    card.transform.position = tableCards.discards.transform.position;
                    card.transform.localScale = tableCards.discards.transform.localScale;
                }
                else
                {
                    pickedCardData = tableCards.deck.Pick();
                    card.transform.position = tableCards.deck.transform.position;
                    card.transform.localScale = tableCards.deck.transform.localScale;
                }


                card.Init(pickedCardData, playerWhoPerformedAction, GetWildJoker().rank,
                    tableCard == TableCardType.Discards);
                card.Move(playerWhoPerformedAction.GetUiManager().transform.position, changeActionDuration);
                card.Scale(Vector3.zero, changeActionDuration);
                yield return new WaitForSeconds(changeActionDuration);
                Destroy(card.gameObject);
            }
            else
            {
                card.Init(dropCardData, playerWhoPerformedAction, GetWildJoker().rank, true);
                card.transform.position = playerWhoPerformedAction.GetUiManager().GetTossCard().position;
                card.transform.localScale = Vector3.zero;
                card.Move(tableCards.discards.transform.position, changeActionDuration);
                card.Scale(tableCards.discards.transform.localScale, changeActionDuration);
                yield return new WaitForSeconds(changeActionDuration);
                Destroy(card.gameObject);
                tableCards.discards.SetCard(dropCardData);
            }
        }

        callBack?.Invoke();
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Stores the joker, shows it in the wild-joker slot and sends its rank to the local hand and
    /// to the discard, show and deck slots. Each receives IsGameInitialized, which tells it whether
    /// the deal is finished.
    /// </summary>
    public void SetWildJoker(CardData cardData)
    {
        _wildJokerCard = cardData;
        _gameInstances.InGame.inGameUiManager.GetTableCards().wildJoker.SetWildJokerCard(cardData);
        if (MyPlayer != null)
        {
            MyPlayer.UpdateWildJokerCard(GetWildJoker().rank, Flags().IsGameInitialized);
        }

        tableCards.discards.UpdateWildJoker(_wildJokerCard.rank, Flags().IsGameInitialized);
        tableCards.show.UpdateWildJoker(_wildJokerCard.rank, Flags().IsGameInitialized);
        tableCards.deck.UpdateWildJoker(_wildJokerCard.rank, Flags().IsGameInitialized);
    }


    /// <summary>
    /// Starts a new game with a clone of this room's data and returns true. It returns false,
    /// starting nothing, for private and tournament tables and for cash tables where the amount
    /// invested exceeds the player's total balance. After true the caller leaves this table.
    /// </summary>
    public bool Rematch()
    {
        if (GetGameData().roomData.gameMode == GameMode.PrivateTable ||
            GetGameData().roomData.gameMode == GameMode.Tournament)
            return false;
        if (GetGameData().roomData.gameMode == GameMode.Cash &&
            GameManager.instance.GetTotalAmountInvestedInGame() > PlayerDataManager.GetPlayerData().GetTotalBalance())
            return false;

        RoomData roomData = GetGameData().roomData.Clone();

        SceneManager.instance.StartNewGame(roomData);
        return true;
    }

    public void OnSocketResponseFound(SocketResponse socketResponse)
    {
        switch (socketResponse.eventType)
        {
            // The show slot is cleared on every tick. The countdown is drawn only after the deal
            // animation: data[0] and data[2] are read as floats and truncated, so "12.7" becomes
            // 12, and data[3] must be JSON true.
            case SocketEvents.PLAYER_TURN_COUNT_DOWN:
                tableCards.show.SetCard(null);
                if (currentPlayer != null && Flags().IsCardDistributionAnimationEnded)
                {
                    JsonData turnCountDownData = JsonMapper.ToObject(socketResponse.data);
                    currentPlayer.ShowCountDown((int) float.Parse(turnCountDownData[0].ToString()),
                        (int) float.Parse(turnCountDownData[2].ToString()), turnCountDownData[3].Equals(true));
                }

                break;
            // A connect during reconnection sends a rejoin with this table's socket ID and sets
            // IsJustReconnected. Otherwise the table waits for opponents and sends either a normal
            // join or a tournament take-seat request.
            case SocketEvents.CONNECT:
                if (GetGameData().IsReconnecting ||
                    _gameInstances.InGame.socketController.GetSocketState() == SocketState.ReConnecting)
                {
                    var rejoinData = new
                    {
                        tableId = _gameData.GetSocketTableId(),
                        userId = PlayerDataManager.GetPlayerData().userId
                    };
                    Flags().IsJustReconnected = true;
                    _gameInstances.InGame.socketController.SendToSocketServer(
                        GameConstants.Socket.GetRequestEvent(RequestEvents.SEND_REJOIN_REQUEST),
                        JsonConvert.SerializeObject(rejoinData));
                }
                else
                {
                    if (GetGameData().roomData.gameMode != GameMode.Tournament)
                    {
                        _gameInstances.InGame.socketController.SetSocketState(
                            SocketState.WaitingForOpponent);
                        SendJoiningRequest();
                    }
                    else
                    {
                        _gameInstances.InGame.socketController.SetSocketState(
                            SocketState.WaitingForOpponent);
                        SendTournamentJoiningRequest();
                    }
                }

                break;
            case SocketEvents.PLAYER_OBJECT:
                OnPlayerObjectResponseFound(socketResponse.data);
                Debug.Log("SocketEvents.PLAYER_OBJECT :- " + socketResponse.data);
                break;
            case SocketEvents.MATCH_MAKING_COUNT_DOWN:
                // A countdown at or below 0 with at most one known player leaves with "Opponent
                // not found". On a private table, counts of 20 and above show the text without a
                // number. Example: 25 shows "Waiting for opponent", 12 shows "Waiting for opponent
                // 12". The return ends the method, with the same effect as break here.
                int count = (int) float.Parse(JsonMapper.ToObject(socketResponse.data)[0].ToString());
                if (count <= 0 && playerTurnOrder.Count <= 1)
                {
                    LoadMainMenu("Opponent not found");
                    break;
                }

                if (GetGameData().roomData.gameMode == GameMode.PrivateTable && count >= 20)
                {
                    _gameInstances.InGame.inGameUiManager.GetTableText().SetText("Waiting for opponent");
                    return;
                }

                _gameInstances.InGame.inGameUiManager.GetTableText()
                    .SetText("Waiting for opponent " + count.ToString());
                break;
            case SocketEvents.TOSS_DATA:
                // The toss plays at most once. It needs a TOSS_TIMER above 0 first. Example: with
                // timer 10 it plays; with timer 5 it is marked done without playing. With no timer
                // yet (-1), the event is ignored and a later TOSS_DATA may still play.
                if (!Flags().IsTossAnimationRunningOrDone)
                {
                    if (Flags().currentTossCountDown > 0)
                    {
                        if(Flags().currentTossCountDown >= 9)
                        {
                            Flags().IsShowCardDistributionAnimation = true;
                            OnTossResponseFound(socketResponse.data);
                        }
                    
                        Flags().IsTossAnimationRunningOrDone = true;
                    }
                }

                break;
            case SocketEvents.TOSS_TIMER:
                JsonData tossTime = JsonMapper.ToObject(socketResponse.data);
                Flags().currentTossCountDown = int.Parse(tossTime[0].ToString());
                break;
            case SocketEvents.JOKER_CARD_DETAILS:
                // Payloads of 10 characters or fewer are ignored, and the joker stays as it was.
                if (socketResponse.data.Length > 10)
                {
                    JsonData jokerCardDetails = JsonMapper.ToObject(socketResponse.data);
                    SetWildJoker(new CardData(jokerCardDetails[0]));
                }
              
                break;
            case SocketEvents.ON_TURN_CHANGE:
                OnTurnChangeDataFound(socketResponse.data);
                break;
            case SocketEvents.TABLE_RESULT:
                // An open result screen receives the raw payload. Otherwise the result screen is
                // loaded, unless IsResultShown is already set. Both require the response to pass
                // IsValidResultResponse.
                if (!string.IsNullOrEmpty(socketResponse.data))
                {
                    JsonData resultData = JsonMapper.ToObject(socketResponse.data);
                    isMessageOnResultScreenShown = false;
                    if (UtilityScript.IsValidResultResponse(resultData))
                    {
                        if (_gameInstances.InGame.GetResultScreenUiManager() != null)
                        {
                            _gameInstances.InGame.GetResultScreenUiManager().ShowResult(socketResponse.data);
                        }
                        else if (!_gameInstances.InGame.inGameManager.Flags().IsResultShown)
                        {
                            _gameInstances.InGame.inGameUiManager.LoadScreen(GameConstants.ScreenName.InGame.Result);
                        }
                    }
                }

                break;
            case SocketEvents.NEXT_ROUND_COUNT_DOWN:
            // Both countdowns share this code. A result screen that reports the local user out
            // forces the game-over branch even for a next-round countdown.
            case SocketEvents.GAME_OVER_COUNT_DOWN:
                JsonData nextRoundData = JsonMapper.ToObject(socketResponse.data);
                bool isGameOver = socketResponse.eventType == SocketEvents.GAME_OVER_COUNT_DOWN;
                int sec = int.Parse(nextRoundData[0].ToString());
                if (_gameInstances.InGame.GetResultScreenUiManager() != null &&
                    _gameInstances.InGame.GetResultScreenUiManager().isIamOut)
                {
                    isGameOver = true;
                }

                if (isGameOver)
                {
                    if (GetGameData().roomData.type == GameType.Point &&
                        GetGameData().roomData.gameMode != GameMode.Tournament)
                    {
                        _gameInstances.InGame.inGameUiManager.GetTableText()
                            .SetText("Next match starting in " + sec.ToString() + " Sec");
                    }
                    else
                    {
                        _gameInstances.InGame.inGameUiManager.GetTableText()
                            .SetText("Game will over in " + sec.ToString() + " Sec");
                    }

                    if (sec <= 0)
                    {
                        // Points tables check maintenance before a rematch, so no new match is
                        // started while the server is in maintenance; other table types go back to
                        // the lobby.
                        if (GetGameData().roomData.type == GameType.Point)
                        {
                            StartCoroutine(CheckInMaintenanceMode(0, isMaintenance =>
                            {
                                if (isMaintenance)
                                {
                                    LoadMainMenu("");
                                    return;
                                }

                                // A successful rematch has already started the next game, so this
                                // table sends its leave request and is destroyed after 3 s. A
                                // refused rematch goes back to the lobby.
                                if (Rematch())
                                {
                                    LeaveTableAndDestroyScene();
                                }
                                else
                                {
                                    LoadMainMenu("");
                                }
                            }));
                        }
                        else
                        {
                            LoadMainMenu("");
                        }
                    }
                }
                else
                {
                    // Example for tournaments: sec 150 gives FloorToInt(2.5) = 2, so the wait text
                    // ends in "2 mins". sec 45 gives "Next deal will start in 45 sec". Exactly 60
                    // still uses the seconds text, since the test is sec > 60.
                    if (GetGameData().roomData.gameMode != GameMode.Tournament)
                    {
                        _gameInstances.InGame.inGameUiManager.GetTableText()
                            .SetText("Next round will start in " + sec.ToString());
                    }
                    else
                    {
                        int mins = (Mathf.FloorToInt(sec / 60f)) % 60;
                        string text = sec > 60
                            ? GameConstants.tournamentMasterData.please_wait_for_other_to_join + mins.ToString() +
                              " mins"
                            : "Next deal will start in " + sec.ToString() + " sec";

                        _gameInstances.InGame.inGameUiManager.GetTableText().SetText(text);
                        _gameInstances.InGame.inGameUiManager.GetTableText().SetHeight(false);
                    }
                }

                if (_gameInstances.InGame.GetResultScreenUiManager() != null)
                {
                    // An open result screen mirrors the same seconds and game-over state.
                    _gameInstances.InGame.GetResultScreenUiManager().ShowCountDown(sec, isGameOver);
                }

                break;
            case SocketEvents.SHOW_CARD_TIME:
                // Tournaments clear the table text or ask players to wait for all declarations.
                // Other modes show the declaring message once. data[0] holds the seconds and
                // data[1] holds userId and an optional showCard.
                if (_gameData.roomData.gameMode == GameMode.Tournament)
                {
                    if (!Flags().IsCardSubmited)
                        _gameInstances.InGame.inGameUiManager.GetTableText().SetText("");
                    else
                    {
                        _gameInstances.InGame.inGameUiManager.GetTableText().SetText(
                            GameConstants.tournamentMasterData.please_wait_for_all_players_to_declare);
                    }
                }
                else
                    ShowMessageOnResultScreen();

                JsonData data = JsonMapper.ToObject(socketResponse.data);
                CardData showCardData = null;
                if ((data[1].Keys.Contains("showCard")) && data[1]["showCard"] != null)
                {
                    showCardData = new CardData(data[1]["showCard"]);
                    _gameInstances.InGame.inGameUiManager.GetTableCards().show.SetCard(showCardData);
                }

                // When the local user made the show, the extra cards are removed from the hand,
                // the cards count as submitted and the submission screen is closed. A player who
                // is still active then gets a timer update, or a submission screen if it has not
                // submitted.
                if (MyPlayer != null)
                {
                    if (data[1]["userId"].ToString() ==
                        PlayerDataManager.GetPlayerData().userId) //if it is my show card request
                    {
                        if (showCardData != null) MyPlayer.RemoveExtraCards(showCardData);
                        if (!Flags().IsCardSubmited)
                        {
                            Flags().IsCardSubmited = true;
                        }

                        _gameInstances.InGame.inGameUiManager.DestroyScreen(GameConstants.ScreenName.InGame
                            .CardSubmission);
                    }

                    if (!MyPlayer.GetPlayerData().IsDropped() && (!MyPlayer.GetPlayerData().IsBlock))
                    {
                        if (_gameInstances.InGame.GetCardSubmissionUiManager() != null)
                        {
                            _gameInstances.InGame.GetCardSubmissionUiManager()
                                .ShowTimer(int.Parse(data[0].ToString()));
                        }
                        else if ((!Flags().IsCardSubmited))
                        {
                            _gameInstances.InGame.inGameUiManager.LoadScreen(
                                GameConstants.ScreenName.InGame.CardSubmission);
                        }
                    }
                }

                break;
            case SocketEvents.CHECK_CORRECT_SHOW_COUNT_DOWN:
                // Runs only when the local player is known. ToggleShowCardRequestBool is true only
                // when the local user made the show. For an active local declarer, the submission
                // screen opens if nothing was submitted, then receives the truncated seconds from
                // data[0] and the show card.
                if (MyPlayer != null)
                {
                    data = JsonMapper.ToObject(socketResponse.data);
                    CardData shwCardData = null;

                    if ((data[1].Keys.Contains("showCard")) && data[1]["showCard"] != null)
                    {
                        shwCardData = new CardData(data[1]["showCard"]);
                    }

                    string userId = data[1]["userId"].ToString();
                    if (userId == PlayerDataManager.GetPlayerData().userId && shwCardData != null)
                        MyPlayer.RemoveExtraCards(shwCardData);
                    MyPlayer.ToggleShowCardRequestBool(userId == MyPlayer.GetPlayerData().userId);

                    if (!MyPlayer.GetPlayerData().IsDropped() && (!MyPlayer.GetPlayerData().IsBlock))
                    {
                        if (MyPlayer.GetPlayerData().userId == userId)
                        {
                            if (!Flags().IsCardSubmited)
                            {
                                _gameInstances.InGame.inGameUiManager.LoadScreen(GameConstants.ScreenName.InGame
                                    .CardSubmission);
                            }

                            if (_gameInstances.InGame.GetCardSubmissionUiManager() != null)
                            {
                                int secs = (int) float.Parse(data[0].ToString());
                                _gameInstances.InGame.GetCardSubmissionUiManager().ShowTimer(secs);
                            }

                            if (shwCardData != null)
                            {
                                _gameInstances.InGame.inGameUiManager.GetTableCards().show.SetCard(shwCardData);
                            }
                        }
                    }
                }

                break;
            case SocketEvents.DISCARDED_CARD_DATA:
                // Open-deck history is forwarded only while its screen exists. Otherwise the event
                // is dropped.
                if (_gameInstances.InGame.GetOpenDeckHistoryUiManager() != null)
                {
                    _gameInstances.InGame.GetOpenDeckHistoryUiManager().OnSocketResponseFound(socketResponse.data);
                }

                break;
            case SocketEvents.JOIN_ROOM_MESSAGE_FOUND:
                // Acts only when data[0] has status false. A "join again" message resends the join
                // while reJoinRetryCount is below 3, so failures 0, 1 and 2 resend and the fourth
                // shows an error and leads back to the lobby. Any other message is shown and its
                // button returns to the lobby.
                data = JsonMapper.ToObject(socketResponse.data);
                if (data[0].Keys.Contains("status") && data[0]["status"].Equals(false))
                {
                    string popUpMessage = data[0]["message"].ToString();
                    if (popUpMessage.Contains("join again"))
                    {
                        if (reJoinRetryCount < 3)
                        {
                            SendJoiningRequest();
                        }
                        else
                        {
                            _gameInstances.InGame.inGameUiManager.ShowMessage(
                                new MessageParameters("Unable to join table please try later", () =>
                                {
                                    LoadMainMenu("");
                                }, "Ok"));
                        }

                        reJoinRetryCount++;
                    }
                    else
                    {
                        _gameInstances.InGame.inGameUiManager.ShowMessage(new MessageParameters(popUpMessage,
                            () => { LoadMainMenu(""); },
                            "Ok"));
                    }
                }

                break;
            case SocketEvents.ON_CHAT_RESPONSE_FOUND:
                OnChatResponseFound(socketResponse.data);
                break;
            // On a successful reconnect during a game that was still dealing, or that had the
            // result or submission screen open, the scene is dropped and InGame is reloaded. It
            // gets a serialized copy of GameData flagged IsReconnecting, so the new Start skips
            // the deal animation. Any other reply closes the table with a message.
            case SocketEvents.ON_RECONNECTED:
                if (socketResponse.data.Contains("Reconnect Success"))
                {
                    if (Flags().IsReconnectingWhileGameIsRunning)
                    {
                        if (!Flags().IsCardDistributionAnimationEnded ||
                            _gameInstances.InGame.GetResultScreenUiManager() != null ||
                            _gameInstances.InGame.GetCardSubmissionUiManager() != null)
                        {
                            RemoveTableWithoutSendingLeaveRequest();
                            GameData newGameData = new GameData(GetGameData().GetSerializableData());
                            newGameData.IsReconnecting = true;
                            SceneManager.instance.LoadScene((int) GameConstants.ScreenName.Scenes.InGame, newGameData);
                        } 
                    }
                    Flags().IsReconnectingWhileGameIsRunning = false;
                    Flags().IsOpenDeckCardValidatedAfterReconnecting = false;
                }
                else
                {
                    _gameInstances.InGame.inGameUiManager.ShowMessage(new MessageParameters(
                        "This table is closed. Please join another game table from lobby", () =>
                        {
                            LoadMainMenu("");
                        }, "Ok"));
                }

                break;
            // The tournament start screen is created and set up from the raw payload on the first
            // positive timer. Later ticks only update its text. Missing or non-positive timers are
            // ignored.
            case SocketEvents.TOURNAMENT_START_TIMER:
                JsonData roundDetails = JsonMapper.ToObject(socketResponse.data);

                Debug.Log("RESPONSE DATA TOURNAMENT START :- " + socketResponse.data);

                if (roundDetails[0].Keys.Contains("gameStartTimer"))
                {
                    int secs = int.Parse(roundDetails[0]["gameStartTimer"].ToString());
                    Debug.Log("timer :-" + secs);
                    if (secs > 0)
                    {
                        if (TournamentStartScreen.instance == null)
                        {
                            _gameInstances.InGame.inGameUiManager.LoadScreen(GameConstants.ScreenName.InGame
                                .TournamentStartScreen);
                            TournamentStartScreen.instance.Initialize(socketResponse.data);
                        }
                        else
                        {
                            TournamentStartScreen.instance.SetGameStartText(secs);
                        }
                    }
                }

                break;
            case SocketEvents.TOURNAMENT_ROUND_DETAILS:
                // Copies the position list, next-round time and final-round flag from data[0] into
                // tourData and refreshes the top bar. tourData must already exist, since its
                // fields are written directly.
                JsonData roundData = JsonMapper.ToObject(socketResponse.data);

                Debug.Log("TOURNAMENT_ROUND_DETAILS :- " + socketResponse.data);

                if (roundData != null)
                {
                    _gameData.tourData.positionDataList =
                        JsonConvert.DeserializeObject<List<PositionData>>(roundData[0]["postions"].ToJson());
                    _gameData.tourData.nextRoundTime = int.Parse(roundData[0]["nextRoundTime"].ToString());
                    _gameData.tourData.finalRound = bool.Parse(roundData[0]["finalRound"].ToString());
                    _gameInstances.InGame.inGameUiManager.GetTopUI().UpdatePositionDetails(_gameData.tourData);
                }

                break;
        }
    }

    /// <summary>
    /// Shows the opponent-declaring message at most once until TABLE_RESULT clears
    /// isMessageOnResultScreenShown.
    /// </summary>
    public void ShowMessageOnResultScreen()
    {
        if (!isMessageOnResultScreenShown)
        {
            isMessageOnResultScreenShown = true;
            _gameInstances.InGame.inGameUiManager.ShowMessage(
                MessageParameters.SingleButton(
                    " Opponent is arranging his cards to declare, please wait.",
                    () => { }, "Ok"));
        }
    }

    /// <summary>
    /// Waits waitingTime seconds, then posts the settings request. The action runs later, from the
    /// web callback, after this coroutine has ended.
    /// </summary>
    IEnumerator CheckInMaintenanceMode(float waitingTime, Action<bool> action)
    {
        yield return new WaitForSeconds(waitingTime);
        WebServices.instance.SendWebRequest(
            new RequestParameters().SetRequestKey(WebRequestKey.GetSettings).SetMethodType(WebRequestMethod.Post)
                .SetCallBack(responseData =>
                {
                    // A request error or a false status counts as maintenance, so the table goes
                    // back to the lobby instead of staying open after its countdown.
                    if (string.IsNullOrEmpty(responseData.errorMessage))
                    {
                        JsonData jsonData = JsonMapper.ToObject(responseData.response);
                        if (jsonData["status"].Equals(true))
                        {
                            // Only maintenanceMode equal to 1 counts as maintenance. Any other
                            // value lets the caller try a rematch.
                            if (JsonConvert
                                .DeserializeObject<ForceUpdateScript.SettingsResponseData>(
                                    jsonData["data"][0].ToJson())
                                .maintenanceMode == 1)
                            {
                                action?.Invoke(true);
                            }
                            else
                            {
                                action?.Invoke(false);
                            }
                        }
                        else
                        {
                            action?.Invoke(true);
                        }
                    }
                    else
                    {
                        action?.Invoke(true);
                    }
                }));
    }

    /// <summary>
    /// Shows another player's chat as a message bubble or an emoji. Entries from the local user,
    /// from unknown senders, or emojis whose sprite name is not found show nothing. The object
    /// grows from scale 0 to 1 and moves down a tenth of Screen.height over 0.5 s, for example 108
    /// units on a 1080-pixel-high screen, and is destroyed after 1.5 s.
    /// </summary>
    void OnChatResponseFound(string responseData)
    {
        if (!string.IsNullOrEmpty(responseData))
        {
            ChatParameters chatData =
                UtilityScript.ConvertIntoObject<ChatParameters>(JsonMapper.ToObject(responseData)[0].ToJson());
            if (chatData.from != PlayerDataManager.GetPlayerData().userId)
            {
                PlayerScript whoSendReaction = GetPlayer(chatData.from);
                if (whoSendReaction != null)
                {
                    Vector3 startPos = whoSendReaction.GetUiManager().transform.position;

                    GameObject reactionObject = null;
                    if (chatData.GetChatType() == ChatParameters.ChatType.Message)
                    {
                        reactionObject = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.ChatMessage,
                            _gameInstances.InGame.inGameUiManager.GetAllGameLayers().emojiAndMessageLayer);
                        (reactionObject.transform.Find("Text")).GetComponent<Text>().text = chatData.message;
                        reactionObject.transform.position = startPos;
                        reactionObject.transform.localScale = Vector3.zero;
                    }
                    else
                    {
                        Sprite emoji = PrefabsContainer.Prefabs.GetSpriteByName(chatData.message);
                        if (emoji != null)
                        {
                            reactionObject = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.EmojiPrefab,
                                _gameInstances.InGame.inGameUiManager.GetAllGameLayers().emojiAndMessageLayer);
                            reactionObject.GetComponent<Image>().sprite = emoji;
                            reactionObject.transform.position = startPos;
                            reactionObject.transform.localScale = Vector3.zero;
                        }
                    }

                    if (reactionObject != null)
                    {
                        startPos.y += (Screen.height * -.1f);
                        reactionObject.transform.DOScale(1, .5f);
                        reactionObject.transform.DOMove(startPos, .5f);
                        Destroy(reactionObject, 1.5f);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Chat response not valid ");
        }
    }

    /// <summary>
    /// A currentTurnIndex of JSON false makes the whole event a no-op. Otherwise the index picks
    /// the next user from playerTurnOrder. The actor's userId is parsed as an int and written back,
    /// so "007" becomes "7", and "0" means no actor.
    /// </summary>
    void OnTurnChangeDataFound(string socketResponse)
    {
        JsonData data = JsonMapper.ToObject(socketResponse);
        if (data[0]["turnAndCard"]["currentTurnIndex"].Equals(false))
        {
            return;
        }

        string nextPlayerId = UtilityScript.GetUserWhosTurn(playerTurnOrder,
            int.Parse(data[0]["turnAndCard"]["currentTurnIndex"].ToString()));
        string userIdWhoPerformedAction =
            int.Parse(data[0]["turnAndCard"]["userId"].ToString()).ToString() ?? "";
        int totalTurnCount = int.Parse(data[0]["turnAndCard"]["totalTurnCount"].ToString());

        if (userIdWhoPerformedAction == "0")
            userIdWhoPerformedAction = "";

        // cardEvent false means no card was moved. The old open card, deck top and open card are
        // refreshed from the payload, and the next player starts at PickCard with no animation.
        if (data[0]["turnAndCard"]["cardEvent"].Equals(false))
        {
            if (!data[0]["turnAndCard"]["oldOpenCard"].Equals(false))
            {
                CardData oldOpenCardData = new CardData(data[0]["turnAndCard"]["oldOpenCard"]);
                tableCards.discards.SetOldCardData(oldOpenCardData);
            }
            else
            {
                tableCards.discards.SetOldCardData(null);
            }

            if (!data[0]["turnAndCard"]["nextcard"].Equals(false))
            {
                CardData nextCard = new CardData(data[0]["turnAndCard"]["nextcard"]);
                tableCards.deck.SetCard(nextCard);
            }
            else
            {
                tableCards.deck.SetCard(null);
            }

            if (!data[0]["turnAndCard"]["openCard"].Equals(false))
            {
                CardData openCardData = new CardData(data[0]["turnAndCard"]["openCard"]);
                tableCards.discards.SetCard(openCardData);
            }

            OnPlayerActionEventFound(totalTurnCount, nextPlayerId, PlayerAction.PickCard);
        }
        else if (data[0]["turnAndCard"]["cardEvent"].ToString().Contains("get"))
        {
            if (!data[0]["turnAndCard"]["previousOldOpenCard"].Equals(false))
            {
                CardData previousOldOpenCardData = new CardData(data[0]["turnAndCard"]["previousOldOpenCard"]);
                tableCards.discards.SetOldCardData(previousOldOpenCardData);
            }
            else
            {
                tableCards.discards.SetOldCardData(null);
            }

            if (!data[0]["turnAndCard"]["oldOpenCard"].Equals(false))
            {
                CardData oldOpenCardData = new CardData(data[0]["turnAndCard"]["oldOpenCard"]);
                tableCards.discards.SetOldCardData(oldOpenCardData);
            }
            else
            {
                tableCards.discards.SetOldCardData(null);
            }

            TableCardType whatPicked = TableCardType.Deck;
            if (data[0]["turnAndCard"]["whichCard"].ToString().Contains("openCard"))
            {
                whatPicked = TableCardType.Discards;
            }
            else
            {
                whatPicked = TableCardType.Deck;
            }

            OnPlayerActionEventFound(totalTurnCount, nextPlayerId, PlayerAction.PickCard,
                whatPicked, userIdWhoPerformedAction);
        }
        else if (data[0]["turnAndCard"]["cardEvent"].ToString().Contains("drop"))
        {
            if (!data[0]["turnAndCard"]["oldOpenCard"].Equals(false))
            {
                CardData oldOpenCardData = new CardData(data[0]["turnAndCard"]["oldOpenCard"]);
                tableCards.discards.SetOldCardData(oldOpenCardData);
            }
            else
            {
                tableCards.discards.SetOldCardData(null);
            }

            if (!data[0]["turnAndCard"]["nextcard"].Equals(false))
            {
                CardData nextCard = new CardData(data[0]["turnAndCard"]["nextcard"]);
                tableCards.deck.SetCard(nextCard);
            }
            else
            {
                tableCards.deck.SetCard(null);
            }

            if (!data[0]["turnAndCard"]["openCard"].Equals(false))
            {
                CardData openCardData = new CardData(data[0]["turnAndCard"]["openCard"]);
                OnPlayerActionEventFound(totalTurnCount, nextPlayerId, PlayerAction.Discard,
                    TableCardType.Discards, userIdWhoPerformedAction, openCardData);
            }
        }
        else
        {
            // Any other cardEvent value only sets the open card and gives the next player
            // PickCard.
            if (!data[0]["turnAndCard"]["openCard"].Equals(false))
            {
                CardData openCardData = new CardData(data[0]["turnAndCard"]["openCard"]);
                tableCards.discards.SetCard(openCardData);
            }

            OnPlayerActionEventFound(totalTurnCount, nextPlayerId, PlayerAction.PickCard);
        }


        Flags().IsOpenDeckCardValidatedAfterReconnecting = true;
    }

    /// <summary>
    /// Builds the toss list from arrayTurn card numbers and types, sorts it against the local user
    /// and gives entry i the toss position of UI slot i. The winner is the first entry with the
    /// strictly highest rank. Example: ranks 5, 12, 12 make the second entry the winner. A rank
    /// that converts to 0 or less never wins. The back button is hidden while the toss runs.
    /// </summary>
    void OnTossResponseFound(string socketResponse)
    {
        _gameInstances.InGame.inGameUiManager.ToggleBackButton(false);

        List<TossData> tossDataList = new List<TossData>();

        JsonData data = JsonMapper.ToObject(socketResponse);
        for (int i = 0; i < data[0]["arrayTurn"].Count; i++)
        {
            CardData tossCard = new CardData(int.Parse(data[0]["arrayTurn"][i]["num"].ToString()),
                int.Parse(data[0]["arrayTurn"][i]["type"].ToString()));
            TossData tossData = new TossData(data[0]["arrayTurn"][i]["userId"].ToString(),
                data[0]["arrayTurn"][i]["userName"].ToString(), tossCard);
            tossDataList.Add(tossData);
        }

        tossDataList = UtilityScript.SortTossList(tossDataList, PlayerDataManager.GetPlayerData().userId);

        PlayerUiManager[] playerUiManagers = _gameInstances.InGame.inGameUiManager.GetPlayerUIManager();
        int maxCardRank = 0;
        TossAnimationParameters parameters = new TossAnimationParameters();
        for (int i = 0; i < tossDataList.Count; i++)
        {
            if (((int) tossDataList[i].cardData.rank) > maxCardRank)
            {
                maxCardRank = (int) tossDataList[i].cardData.rank;
                parameters.winnerPlayerName = tossDataList[i].userName;
            }

            tossDataList[i].cardDestinationPos = playerUiManagers[i].GetTossCard().position;
        }

        parameters.gameData = GetGameData();
        parameters.tossData = tossDataList;
        parameters.cardPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.card;
        parameters.centerPos = _gameInstances.InGame.inGameUiManager.GetTableCards().show.transform.position;
        parameters.cardLayer = _gameInstances.InGame.inGameUiManager.GetAllGameLayers().allCardsParent;
        parameters.entryAmount = _gameData.roomData.GetEntryAmount();
        parameters.cardProperties = CardProperties.GetCardProperties;
        parameters.tableText = _gameInstances.InGame.inGameUiManager.GetTableText();
        _gameInstances.InGame.inGameUiManager.GetTableText().SetText("");
        CardAnimationController.instance.ShowTossAnimation(parameters);
    }

    /// <summary>
    /// Leaves the loading screen up for 2 s after reconnection before destroying it.
    /// </summary>
    IEnumerator DestroyLoadingScreenAfterReconnection()
    {
        yield return new WaitForSeconds(2f);
        _gameInstances.InGame.inGameUiManager.DestroyScreen(GameConstants.ScreenName.InGame.Loading);
    }

    /// <summary>
    /// Payloads of 20 characters or fewer are ignored. The first entry gives the table ID, which is
    /// stored on GameData and as the last room for this game mode, where SendJoiningRequest reads
    /// it back. A tournament also copies its round and deal details into tourData. The game is
    /// added to GameManager once, outside the tutorial.
    /// </summary>
    void OnPlayerObjectResponseFound(string socketResponse)
    {
        Debug.Log("Enter in playerObject = " + socketResponse);
        if (!string.IsNullOrEmpty(socketResponse) && socketResponse.Length > 20)
        {
            JsonData data = JsonMapper.ToObject(socketResponse);
            _gameData.tourData = GameManager.instance.GetTournamentData();

            if (_gameData.roomData.gameMode == GameMode.Tournament && _gameData.tourData != null)
            {
                _gameData.tourData.tournamentTableUserId = data[0][0]["tournamentTableUserId"].ToString();
                _gameData.tourData.totalRounds = data[0][0]["totalRounds"].ToString();
                _gameData.tourData.tournamentRound = data[0][0]["tournamentRound"].ToString();
                _gameData.tourData.totalGameDeals = data[0][0]["totalGameDeals"].ToString();
                _gameData.tourData.currentDeal = data[0][0]["currentDeal"].ToString();
                _gameData.tourData.tournamentId = data[0][0]["tournamentId"].ToString();
                _gameInstances.InGame.inGameUiManager.GetTopUI().UpdateTourDetail(_gameData.tourData, _gameData);
            }

            _gameData.SetSocketTableId(data[0][0]["tableId"].ToString());
            GameManager.instance.LastRoomId.SetRoomId(GetGameData().roomData.gameMode,
                data[0][0]["tableId"].ToString());

            if (GameManager.TutorialState == 0 && !Flags().IsGameAdded && GameManager.instance != null)
            {
                GameManager.instance.AddGame(ref _gameData);
                Flags().IsGameAdded = true;
            }

            if (GameManager.TutorialState == 0 &&
                _gameInstances.InGame.socketController.GetSocketState() == SocketState.ReConnecting)
            {
                StartCoroutine(DestroyLoadingScreenAfterReconnection());
            }

            // The turn order is rebuilt from scratch on every player object, so it always matches
            // the latest server list.
            playerTurnOrder.Clear();
            for (int i = 0; i < data[0].Count; i++)
            {
                playerTurnOrder.Add(data[0][i]["userId"].ToString());
            }

            // Round details update only until the deal finishes. After that IsGameInitialized
            // keeps them fixed.
            if (!Flags().IsGameInitialized)
            {
                GetGameData().roundNo = UtilityScript.GetRoundNo(data);
                _gameInstances.InGame.inGameUiManager.GetTopUI().UpdateRoundDetails(GetGameData().roomData,
                    GetGameData().roundNo, GetGameData().GetSocketTableId());
            }

            // StartGame runs only from WaitingForOpponent or during reconnection, so repeated
            // player objects in a running game only refresh each player's details. The state is
            // set to Game_Running here even while the deal animation plays.
            if (UtilityScript.IsMatchStarted(data))
            {
                Debug.Log("Enter in match started  ");
                Flags().IsExitStopped = false;
                if (_gameInstances.InGame.socketController.GetSocketState() == SocketState.WaitingForOpponent ||
                    GetGameData().IsReconnecting)
                {
                    _gameInstances.InGame.socketController.SetSocketState(SocketState.InitializingCards);
                    StartGame(UtilityScript.SortPlayerList(GetPlayerDetails(data),
                        PlayerDataManager.GetPlayerData().userId));
                    GetGameData().IsReconnecting = false;
                }

                _gameInstances.InGame.socketController.SetSocketState(SocketState.Game_Running);
                for (int i = 0; i < data[0].Count; i++)
                {
                    PlayerScript player = GetPlayer(data[0][i]["userId"].ToString());
                    if (player != null)
                    {
                        player.UpdateDetails(data[0][i], GetGameData().roomData.type);
                    }
                }
            }
            else
            {
                Debug.Log("Enter in else case 1 ");
                List<PlayerData> playerDetails = new List<PlayerData>();
                for (int i = 0; i < data[0].Count; i++)
                {
                    playerDetails.Add(new PlayerData(data[0][i]["userId"].ToString(),
                        (data[0][i]["userName"].ToString()),
                        int.Parse(data[0][i]["totalPoints"].ToString())));
                }

                if (playerDetails.Count > 1)
                {
                    Flags().IsExitStopped = true;
                }

                ShowUsersDummyDetails(UtilityScript.SortPlayerList(playerDetails,
                    PlayerDataManager.GetPlayerData().userId));
            }
        }
    }

    /// <summary>
    /// Builds the JOIN_ROOM payload from the room, the player's profile and balance, the last
    /// socket table ID for this mode, the current socket table ID, location, device ID and IP
    /// addresses. Newtonsoft writes joinTime as ISO 8601 with the local offset, since DateTime.Now
    /// is a local time.
    /// </summary>
    void SendJoiningRequest()
    {
        var data = new
        {
            tableId = _gameData.roomData.roomId,
            no_of_player = _gameData.roomData.GetPlayersCount(),
            entryFee = _gameData.roomData.entryFee,

            userId = PlayerDataManager.GetPlayerData().userId,
            userName = PlayerDataManager.GetPlayerData().userName,
            chips = PlayerDataManager.GetPlayerData().availableTotalBalance,
            imageUrl = PlayerDataManager.GetPlayerData().profileImageURL,

            socketTableId = GameManager.instance.LastRoomId.GetRoomId(GetGameData().roomData.gameMode),
            loginTableId = GetGameData().GetSocketTableId(),

            latitude = GeolocationManager.instance.latitude,
            longitude = GeolocationManager.instance.longitude,
            referenceCode = "",
            deviceId = SystemInfo.deviceUniqueIdentifier,
            ipv4 = IPManager.GetIP(ADDRESSFAM.IPv4),
            ipv6 = IPManager.GetIP(ADDRESSFAM.IPv6),
            joinTime = DateTime.Now,
        };

        _gameInstances.InGame.socketController.SendToSocketServer(
            GameConstants.Socket.GetRequestEvent(RequestEvents.JOIN_ROOM),
            JsonConvert.SerializeObject(data));
    }

    /// <summary>
    /// Needs _gameData.tourData to be set, because tournamentId is read from it directly.
    /// </summary>
    void SendTournamentJoiningRequest()
    {
        var data = new
        {
            userId = PlayerDataManager.GetPlayerData().userId,
            userName = PlayerDataManager.GetPlayerData().userName,
            tournamentId = _gameData.tourData.tournamentId,
        };

        _gameInstances.InGame.socketController.SendToSocketServer(
            GameConstants.Socket.GetRequestEvent(RequestEvents.TAKE_SEAT),
            JsonConvert.SerializeObject(data));
    }

    /// <summary>
    /// Fills the seat UIs in the order sorted against the local user and hides any slots beyond the
    /// player count.
    /// </summary>
    void ShowUsersDummyDetails(List<PlayerData> userDetails)
    {
        Debug.Log("showing user details 1 ");
        GameLayers allLayers = _gameInstances.InGame.inGameUiManager.GetAllGameLayers();
         userDetails = UtilityScript.SortPlayerList(userDetails, PlayerDataManager.GetPlayerData().userId);
        PlayerUiManager[] allPlayerUiManager = _gameInstances.InGame.inGameUiManager.GetPlayerUIManager();
        for (int i = 0; i < userDetails.Count; i++)
        {
            allPlayerUiManager[i].ToggleUI(true);
            allPlayerUiManager[i].SetData(userDetails[i]);
        }

        for (int i = userDetails.Count; i < allPlayerUiManager.Length; i++)
        {
            allPlayerUiManager[i].ToggleUI(false);
        }
        Debug.Log("showing user details 2 ");
    }

    public CardData GetWildJoker()
    {
        return _wildJokerCard;
    }

    /// <summary>
    /// Always returns the same GameFlags instance, so every caller changes the shared flags
    /// directly.
    /// </summary>
    public GameFlags Flags()
    {
        return _gameFlags;
    }

    /// <summary>
    /// Sets isForVideoChat only for a private table whose title contains "Video" and where the
    /// invested amount is below the total balance. Then an entry fee of at least 0.01 gives true
    /// and 0 gives false. If either earlier test fails, the field keeps its previous value.
    /// </summary>
    public void CheckPrivateTableForVideoChat()
    {
        print("game mode = " + GetGameData().roomData.gameMode.ToString());
        if (GetGameData().roomData.gameMode == GameMode.PrivateTable && GetGameData().roomData.roomTitle.Contains("Video"))
        {
            print("inveted amount = " + GameManager.instance.GetTotalAmountInvestedInGame().ToString());
            print("available amount = " + PlayerDataManager.GetPlayerData().GetTotalBalance().ToString());
            if (GameManager.instance.GetTotalAmountInvestedInGame() < PlayerDataManager.GetPlayerData().GetTotalBalance())
            {
                print("entry fee = " + GetGameData().roomData.entryFee.ToString());
                if (GetGameData().roomData.entryFee >= 0.01f)
                {
                    isForVideoChat = true;
                }
                else
                {
                    isForVideoChat = false;
                }
            }
        }
    }
}
