/*
 * Runs the card table screen. On start it caches the room's game mode, loads the in-game screen
 * prefabs, clears the table and point texts, and sets up the player panels. Two seconds later it
 * asks the wallet service for balances, which then fill the top bar. Clicks route through
 * OnClickOnButton either to the local player's actions (discard, group, show, drop) or to pop-up
 * screens spawned by LoadScreen from their ScreenName value. Leaving the table goes through a
 * confirmation and, when exit is flagged as stopped, a second force-exit prompt before
 * LoadMainMenu. The serializable helper classes below hold layers, table card piles, table text,
 * action buttons and the top bar.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class InGameUiManager : ScreenLoader
{
    [SerializeField] private GameInstance _gameInstance;
    [SerializeField] private GameLayers gameLayers;
    [SerializeField] private Table_Cards tableCards;
    [SerializeField] private ButtonScript backButton;
    [SerializeField] private GameObject chatButton;
    [SerializeField] private GameObject tutorialPanel;
    [SerializeField] private GameObject addGameButton;
    [SerializeField] private TableText _tableText;
    [SerializeField] private Text _pointText;
    [SerializeField] private PlayerUiManager[] playerUiManagers;
    [SerializeField] private InteractionButtons interactionButtons;
    [SerializeField] private RectTransform blockCardBg;
    [SerializeField] private TopUI _topUi;
    private GameMode _gameMode;
    private bool dropIn;
    private void Awake()
    {
        // Runs in Awake so the canvas is registered with GameManager before this object's Start
        // loads screens onto it.
        GameManager.instance.SetCanvasDetails(GetCanvas());
    }

    private void Start()
    {
       
        // Cached once; later Drop and Back clicks branch on this value rather than rereading the
        // room data.
        _gameMode = _gameInstance.InGame.inGameManager.GetGameData().roomData.gameMode;
        LoadScreenPrefabs(PrefabsContainer.Prefabs.inGame.GetPrefabsAsScreen());
        GetTableText().SetText("");
        SetPointText("---");
        interactionButtons.HideAllButtons();
        interactionButtons.ToggleDropButton(false);
        var type = _gameInstance.InGame.inGameManager.GetGameData().roomData.type;
        for (var i = 0; i < playerUiManagers.Length; i++)
        {
             playerUiManagers[i].Init(type);
        }
        // Delayed by two seconds; the response handler then refreshes the top bar whether or not
        // balances changed.
        Invoke(nameof(UpdateWalletInfo), 2f);
        // With two players, the second panel is moved to where the fourth panel sits, and panels
        // from index 2 onward are scaled to zero. They are hidden this way while staying active.
        // playerUiManagers needs at least four entries here.
        if (_gameInstance.InGame.inGameManager.GetGameData().roomData.GetPlayersCount() == 2)
        {
            playerUiManagers[1].transform.position = playerUiManagers[3].transform.position;
            for (var i = 2; i < playerUiManagers.Length; i++)
            {
                playerUiManagers[i].transform.localScale = Vector3.zero;
            }
        }
        ToggleChatButton(false);
        // Keeps the leave button invisible for the first two seconds at the table.
        StartCoroutine(WaitAndHideLeaveButton());
    }

    private void AddPositionData()
    {
        
    }

    private void UpdateWalletInfo()
    {
        var userId = PlayerDataManager.GetPlayerData().userId;
        // Builds a GET request for the current user's wallet, passing the user id as its
        // parameter; OnWalletResponse receives the result.
        var parameters = new RequestParameters().SetRequestKey(WebRequestKey.GetWalletData).SetParam(userId)
            .SetMethodType(WebRequestMethod.Get).SetCallBack(OnWalletResponse);
        WebServices.instance.SendWebRequest(parameters);
    }

    private void OnWalletResponse(ResponseData responseData)
    {
        // On a request error the method returns early, so the top bar is not refreshed.
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            Debug.LogWarning("Response Error:- " + responseData.errorMessage);
            return;
        }
        var response = JsonMapper.ToObject(responseData.response);
        Debug.Log("Wallet Response:- " + responseData);
        // Balances are updated only when code is "0" and data is present. Each field goes through
        // double.Parse, so a non-numeric value throws. The top bar is then refreshed from whatever
        // the player data holds.
        if (response["code"].ToString() == "0" && response["data"] != null)
        {
            PlayerDataManager.GetPlayerData().availableTotalBalance = double.Parse(response["data"]["availableBalance"].ToString());
            PlayerDataManager.GetPlayerData().mainWallet = double.Parse(response["data"]["depositBalance"].ToString());
            PlayerDataManager.GetPlayerData().winWallet = double.Parse(response["data"]["withdrawableBalance"].ToString());
            PlayerDataManager.GetPlayerData().bonus = double.Parse(response["data"]["rummyBonusBalance"].ToString());
            PlayerDataManager.GetPlayerData().telmeNexBonus = double.Parse(response["data"]["bonusBalance"].ToString());
        }
        GetTopUI().UpdateDetails(_gameInstance.InGame.inGameManager.GetGameData().roomData);
    }

    /// <summary>
    /// Snaps the tournament header to one end and tweens its anchored position to the other over
    /// one second with a bounce. false moves it from y -346 to 42; true moves it from 42 to -346.
    /// </summary>
    public void PanelDropIn(bool value)
    {
        RectTransform dropRect = _topUi.tournamentModeUI.GetComponent<RectTransform>();
        if (!value)
        {
            dropRect.transform.localPosition = new Vector3(0, -346, 0);
            dropRect.DOAnchorPos(new Vector2(0, 42), 1, false).SetEase(Ease.OutBounce);
        }
        else
        {
            dropRect.transform.localPosition = new Vector3(0,  42, 0);
            dropRect.DOAnchorPos(new Vector2(0, -346), 1, false).SetEase(Ease.OutBounce);
        }
    }
    public void OnDropDownTopUI()
    {
        // dropIn starts false, so the first call passes true and sends the panel to -346.
        dropIn = !dropIn;
        PanelDropIn(dropIn);
    }
    
    IEnumerator WaitAndHideLeaveButton()
    {
        // The scale is saved before hiding so it can be restored after the wait. The coroutine
        // stops if this object is destroyed first.
        var scale = backButton.transform.localScale;
        backButton.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(2);
        backButton.transform.localScale = scale;
        
    }
    
    
    public void SpawnTutorialPanel()
    {
        // The tutorial is spawned under the canvas and given the game instance; the add-game
        // button is hidden only if it is assigned.
        if (tutorialPanel != null)
        {
            Instantiate(tutorialPanel, GetCanvas().transform).GetComponent<TutorialScript>().Init(_gameInstance);
            if (addGameButton != null)
            {
                addGameButton.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("Null reference exception tutorial panel is null");
        }
    }


    public void ToggleChatButton(bool isShow)
    {
        chatButton.SetActive(isShow);
    }
    public void ToggleBackButton(bool isShow)
    {
        if (backButton != null)
        {
            backButton.interactable = isShow;
        }
    }

    public TopUI GetTopUI()
    {
        return _topUi;
    }

    public void CheckIfEmojiLayerIsOverlapping()
    {
        // The emoji and message layer is shown only while a result screen manager exists, and
        // hidden otherwise.
        GetAllGameLayers().emojiAndMessageLayer.gameObject.SetActive(_gameInstance.InGame.GetResultScreenUiManager() != null);
    }

    public void ToggleBlockCardBg(bool isShow, List<Card> cards = null)
    {
        // Acts only when the background exists and is not scaled to zero on x. It is shown and
        // sized to the given cards. A null or empty card list always ends hidden, even when isShow
        // is true.
        if (blockCardBg != null && blockCardBg.transform.localScale.x > 0)
        {
            blockCardBg.gameObject.SetActive(isShow);
            if (isShow)
            {
                UtilityScript.MatchSizeToCard(blockCardBg, cards, GetCanvas());
            }

            if (cards == null || cards.Count <= 0)
            {
                blockCardBg.gameObject.SetActive(false);
            }
        }
    }
    public void HideBlockCardBg()
    {
        if (blockCardBg != null)
        {
            blockCardBg.gameObject.SetActive(false);
        }
    }

    public InteractionButtons GetInteractionButtons()
    {
        return interactionButtons;
    }

    /// <summary>
    /// Asks to leave only while the back button is interactable, as set by ToggleBackButton.
    /// Choosing No in either prompt does nothing.
    /// </summary>
    public override void OnClickedOnBackButton()
    {
        if (backButton.interactable)
        {
            ShowMessage(new MessageParameters("Are you sure you want to leave this table?",
                () =>
                {

                    // IsExitStopped is read when Yes is pressed, not when the prompt opens, so a
                    // change in between is honoured.
                    if (_gameInstance.InGame.inGameManager.Flags().IsExitStopped)
                    {
                        ShowMessage(new MessageParameters(GameConstants.ForceExitPopupMessage, () =>
                            {
                                LoadMainMenu();
                            }, () =>
                            {
                                return;
                            }, "Yes", "No"));
                    }
                    else
                    {
                        LoadMainMenu();
                    }
                }, () =>
                {
                    
                }, "Yes", "No"));
        }
    }

    /// <summary>
    /// Every click plays the click sound first, then dispatches on the event.
    /// </summary>
    public override void OnClickOnButton(ClickEvents eventName)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (eventName)
        {
            case ClickEvents.Discard:
                // Discard, Show and Drop act only while the local player still has turn time;
                // Group has no such check.
                if (_gameInstance.InGame.inGameManager.MyPlayer.IsTimeAvailableToPlayTurn())
                {
                    _gameInstance.InGame.inGameManager.MyPlayer.DiscardCard();
                    interactionButtons.HideAllButtons();
                }
                break;
            case ClickEvents.Group:
                _gameInstance.InGame.inGameManager.MyPlayer.MakeGroupOfSelectedCard();
                interactionButtons.HideAllButtons();
                break;
            case ClickEvents.Show:
                if (_gameInstance.InGame.inGameManager.MyPlayer.IsTimeAvailableToPlayTurn())
                {
                    // Buttons are hidden only after the player confirms; declining leaves them as
                    // they were.
                    ShowMessage(new MessageParameters("Are you sure you want to show?", () =>
                    {
                        interactionButtons.HideAllButtons();
                        _gameInstance.InGame.inGameManager.MyPlayer.ShowCardForSubmission();
                    }, () => { return; }, "Yes", "No"));
                }
                break;
            case ClickEvents.Drop:
                if (_gameInstance.InGame.inGameManager.MyPlayer.IsTimeAvailableToPlayTurn())
                {
                    // Tournaments use a dedicated drop panel with an auto-drop toggle, read when
                    // Yes is pressed. Other modes use the standard message and always pass false.
                    if (_gameMode == GameMode.Tournament)
                    {
                        // Child objects are found by path, so the prefab must contain
                        // Image/Message, Image/Buttons/Yes, Image/Buttons/No and Image/Option.
                        var dropPanel = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.DropPanel,
                            gameLayers.emojiAndMessageLayer);
                        dropPanel.transform.Find("Image/Message").GetComponent<Text>().text =
                            "Are you sure you want to drop this game?";
                        dropPanel.transform.Find("Image/Buttons/Yes").GetComponent<Button>().onClick.AddListener
                        (
                            () =>
                            {
                                var autoDrop = dropPanel.transform.Find("Image/Option").GetComponent<Toggle>()
                                    .isOn;
                                interactionButtons.HideAllButtons();
                                _gameInstance.InGame.inGameManager.MyPlayer.OnClickOnDropRound(autoDrop);
                                // Both buttons destroy the panel themselves, since no other code
                                // keeps a reference to it.
                                Destroy(dropPanel);
                            });
                        dropPanel.transform.Find("Image/Buttons/No").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            Destroy(dropPanel);
                        });
                    }
                    else
                    {
                        ShowMessage(new MessageParameters("Are you sure you want to drop this game?", () =>
                        {
                            interactionButtons.HideAllButtons();
                            _gameInstance.InGame.inGameManager.MyPlayer.OnClickOnDropRound(false);
                        }, () => { return; }, "Yes", "No"));
                    }
                }
                break;
            case ClickEvents.Settings:
                LoadScreen(GameConstants.ScreenName.InGame.Settings);
                break;
            case ClickEvents.AddGame:
                // At most three games may run together. With two running the add screen opens;
                // with three a notice is shown instead.
                if (GameManager.instance.GetAllGames().Count < 3)
                {
                    LoadScreen(GameConstants.ScreenName.InGame.AddGame);
                }
                else
                {
                    ShowMessage(new MessageParameters("You cannot add more than 3 tables", null, "Ok"));
                }
                break;
            case ClickEvents.Back :
                // Outside tournaments this repeats the two-step confirm of OnClickedOnBackButton,
                // but without checking whether the back button is interactable.
                if (_gameMode != GameMode.Tournament)
                {
                    ShowMessage(new MessageParameters("Are you sure you want to leave this table?", () =>
                    {
                        if (_gameInstance.InGame.inGameManager.Flags().IsExitStopped)
                        {
                            ShowMessage(new MessageParameters(GameConstants.ForceExitPopupMessage, () =>
                            {
                                LoadMainMenu();
                            }, () => { return; }, "Yes", "No"));
                        }
                        else
                        {
                            LoadMainMenu();
                        }
                    }, () => { return; }, "Yes", "No"));
                }
                else
                {
                    // Tournaments warn that the event has started. If exit is stopped, the
                    // follow-up offers only Ok, which still leads to the main menu.
                    ShowTournamentMessage(TournamentMessageParameters.DoubleButtonWithDesc("Leave Table",
                        GameConstants.tournamentMasterData.the_tournament_has_already_started, () =>
                        {
                            if (_gameInstance.InGame.inGameManager.Flags().IsExitStopped)
                            {
                                ShowTournamentMessage(new TournamentMessageParameters(() =>
                                {
                                    LoadMainMenu();
                                }, GameConstants.ForceExitPopupMessage, "Message", "Ok"));
                            }
                            else
                            {
                                LoadMainMenu();
                            }
                        }, null, "Yes", "No"));
                }
                break;
            case ClickEvents.Chat :
                // Chat opens only after the card distribution animation has ended; earlier clicks
                // are ignored.
                if ( _gameInstance.InGame.inGameManager.Flags().IsCardDistributionAnimationEnded)
                {
                    LoadScreen(GameConstants.ScreenName.InGame.Chat);    
                }
                break;
            case ClickEvents.Sort :
                break;
        }
    }

    public void SetPointText(string txt)
    {
        _pointText.text = txt;
    }
    public void ShowMessage(MessageParameters message)
    {
        // The message screen receives its MessageParameters as the only element of the parameters
        // array.
        LoadScreen(GameConstants.ScreenName.InGame.Message,new object[] {message} );
    }

    public void ShowTournamentMessage(TournamentMessageParameters message)
    {
        LoadScreen(GameConstants.ScreenName.InGame.TournamentMessage, new object[] {message});
    }

    public void DestroyScreen(GameConstants.ScreenName.InGame screenName)
    {
        // Screen enum values are cast to the int ids that ScreenLoader works with.
        DestroyScreen((int) screenName);
    }

    public void LoadScreen(GameConstants.ScreenName.InGame screenName, params object[] parameters)
    {
        // _gameInstance is passed along with every spawned screen so it can reach the game's
        // managers.
        SpawnScreen((int) screenName, parameters, _gameInstance);
    }


    public TableText GetTableText()
    {
        return _tableText;
    }

    public PlayerUiManager[] GetPlayerUIManager()
    {
        return playerUiManagers;
    }

    public GameLayers GetAllGameLayers()
    {
        return gameLayers;
    }

    public Table_Cards GetTableCards()
    {
        return tableCards;
    }
    public void LoadMainMenu()
    {
        _gameInstance.InGame.inGameManager.LoadMainMenu();
    }

    /// <summary>
    /// Maps the selection to buttons. With 0 cards all are hidden. With exactly 1, Show and Discard
    /// appear only when the pending action is Discard; otherwise all are hidden. With 2 or more,
    /// only Group appears, whatever the pending action; for example 3 selected cards always show
    /// Group.
    /// </summary>
    public void ActivateButtonsAccordingToCardSelection(int selectedCardCount, PlayerAction playerActionToBeHappen)
    {
        if (selectedCardCount == 0)
        {
            interactionButtons.HideAllButtons();
        }
        else
        {
            if (selectedCardCount == 1)
            {
                if (playerActionToBeHappen == PlayerAction.Discard)
                {
                    interactionButtons.ShowButton(InteractionButtons.ButtonType.ShowAndDiscard);
                }
                else
                {
                    interactionButtons.HideAllButtons();
                }
            }
            else
            {
                interactionButtons.ShowButton(InteractionButtons.ButtonType.Group);
            }
        }
    }
}

[System.Serializable]
public class GameLayers
{
    public RectTransform allCardsParent;
    public RectTransform topLayerCardParent;
    public RectTransform stripsLayer;
    /// <summary>
    /// Also parents the tournament drop panel spawned on a Drop click.
    /// </summary>
    public RectTransform emojiAndMessageLayer;
}

[System.Serializable]
public class Table_Cards
{
    public TableCards deck;
    public TableCards show;
    public TableCards discards;
    public TableCards wildJoker;
}

[System.Serializable]
public class TableText
{
    public Text text;
    public Image textbg;
    public float height1;
    public float height2;
 
    /// <summary>
    /// Does nothing when text is unassigned, but textbg must be set whenever text is. Empty text
    /// makes the background fully transparent. Any other text sets the alpha to 0.6 and applies
    /// height2 through SetHeight(true).
    /// </summary>
    public void SetText(string txt)
    {
        if (text != null)
        {
            text.text = txt;
            if (txt == "")
            {
                Color c = textbg.GetComponent<Image>().color;
                c.a = 0;
                textbg.GetComponent<Image>().color = c;
            }
            else
            {
                Color c = textbg.GetComponent<Image>().color;
                c.a = 0.6f;
                textbg.GetComponent<Image>().color = c;
                SetHeight(true);
            }
        }
    }
    /// <summary>
    /// isSmall true applies height2 and false applies height1, changing only the vertical size
    /// around the current anchors.
    /// </summary>
    public void SetHeight(bool isSmall)
    {
        if (isSmall)
        {
            textbg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height2);
             
            
        }
        else
        {
            textbg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height1);
        }
    }
}

[System.Serializable]
public class InteractionButtons
{
    public ButtonScript groupButton;
    public ButtonScript discardButton; 
    public ButtonScript showButton;
    public ButtonScript dropButton;

    [System.Serializable]
    public enum ButtonType
    {
        Group,
        Discard,
        Show,
        ShowAndDiscard
    }
    
    /// <summary>
    /// Hides group, discard and show; the drop button changes only through ToggleDropButton.
    /// </summary>
    public void HideAllButtons()
    {
        groupButton.gameObject.SetActive(false);
        discardButton.gameObject.SetActive(false);
        showButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Deal games never show Drop: a request to show it with GameType.Deal, the default, hides it
    /// instead. So ToggleDropButton(true) without a game type hides the button.
    /// </summary>
    public void ToggleDropButton(bool isShow, GameType gameType = GameType.Deal)
    {
        if (isShow && gameType == GameType.Deal)
        {
            isShow = false;
        }
        dropButton.gameObject.SetActive(isShow);
    }
    
    public void ShowButton(ButtonType buttonType)
    {
        // Everything is hidden first, so only the requested buttons end up visible.
        HideAllButtons();
        switch (buttonType)
        {
            case ButtonType.Group:
                groupButton.gameObject.SetActive(true);
                break;
            case ButtonType.Discard:
                discardButton.gameObject.SetActive(true);
                break;
            case ButtonType.Show:
                showButton.gameObject.SetActive(true);
                break;
            case ButtonType.ShowAndDiscard:
                showButton.gameObject.SetActive(true);
                discardButton.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }
}


[System.Serializable]
public class TopUI
{
    public GameObject pointModeUI;
    public GameObject otherModeUI;
    public GameObject tournamentModeUI;
    public Text pointModeID;
    public Text otherModeID;
    public Text gameName;
    public Text entryFee;
    public Text winAmount;
    public Text pointValue;
    public Text BalanceAmount;
    public Text Point_balanceAmount;
    public Text roundtxt;
    public Text tourtxt;
    public Text dealtxt;
    //tournament position reference
    public Transform RoundItemContainer;
    public Text NextRoundFooter;
    public Transform[] posArray;
    
    /// <summary>
    /// Tournament rooms return at once; their header is filled by UpdateTourDetail and
    /// UpdatePositionDetails instead.
    /// </summary>
    public void UpdateDetails(RoomData roomData)
    {
        
        if (roomData.gameMode == GameMode.Tournament)
        {
            return;
        }
        
        if (roomData.gameMode == GameMode.Practice)
        {
            // Practice rooms show Free for both fee and prize; other modes show the rounded entry
            // amount and the room's winning amount.
            entryFee.text = "Free";
            winAmount.text = "Free";
        }
        else
        {
            entryFee.text = UtilityScript.GetRound(roomData.GetEntryAmount());
            winAmount.text = roomData.GetWinningAmount();
        }
        gameName.text = roomData.GetRoomName();
        // Both balance texts get the same total, so whichever header is active shows it.
        BalanceAmount.text = PlayerDataManager.GetPlayerData().GetTotalBalance().ToString();
        Point_balanceAmount.text = PlayerDataManager.GetPlayerData().GetTotalBalance().ToString();
        // Point shows the point-mode header with its point value; any other type shows the other
        // header.
        if (roomData.type == GameType.Point)
        {
            pointModeUI.SetActive(true);
            otherModeUI.SetActive(false);
           
            pointValue.text = "Point Value  " +UtilityScript.GetRound(roomData.GetPointOrEntry());
        }
        else
        {
            pointModeUI.SetActive(false);
            otherModeUI.SetActive(true);
        }
        
    }

    public void UpdateTourDetail(TourData tourData, GameData gameData)
    {
        tournamentModeUI.SetActive(true);
        // Falls back to #### while the game has no socket table id.
        var tableId = !string.IsNullOrEmpty(gameData.GetSocketTableId()) ? gameData.GetSocketTableId() : "####";
        // Uses Unity rich-text tags for bold labels and the coloured id.
        tourtxt.text = "<b>Tourn: </b> #<color=#DFCBA0>"+tourData.tournamentId+ " - "+tableId+"</color>";
        roundtxt.text = "<b>Round: </b> "+tourData.tournamentRound+"/"+tourData.totalRounds;
        dealtxt.text = "<b>Deal: </b> "+tourData.currentDeal+"/"+tourData.totalGameDeals;
    }

    public void UpdatePositionDetails(TourData tourData)
    {
        // Divides nextRoundTime by 60 and prints up to two decimals; the "#.##" format prints
        // nothing for a zero value.
        float nextRoundTime = tourData.nextRoundTime / 60;
        NextRoundFooter.text = "Next round will start in ~"+ nextRoundTime.ToString("#.##");
        // posArray is indexed in step with positionDataList, so it needs at least as many entries.
        // Entries that are the container itself are skipped.
        for (int i = 0; i < tourData.positionDataList.Count; i++)
        {
            if (posArray[i] != RoundItemContainer.transform)
            {
                posArray[i].Find("Round/GameObject/Image").gameObject.SetActive(true);
                posArray[i].Find("Round/GameObject/Round").GetComponent<Text>().text = tourData.positionDataList[i].postion.ToString();
                // In the final round every row reads Move To Final instead of its prize.
                posArray[i].Find("Players/Players").GetComponent<Text>().text = tourData.finalRound == true ? "Move To Final" : tourData.positionDataList[i].prize;
            }
        }
    }

    public void UpdateRoundDetails(RoomData roomData , int roundNo, string tableID)
    {
        // Round numbers of zero or below display as 1; for example, roundNo 0 gives "Name-1".
        if (roundNo <= 0)
        {
            roundNo = 1;
        }
        gameName.text = roomData.GetRoomName() + "-" + roundNo.ToString();
        // Both ids are set so whichever header is active shows the table id.
        pointModeID.text = "#"+tableID;
        otherModeID.text = "#"+tableID;
    }
}
