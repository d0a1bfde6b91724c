/*
 * Shows the end-of-round result table: one row per player with points, totals, win amount, a
 * result label and grouped cards, plus the wild joker and a heading describing the table. Start
 * registers the screen with the game instance and hides the interaction buttons. ShowResult
 * rebuilds the rows from a socket payload whose first element is the player array. ShowCountDown
 * is ticked to update the footer text and destroys the screen at zero. OnDestroy unregisters the
 * screen and, unless the game is over, resets the table for the next round; the back button can
 * trigger that reset early. For the local seat, ShowResult also sets the tournament pop-up string
 * that ShowCountDown later prints, and it sends a completion analytics event.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultScreenUiManager : ClickListner
{
    public enum CountDownType
    {
        NextMatchStart,
        GameOver,
        Null,
    }

    /// <summary>
    /// Scale applied to each result card relative to its prefab size.
    /// </summary>
    private const float CARD_SCALE = 0.4f;

    private GameInstance _gameInstance;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private Sprite winnerStripSprite;

    [SerializeField]
    private Text countDownText;

    [SerializeField]
    private Text headingText;

    [SerializeField]
    private ScrollRect scrollRect;

    /// <summary>
    /// Set from ShowCountDown. While it is false, leaving the screen resets the table, and win
    /// amounts show "--" outside Practice.
    /// </summary>
    private bool _isGameOver;

    /// <summary>
    /// Records the first countdown kind seen; it only moves from NextMatchStart to GameOver, never
    /// back.
    /// </summary>
    private CountDownType countDownType = CountDownType.Null;

    /// <summary>
    /// Guards ResetTableForNextRound so the table is reset at most once, whether by the back button
    /// or by destruction.
    /// </summary>
    bool isTableResetedForNextRound;
    GameType gameType;
    /// <summary>
    /// Set after the first payload row writes the heading, so later ShowResult calls keep it.
    /// </summary>
    bool isHeadingUpdated;

    [SerializeField]
    GameObject BackBtn;

    [SerializeField]
    GameObject LeaveTableBtn;

    

    /// <summary>
    /// Set in Pool when the local total reaches the pool limit, or in a tournament when not
    /// qualified. It switches the back button from hiding the screen to leaving the game.
    /// </summary>
    public bool isIamOut;
    /// <summary>
    /// True when the heading row reports the current deal equal to the total deals; it selects the
    /// tournament next-round footer text.
    /// </summary>
    public bool isLastDeal;
    // Start is called before the first frame update
    void Start()
    {
        // Marks a game as played and snapshots the player's total balance as it stands when the
        // result screen opens.
        GameManager.IsGamePlayed = true;
        GameManager.balanceOnResultScreen = PlayerDataManager.GetPlayerData().GetTotalBalance();
        
        _gameInstance = GetComponent<ParametersHolder>().GetParameters()._gameInstances;
        _gameInstance.InGame.SetResultScreenUiManager(this);

        // Flags the result as shown and hides the in-game action buttons while the table is up.
        _gameInstance.InGame.inGameManager.Flags().IsResultShown = true;
        _gameInstance.InGame.inGameUiManager.GetInteractionButtons().HideAllButtons();

        countDownText.text = "";

        // Wildjoker
        Transform wildJokerContainer = transform.Find("Panel/Bottom/CardPos");
        // The wild joker card is placed at Panel/Bottom/CardPos at full scale and initialized with
        // its own rank as the wild rank.
        var card = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.card, wildJokerContainer).GetComponent<Card>();
        card.transform.localScale = Vector3.one;
        card.transform.localPosition = Vector3.zero;
        card.Init(_gameInstance.InGame.inGameManager.GetWildJoker(), null, _gameInstance.InGame.inGameManager.GetWildJoker().rank, true);

        //round management 

        gameType = _gameInstance.InGame.inGameManager.GetGameData().roomData.type;
       

        // MyPlayer can be null, so the turn-end sound is turned off only when a local player
        // exists.
        if (_gameInstance.InGame.inGameManager.MyPlayer != null)
        {
            _gameInstance.InGame.inGameManager.MyPlayer.ToggleTurnEndSound(false);
        }

        _gameInstance.InGame.inGameUiManager.CheckIfEmojiLayerIsOverlapping();

    }
    /// <summary>
    /// Unregisters this screen and rechecks the emoji layering. The reset also runs here, so
    /// closing the screen by countdown still prepares the next round.
    /// </summary>
    private void OnDestroy()
    {
        _gameInstance.InGame.SetResultScreenUiManager(null);
        _gameInstance.InGame.inGameUiManager.CheckIfEmojiLayerIsOverlapping();
        ResetTableForNextRound();
    }

    /// <summary>
    /// Skipped once the game is over and after a previous reset; both the back button and OnDestroy
    /// call it.
    /// </summary>
    private void ResetTableForNextRound()
    {
        //call this function if you are leaving the result table , or the result screen
        if (!_isGameOver && !isTableResetedForNextRound)
        {
            _gameInstance.InGame.inGameManager.ResetTableForNextRound();
            isTableResetedForNextRound = true;
        }
    }

    public void OnClickOnBackButton()
    {
        // Once the game is over or the local player is out, Back leaves. In Point rooms a true
        // Rematch() leads to leaving the table and destroying the scene; otherwise, and in other
        // game types, it goes to the main menu.
        if (_isGameOver || isIamOut)
        {
            if (_gameInstance.InGame.inGameManager.GetGameData().roomData.type == GameType.Point)
            {
                if(_gameInstance.InGame.inGameManager.Rematch())
                {
                    _gameInstance.InGame.inGameManager.LeaveTableAndDestroyScene();

                }
                else
                {
                    _gameInstance.InGame.inGameManager.LoadMainMenu("");
                }
            }
            else
            {
                _gameInstance.InGame.inGameManager.LoadMainMenu("");
            }
        }
        else
        {
            // Mid-match, Back only hides the screen by scaling it to zero, which keeps it alive
            // for later countdown ticks, and it resets the table at once.
            transform.localScale = Vector3.zero;
            ResetTableForNextRound();
        }
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnBackButton();
                break;
            case ClickEvents.LeaveTable:
                _gameInstance.InGame.inGameManager.LoadMainMenu("");
                break;
            default:
                Debug.Log($"event not found");
                break;
        }
    }

    /// <summary>
    /// Called on each countdown tick. The first call fixes the countdown kind. A later game-over
    /// tick upgrades it and, if Back had hidden the screen at zero scale, shows it again.
    /// </summary>
    public void ShowCountDown(int remainingCountDown, bool isGameOver)
    {
        _isGameOver = isGameOver;
        if (countDownType == CountDownType.Null)
        {
            countDownType = isGameOver ? CountDownType.GameOver : CountDownType.NextMatchStart;
        }
        else
        {
            if (isGameOver && countDownType != CountDownType.GameOver)
            {
                countDownType = isGameOver ? CountDownType.GameOver : CountDownType.NextMatchStart;
                if (transform.localScale.x == 0) transform.localScale = Vector3.one;
            }
        }

        if (isGameOver)
        {
            // Game-over footer: non-tournament Point rooms announce the next match, a tournament
            // player who is out gets popUpString first, and the others see the game ending.
            if (_gameInstance.InGame.inGameManager.GetGameData().roomData.type == GameType.Point &&
                 _gameInstance.InGame.inGameManager.GetGameData().roomData.gameMode != GameMode.Tournament)
            {
                countDownText.text = $"Next match starting in ~{remainingCountDown}";
            }
            else if (_gameInstance.InGame.inGameManager.GetGameData().roomData.gameMode == GameMode.Tournament && isIamOut)
            {
                countDownText.text = $" {_gameInstance.InGame.inGameManager.popUpString} Game will over in ~{remainingCountDown}";
            }
            else
            {
                countDownText.text = $"Game will over in ~{remainingCountDown}";
            }
        }
        else
        {
            // Between deals, tournaments show the next-round text with popUpString after the last
            // deal and the next-deal text otherwise; other modes show the next-round text.
            if(_gameInstance.InGame.inGameManager.GetGameData().roomData.gameMode == GameMode.Tournament)
            {
                if(isLastDeal)
                {
                    countDownText.text = $" {_gameInstance.InGame.inGameManager.popUpString} Next round will start in ~{remainingCountDown}";
                }
                else
                {
                    countDownText.text = $"Next deal will start in ~{remainingCountDown}";
                }
            }
            else
            {
                countDownText.text = $"Next round will start in ~{remainingCountDown}";
                
            }
        }

        // At zero or below, the screen destroys itself, which triggers OnDestroy and the table
        // reset.
        if (remainingCountDown <= 0)
        {
            Destroy(gameObject);
        }
    }

    public void ShowResult(string socketResponse)
    {
        Debug.Log("ShowResult :-----" + socketResponse);
        var resultResponse = JsonMapper.ToObject(socketResponse);
        // A payload with as many players as there are existing rows is treated as already shown
        // and ignored; otherwise all rows are destroyed and rebuilt.
        if (resultResponse[0].Count == container.transform.childCount)
        {
            return;
        }
        for (var i = 0; i < container.transform.childCount; i++)
        {
            Destroy(container.transform.GetChild(i).gameObject);
        }

        // Row tint alternates among non-winners. The flag starts true; the first loser flips it to
        // false and keeps its colour, and the second flips it back and gets ChangeAlpha(0), and so
        // on. Winners do not flip it.
        var hideShowColor = true;
        var isPractice = _gameInstance.InGame.inGameManager.GetGameData().roomData.gameMode == GameMode.Practice;
        for (var i = 0; i < resultResponse[0].Count; i++)
        {
            var gameData = _gameInstance.InGame.inGameManager.GetGameData();
            // The heading comes from the first row only. Point rooms use GetPointOrEntry, other
            // types use gameOrpoint, and tournaments show the round, the deal and the payload's
            // player count, such as Round-2/3 : Deal-1/2.
            if (!isHeadingUpdated)
            {
                if (gameData.roomData.gameMode != GameMode.Tournament)
                {
                    if (gameType == GameType.Point)
                    {
                        headingText.text = $"{gameType} {gameData.roomData.GetPointOrEntry()} : R-{int.Parse(resultResponse[0][i]["round"].ToString())} : PL-{gameData.roomData.GetPlayersCount()} : ID-{gameData.GetSocketTableId()}";
                    }
                    else
                    {
                        headingText.text = $"{gameType} {gameData.roomData.gameOrpoint} : R-{int.Parse(resultResponse[0][i]["round"].ToString())} : PL-{gameData.roomData.GetPlayersCount()} : ID-{gameData.GetSocketTableId()}";
                    }
                }
                else
                {
                    headingText.text = $"Tournament-#{gameData.tourData.tournamentId} : Round-{int.Parse(resultResponse[0][i]["tournamentRound"].ToString())}/{int.Parse(resultResponse[0][i]["totalRounds"].ToString())} : Deal-{int.Parse(resultResponse[0][i]["currentDeal"].ToString())}/{int.Parse(resultResponse[0][i]["totalGameDeals"].ToString())} : PL-{resultResponse[0].Count} : ID-{gameData.GetSocketTableId()}";

                    // When currentDeal equals totalGameDeals, for example 3 of 3, this is the last
                    // deal, and the footer switches to the next-round text.
                    if(int.Parse(resultResponse[0][i]["currentDeal"].ToString()) == int.Parse(resultResponse[0][i]["totalGameDeals"].ToString()))
                    {
                        isLastDeal = true;
                    }
                }
                isHeadingUpdated = true;
            }

            var currentPlayerScript = _gameInstance.InGame.inGameManager.GetPlayer(resultResponse[0][i]["userId"].ToString());
            // In Pool, the local player is out once totalPoints reaches gameOrpoint, for example
            // 101 points against a 101 limit.
            if (currentPlayerScript != null && currentPlayerScript.IsMe() && _gameInstance.InGame.inGameManager.GetGameData().roomData.type == GameType.Pool)
            {
                isIamOut = int.Parse(resultResponse[0][i]["totalPoints"].ToString()) >= _gameInstance.InGame.inGameManager.GetGameData().roomData.gameOrpoint;
            }

            // A row is drawn for players without a seat script, or whose last played round is at
            // least the current round; seated players who stopped earlier are skipped.
            if (currentPlayerScript == null || currentPlayerScript.GetPlayerData().MaxRoundPlayed >= _gameInstance.InGame.inGameManager.GetGameData().roundNo)
            {

                var playerUi = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.result.playerUI, container.transform);
                playerUi.transform.Find("Name").GetComponent<Text>().text = resultResponse[0][i]["name"].ToString();
                playerUi.transform.Find("Point").GetComponent<Text>().text = resultResponse[0][i]["gamePoints"].ToString();

                // Non-tournament Point rooms show "--" in the total column; the other modes show
                // totalPoints.
                if (gameType == GameType.Point && gameData.roomData.gameMode != GameMode.Tournament)
                {
                    playerUi.transform.Find("TotalScore").GetComponent<Text>().text = "--";
                }
                else
                {
                    playerUi.transform.Find("TotalScore").GetComponent<Text>().text = resultResponse[0][i]["totalPoints"].ToString();
                }

                // Before game over, outside Practice, the amount is "--"; once the game is over,
                // the win and loss branches below may overwrite it.
                if (!_isGameOver && !isPractice)
                {
                    playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "--";
                }

                var resultText = playerUi.transform.Find("Result").GetComponent<Text>();
                var isDropped = false;
                if (resultResponse[0][i]["isWinner"].Equals(true)) //winner
                {
                    // Winner rows get the winner strip, move to the top of the list, and show a
                    // cup instead of text. In non-tournament games they show the winning amount
                    // with a plus sign.
                    playerUi.GetComponent<Image>().sprite = winnerStripSprite;
                    playerUi.transform.SetSiblingIndex(0);
                    resultText.text = "";
                    resultText.transform.Find("WinCup").gameObject.SetActive(true);

                    if (_isGameOver && !isPractice)
                    {
                        if (gameData.roomData.gameMode != GameMode.Tournament)
                        {
                            playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "+₹" + resultResponse[0][i]["winningAmount"].ToString();
                        }
                        else
                        {
                            playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "--";
                        }
                    }
                }
                else
                {
                    hideShowColor = !hideShowColor;
                    // Loser label priority: first drop, then middle drop (both read "Dropped" in
                    // Deal), then cardGroup.result when non-empty, else "Lost".
                    if (resultResponse[0][i]["isFirstDrop"].Equals(true))
                    {
                        if (gameType == GameType.Deal)
                        {
                            resultText.text = "Dropped";
                        }
                        else
                        {
                            resultText.text = "FirstDrop";
                        }

                        isDropped = true;
                    }
                    else if (resultResponse[0][i]["isMiddleDrop"].Equals(true))
                    {
                        if (gameType == GameType.Deal)
                        {
                            resultText.text = "Dropped";
                        }
                        else
                        {
                            resultText.text = "MiddleDrop";
                        }

                        isDropped = true;
                    }
                    else if (resultResponse[0][i].Keys.Contains("cardGroup") && resultResponse[0][i]["cardGroup"] != null && resultResponse[0][i]["cardGroup"]["result"] != null && resultResponse[0][i]["cardGroup"]["result"].ToString().Length > 0)
                    {
                        resultText.text = resultResponse[0][i]["cardGroup"]["result"].ToString();
                    }
                    else
                    {
                        resultText.text = "Lost";
                    }

                    resultText.transform.Find("WinCup").gameObject.SetActive(false);
                    // In non-tournament games, a loser's winningAmount is shown with a minus sign.
                    if (_isGameOver && !isPractice)
                    {
                        if (gameData.roomData.gameMode != GameMode.Tournament)
                        {
                            playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "-₹" + resultResponse[0][i]["winningAmount"].ToString();
                        }
                        else
                        {
                            playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "--";
                        }
                    }

                    if (hideShowColor)
                    {
                        var image = playerUi.GetComponent<Image>();
                        image.color = image.color.ChangeAlpha(0);
                    }
                }

                // When the row carries tournament prize data, the prize replaces any amount set
                // above.
                if (resultResponse[0][i].Keys.Contains("tournamentWinner") && resultResponse[0][i].Keys.Contains("prizeAmount"))
                {
                    playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "+₹" + resultResponse[0][i]["prizeAmount"].ToString();
                }

                var cardContainer = playerUi.transform.Find("CardContainer").GetComponent<RectTransform>();
                var wildJokerRank =_gameInstance.InGame.inGameManager.GetWildJoker().rank;

                // At most 13 cards are laid out; any extra cards are logged as an error and
                // dropped.
                if (resultResponse[0][i]["cards"] != null)
                {
                    var cardList = new List<Card>();
                    var cardCount = resultResponse[0][i]["cards"].Count;
                    if (cardCount > 13)
                    {
                        Debug.LogError("More than 13 cards found in result response ");
                        cardCount = 13;
                    }
                    for (var j = 0; j < cardCount; j++)
                    {
                        var cardData = new CardData(resultResponse[0][i]["cards"][j]);

                        var card = Instantiate(
                            PrefabsContainer.Prefabs.inGame.ChildPrefab.card,
                            cardContainer)
                            .GetComponent<Card>();
                        card.transform.localScale = Vector3.one * CARD_SCALE;
                        // Dropped players' cards are instantiated but never initialized, so their
                        // card values are not applied.
                        if (!isDropped)
                        {
                            card.Init(cardData, null, wildJokerRank, true);
                        }

                        cardList.Add(card);
                    }

                    // Cards are only aligned when cardGroup is present. Normally the group sizes,
                    // such as [3, 3, 4, 3], are passed to MakeGroup to split cardList; dropped
                    // players get one group holding all their cards.
                    if (resultResponse[0][i].Keys.Contains("cardGroup") && resultResponse[0][i]["cardGroup"] != null)
                    {
                        var cardGroups = new List<List<Card>>();
                        if (!isDropped)
                        {
                            var groupLen = resultResponse[0][i]["cardGroup"]["groups"].Count;
                            var groupSizes = new int[groupLen];
                            for (var j = 0; j < groupSizes.Length; j++)
                            {
                                groupSizes[j] = int.Parse(resultResponse[0][i]["cardGroup"]["groups"][j].ToString());
                            }

                            cardGroups = cardList.MakeGroup(groupSizes);
                        }
                        else
                        {
                            cardGroups.Add(cardList);
                        }

                        // Practice rows show "Free" as the amount, but only when cardGroup is
                        // present.
                        if (isPractice)
                        {
                            playerUi.transform.Find("WinAmount").GetComponent<Text>().text = "Free";
                        }

                        // Cards are positioned directly, with no animation callback and no strip
                        // creation.
                        var cardAlignmentParameters = new CardAlignmentParameters();
                        cardAlignmentParameters.cards = cardGroups;
                        cardAlignmentParameters.container = cardContainer;
                        cardAlignmentParameters.numberOfCards = cardList.Count;
                        cardAlignmentParameters.canvas = _gameInstance.InGame.inGameUiManager.GetCanvas();
                        cardAlignmentParameters.OnAnimationEnded = null;
                        cardAlignmentParameters.isDirectChangePos = true;
                        cardAlignmentParameters.isCreateStrip = false;
                        cardAlignmentParameters.stripLayer = _gameInstance.InGame.inGameUiManager.GetAllGameLayers().stripsLayer;

                        CardAnimationController.instance.AlignCardGroups(cardAlignmentParameters);
                    }
                }

                //Message Setup
                if (currentPlayerScript != null && currentPlayerScript.IsMe())
                {
                    // Only the local player's row sets the tournament message and logs analytics.
                    InGameManager inGameManager = _gameInstance.InGame.inGameManager;
                    // When a tournamentWinner key is present, winners get the configured won
                    // message with [amt] and [rank] filled in, or the runner-up text if either
                    // value is missing. Others get the runner-up text followed by the filled
                    // template, or by nothing.
                    if (resultResponse[0][i].Keys.Contains("tournamentWinner"))
                    {
                        var tournamentWinner = (bool)resultResponse[0][i]["tournamentWinner"];
                        string display = "You have won [amt] and finished on Rank [rank]";

                        if (tournamentWinner)
                        {
                            string winnerString = GameConstants.tournamentMasterData.won_message;

                            if (resultResponse[0][i].Keys.Contains("prizeAmount") && resultResponse[0][i].Keys.Contains("rank"))
                            {
                                winnerString = winnerString.Replace("[amt]", "₹" + resultResponse[0][i]["prizeAmount"].ToString());
                                winnerString = winnerString.Replace("[rank]", resultResponse[0][i]["rank"].ToString());
                            }
                            else
                            {
                                winnerString = GameConstants.tournamentMasterData.runner_up;
                            }

                            inGameManager.popUpString = winnerString;
                        }
                        else
                        {
                            if (resultResponse[0][i].Keys.Contains("prizeAmount") && resultResponse[0][i].Keys.Contains("rank"))
                            {
                                display = display.Replace("[amt]", "₹" + resultResponse[0][i]["prizeAmount"].ToString());
                                display = display.Replace("[rank]", resultResponse[0][i]["rank"].ToString());
                            }
                            else
                            {
                                display = "";
                            }

                            inGameManager.popUpString = GameConstants.tournamentMasterData.runner_up + ' ' + display;
                        }
                    }
                    else if (resultResponse[0][i].Keys.Contains("qualifiedForNextRound"))
                    {
                        // Qualifying hides the Leave Table and Back buttons; not qualifying sets
                        // isIamOut.
                        var qualifiedForNextRound = (bool)resultResponse[0][i]["qualifiedForNextRound"];

                        if (qualifiedForNextRound)
                        {
                            inGameManager.popUpString = GameConstants.tournamentMasterData.you_have_qualified_for_the_next;
                            LeaveTableBtn.SetActive(false);
                            BackBtn.SetActive(false);
                        }
                        else
                        {
                            isIamOut = true;
                            inGameManager.popUpString = GameConstants.tournamentMasterData.not_qualified_for_next_round;
                        }
                    }

                    var roomData = _gameInstance.InGame.inGameManager.GetGameData().roomData;
                    // The event name defaults to the practice name, which is kept for Cash rooms
                    // of another type and for any other mode, such as Tournament.
                    string eventName = "Practice_Game_Completed";
                    if (roomData.gameMode == GameMode.Cash)
                    {
                        if (roomData.type == GameType.Point)
                        {
                            eventName = "Points_Cash_Game_Completed";
                        }
                        else if (roomData.type == GameType.Deal)
                        {
                            eventName = "Deal_Cash_Game_Completed";
                        }
                        else if (roomData.type == GameType.Pool)
                        {
                            eventName = "Pool_Cash_Game_Completed";
                        }
                    }
                    else if (roomData.gameMode == GameMode.PrivateTable)
                    {
                        eventName = "PRIVATE_TABLE_COMPLETED";
                    }
                    else if (roomData.gameMode == GameMode.Practice)
                    {
                        eventName = "Practice_Game_Completed";
                    }

                    Dictionary<string, string> eventProperties = new Dictionary<string, string>
                    {
                        { "Identity", PlayerDataManager.GetPlayerData().userId},
                        { "Name", PlayerDataManager.GetPlayerData().userName},
                        { "Max_Players", roomData.players.ToString()},
                        { "Point_Value", roomData.GetPointOrEntry().ToString()},
                        { "Min_Entry", roomData.GetEntryAmount().ToString()},
                    };
                    // Type_of_Game is added only when the practice event name is used.
                    if (eventName == "Practice_Game_Completed")
                    {
                        eventProperties.Add("Type_of_Game", roomData.type.ToString());
                    }

                    eventProperties.Add("Player_Status", resultResponse[0][i]["isWinner"].Equals(true) ? "Win":"Lost");
                    eventProperties.Add("Table_Dropped", _gameInstance.InGame.inGameManager.Flags().isPlayerDropped ? "Yes":"No");

                    // Both amount fields read winningAmount; the side that does not apply is "₹
                    // 0".
                    eventProperties.Add("Amount_Won", resultResponse[0][i]["isWinner"].Equals(true) ? "₹"+ resultResponse[0][i]["winningAmount"].ToString(): "₹ 0");
                    eventProperties.Add("Amount_Lost", !resultResponse[0][i]["isWinner"].Equals(true) ? "₹" + resultResponse[0][i]["winningAmount"].ToString() : "₹ 0");

                    eventProperties.Add("Round", int.Parse(resultResponse[0][i]["round"].ToString()).ToString());

                    // Sent on each ShowResult call that renders the local row, so a rebuilt result
                    // logs the event again.
                    CleverTapUnity.SharedInstance.LogEvent(eventName, eventProperties);
                }
            }
        }

        // Waits until the end of the frame so the new rows are laid out, then scrolls to the top,
        // which verticalNormalizedPosition 1 selects.
        StartCoroutine(WaitAndAdjustScrollRect());
    }
    IEnumerator WaitAndAdjustScrollRect()
    {
        yield return new WaitForEndOfFrame();
        scrollRect.verticalNormalizedPosition = 1;
    }
}
