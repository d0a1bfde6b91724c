/*
 * Runs one seat at a card table: it builds the local player's hand as card objects, tracks the
 * action the seat must take next, and turns picks, discards, shows and drops into socket requests.
 * Every change to the hand edits `_playerData.cards` and then calls AlignCardsGroupWise, which
 * recomputes the points, lays the groups out through the animation controller and saves the
 * grouping under the table id. A group is defined only by each card's group id. The strip list
 * returned by the layout callback sets the group count and drives the add-here buttons. Countdown
 * updates open and close the turn window that DiscardCard checks, and many paths act only when
 * IsMe holds.
 */
using Firebase;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using static CardAnimationCallback;
using static CardAnimationController;
using static UtilityScript;

public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Holds the seat's data; its `cards` list is the live hand of Card components that every hand
    /// operation reads and changes in place.
    /// </summary>
    [SerializeField] PlayerData _playerData;

    /// <summary>
    /// Cached in Init; supplies the parent a card rests under and the top-layer parent it moves to
    /// while dragged.
    /// </summary>
    GameLayers _cardLayers;
    [SerializeField] private GameInstance _gameInstances;
    private PlayerUiManager _playerUIManager;
    /// <summary>
    /// Changed only through ChangePlayerAction; Discard enables drag-to-pile in
    /// CheckIfDragToTableCards, and PickCard is the only state in which OnClickOnDropRound sends a
    /// drop.
    /// </summary>
    [SerializeField] private PlayerAction _currentPlayerActionToBeHappen;
    /// <summary>
    /// Replaced by the strips handed to the OnAnimationEnded callback in AlignCardsGroupWise; its
    /// count is the group count that MakeGroupOfSelectedCard checks against the limit of 6.
    /// </summary>
    List<CardStripScript> stripList = new List<CardStripScript>();
    /// <summary>
    /// Set from the countdown in ShowCountDown and cleared in ResetTurn; DiscardCard does nothing
    /// while it is false.
    /// </summary>
    bool _isTimeAvailableToPlayTurn;

    /// <summary>
    /// ShowCardForSubmission sets this to true after sending the show request;
    /// ToggleShowCardRequestBool is the only way it is changed.
    /// </summary>
    [SerializeField] bool isShowCardRequestSent;
    /// <summary>
    /// Created in Init only for the local player, so for other seats it stays null and
    /// ToggleTurnEndSound has no effect.
    /// </summary>
    AudioSource turnTimeEndAudioSource;
    Table_Cards _tableCards;
    GameType _gameType;

    /// <summary>
    /// Must run before any other method, because it assigns the game instance, UI manager and
    /// player data that they all dereference. `_playerData` is set before IsMe is called, since
    /// IsMe reads it.
    /// </summary>
    public void Init(PlayerUiManager playerUIManager, PlayerData playerData, List<CardData> cardData, GameInstance gameInstances)
    {
        this._gameInstances = gameInstances;
        _playerUIManager = playerUIManager;
        _cardLayers = gameInstances.InGame.inGameUiManager.GetAllGameLayers();
        _playerData = playerData;
        _playerUIManager.ToggleUI(true);
        _playerUIManager.SetData(_playerData);

        // Only the local player's hand becomes card objects here; other seats spawn no Card
        // instances in this method.
        if (this.IsMe())
        {
            SpawnAllCards(cardData);
            turnTimeEndAudioSource = Instantiate(PrefabsContainer.Prefabs.soundData.timeEnd, transform).GetComponent<AudioSource>();
        }

        // Passing true marks a new round, so a player who is out of the game is hidden or has
        // their block background removed.
        UpdateUI(true);
        _tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();
        _gameType = _gameInstances.InGame.inGameManager.GetGameData().roomData.type;

        // A remote player with a picture URL gets it downloaded; the local player uses the cached
        // profile image; a remote player with no URL keeps whatever picture the UI already shows.
        if (!this.IsMe() && !string.IsNullOrEmpty(playerData.profilePictureURL))
        {
            WebServices.instance.SendWebRequest(new RequestParameters()
                .SetURL(playerData.profilePictureURL)
                .SetMethodType(WebRequestMethod.GetTexture)
                .SetCallBack((ResponseData responseData) =>
                {
                    // The texture is kept in a field so that OnDestroy can free it with this
                    // object.
                    if (responseData.downloadedTexture != null)
                    {
                        downloadedTexture = responseData.downloadedTexture;
                        GetUiManager().SetProfilePicture(downloadedTexture);
                    }
                }));
        }
        else
        {
            if (IsMe())
            {
                GetUiManager().SetProfilePicture(GameManager.userProfileImage.texture);
            }
        }
    }

    /// <summary>
    /// Avatar texture downloaded for a remote player; this component owns it and destroys it in
    /// OnDestroy.
    /// </summary>
    private Texture2D downloadedTexture;
    private void OnDestroy()
    {
        if (downloadedTexture != null)
        {
            // Textures created at runtime are not released when the GameObject is destroyed, so
            // the texture is freed explicitly here.
            DestroyImmediate(downloadedTexture);
        }
    }

    /// <summary>
    /// Runs once the deal animation has finished. On a reconnect it restores the grouping that
    /// AlignCardsGroupWise saved for this table id; if nothing is saved, or this is not a
    /// reconnect, the cards get the default grouping.
    /// </summary>
    public void OnCardAnimationEnded(bool isMyTurn)
    {
        if (this._gameInstances.InGame.inGameManager.GetGameData().IsReconnecting)
        {
            List<CardGroupingData.CardGroup> previousStoredPlayerCardGrouping = GameManager.instance.GetCardGroupingData(_gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId());
            
            if (previousStoredPlayerCardGrouping != null && previousStoredPlayerCardGrouping.Count > 0)
            {
                UtilityScript.AssignGroupIDs(_playerData.cards, previousStoredPlayerCardGrouping);
            }
            else
            {
                UtilityScript.MakeDefaultGroup(_playerData.cards);
            }
        }
        else
        {
            UtilityScript.MakeDefaultGroup(_playerData.cards);
        }

        // The layout has to follow the grouping so that the strips and the point total match the
        // group ids just assigned.
        AlignCardsGroupWise();

        if (isMyTurn)
        {
            SoundController.PlaySound(SoundType.TurnStart);
            SoundController.Vibrate();
            _gameInstances.InGame.inGameUiManager.GetInteractionButtons().ToggleDropButton(true, _gameType);
        }
        else
        {
            // Passing false hides the drop button; the game type given with it does not matter
            // here.
            _gameInstances.InGame.inGameUiManager.GetInteractionButtons().ToggleDropButton(false, GameType.Deal);
        }

        // Card dragging is switched on for the whole hand only after the deal animation has ended.
        ToggleCardInteraction(true);
        ShowJokerCards();
    }

    /// <summary>
    /// `totalTurnCount` and `dropCardData` are used only for the discard pile's glow.
    /// </summary>
    public void ChangePlayerAction(PlayerAction playerAction, int totalTurnCount = -1, CardData dropCardData = null)
    {
        // A hand of more than 13 cards forces the Discard action, whatever action was requested.
        // For example, PickCard received with 14 cards still becomes Discard.
        if (GetPlayerData() != null &&
            GetPlayerData().cards != null &&
            GetPlayerData().cards.Count > 13 &&
            playerAction != PlayerAction.Discard)
        {
            playerAction = PlayerAction.Discard;
            // Just after a reconnect, the discard pile shows its previous card again; clearing the
            // flag stops this from happening on later calls.
            if (_gameInstances.InGame.inGameManager.Flags().IsJustReconnected)
            {
                _tableCards.discards.SetCard(_tableCards.discards.GetOldCard());

                _gameInstances.InGame.inGameManager.Flags().IsJustReconnected = false;
            }
        }

        // The turn-start sound and the drop button come only after the distribution animation;
        // before then OnCardAnimationEnded does this work.
        if (IsMe() && playerAction == PlayerAction.PickCard &&
            this._gameInstances.InGame.inGameManager.Flags().IsCardDistributionAnimationEnded)
        {
            SoundController.PlaySound(SoundType.TurnStart);
            SoundController.Vibrate();
            _gameInstances.InGame.inGameUiManager.GetInteractionButtons().ToggleDropButton(true, _gameType);
        }
        else
        {
            _gameInstances.InGame.inGameUiManager.GetInteractionButtons().ToggleDropButton(false, GameType.Deal);
        }

        _currentPlayerActionToBeHappen = playerAction;
        Table_Cards tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();
        // Both piles glow only while the local player has to pick. Every other case, including a
        // forced Discard, removes the glow.
        if (playerAction == PlayerAction.PickCard && IsMe())
        {
            tableCards.discards.ToggleGlow(true, totalTurnCount, dropCardData);
            tableCards.deck.ToggleGlow(true);
        }
        else
        {
            tableCards.discards.ToggleGlow(false);
            tableCards.deck.ToggleGlow(false);
        }

    }

    public PlayerAction GetPlayerAction()
    {
        return _currentPlayerActionToBeHappen;
    }

    /// <summary>
    /// Returns the first selected card in list order, or null if none is selected. When several
    /// cards are selected, only the first is used by show and discard.
    /// </summary>
    public Card GetSelectedCard()
    {
        for (int i = 0; i < _playerData.cards.Count; i++)
        {
            if (_playerData.cards[i].IsSelected())
            {
                return _playerData.cards[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The limit counts strips, not distinct group ids. At the limit, the selection is cleared and
    /// a message is shown instead of grouping.
    /// </summary>
    public void MakeGroupOfSelectedCard()
    {
        if (NumberOfCardGroups() >= 6)
        {
            for (int i = 0; i < this._playerData.cards.Count; i++)
            {
                if (_playerData.cards[i].IsSelected())
                {
                    this._playerData.cards[i].ToggleCardSelection(false);
                }
            }

            this._gameInstances.InGame.inGameUiManager.ShowMessage(new MessageParameters("Sorry, you cannot have more than 6 groups", null, "Ok"));
            return;
        }

        // The new id is the largest existing id plus 1. For example, ids 0, 1 and 2 give 3. For an
        // empty hand GetMaxGroupId returns -1, so the new id is 0.
        int groupId = GetMaxGroupId() + 1;

        for (int i = 0; i < _playerData.cards.Count; i++)
        {
            if (_playerData.cards[i].IsSelected())
            {
                //set group id of selected card equal to the new group id generated
                _playerData.cards[i].SetGroupId(groupId);
                _playerData.cards[i].ToggleCardSelection(false);
            }
        }

        AlignCardsGroupWise();
    }

    /// <summary>
    /// Uses the given card, or else the selected card. The card leaves the hand before its
    /// animation starts, so the points and the card list sent to the server cover only the
    /// remaining cards. The animation callback puts a copy on the show pile, destroys the object
    /// and realigns the hand.
    /// </summary>
    public void ShowCardForSubmission(Card card = null)
    {
        if (card == null)
            card = GetSelectedCard();
        if (card != null)
        {
            Table_Cards tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();

            ServerCardObject clonedObject = card.GetCardData().GetServerCardObject().Clone();
            _playerData.cards.Remove(card);
            card.Scale(tableCards.show.transform.localScale, 0.3f);
            card.Move(tableCards.show.transform.position,0.3f, () =>
            {
                tableCards.show.SetCard(card.GetCardData().Clone());
                Destroy(card.gameObject);
                AlignCardsGroupWise();
            });

            // Setting Null removes the pile glow and stops further drag-to-pile actions while the
            // request is in flight.
            ChangePlayerAction(PlayerAction.Null);

            List<List<Card>> allGroups = UtilityScript.GetAllGroups(GetPlayerData().cards);
            CardPoint cardPoint = CardsPointCalculator.CalculateCardPoint(allGroups, _gameInstances.InGame.inGameManager.GetWildJoker().rank);
            ResultStatus resultStatus = new ResultStatus();
            resultStatus.groups = UtilityScript.GetGroupCount(allGroups);
            resultStatus.result = "";
            ServerCardObject discardedCard = null;
            if (card != null)
            {
                discardedCard = card.GetCardData().GetServerCardObject();
            }
            // `isDeclare` is true when the remaining hand's calculated points total 0.
            // `discardCard` is the card being shown.
            var data = new
            {
                isDeclare = cardPoint.totalCalculatedPoint == 0,
                userPoints = cardPoint.totalCalculatedPoint,
                cards = UtilityScript.GetServerCardList(UtilityScript.SortInGroupOrder(GetPlayerData().cards)),
                ResultStatus = resultStatus,
                userId = PlayerDataManager.GetPlayerData().userId,
                tableId = _gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(),
                discardCard = discardedCard
            };
            _gameInstances.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.SHOW_CARD), JsonConvert.SerializeObject(data));

            ToggleShowCardRequestBool(true);
        }

        // Runs even when no card was found, so the add-here buttons are refreshed against the
        // current selection.
        CheckCanActivateAddHereButton();
    }

    public void ToggleShowCardRequestBool(bool isSent)
    {
        this.isShowCardRequestSent = isSent;
    }

    public bool IsRequestSentForCardSubmission()
    {
        return this.isShowCardRequestSent;
    }

    /// <summary>
    /// Does nothing once the turn window has closed. Like a show, it removes the card from the hand
    /// before the move animation, and the animation callback places a copy on the discard pile and
    /// realigns.
    /// </summary>
    public void DiscardCard(Card card = null)
    {
        if (!IsTimeAvailableToPlayTurn())
        {
            return;
        }
        if (card == null)
            card = GetSelectedCard();
        
        if (card != null)
        {
            if (_gameInstances.InGame.inGameManager.GetGameData() != null &&
                _gameInstances.InGame.inGameManager.GetGameData().isTableVisible)
            {
                SoundController.PlaySound(SoundType.CardMove);
            }

            Table_Cards tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();

            // The server form of the card is captured before removal and is sent as `discardCard`.
            ServerCardObject clonedObject = card.GetCardData().GetServerCardObject().Clone();
            _playerData.cards.Remove(card);
            card.Scale(tableCards.discards.transform.localScale, 0.3f);
            card.Move(tableCards.discards.transform.position, 0.3f, () =>
            {
                tableCards.discards.SetCard(card.GetCardData().Clone());
                Destroy(card.gameObject);
                AlignCardsGroupWise();
            });

            ChangePlayerAction(PlayerAction.Null);
            List<List<Card>> allGroups = UtilityScript.GetAllGroups(GetPlayerData().cards);
            CardPoint cardPoint = CardsPointCalculator.CalculateCardPoint(allGroups, _gameInstances.InGame.inGameManager.GetWildJoker().rank);

            // The group type names from the point calculation are sent with the discard, in the
            // same order as the groups.
            List<string> cardGroupType = GetGroupTypeList(cardPoint.groupData);
            ResultStatus resultStatus = new ResultStatus();
            resultStatus.groups = UtilityScript.GetGroupCount(allGroups);
            resultStatus.result = "";

            var data = new
            {
                userId = PlayerDataManager.GetPlayerData().userId,
                tableId = _gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(),
                discardCard = clonedObject,
                userPoints = cardPoint.totalCalculatedPoint,
                cards = UtilityScript.GetServerCardList(UtilityScript.SortInGroupOrder(GetPlayerData().cards)),
                ResultStatus = resultStatus,
                cardGroupType = cardGroupType
            };
            _gameInstances.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.DISCARD), JsonConvert.SerializeObject(data));

            CheckCanActivateAddHereButton();
        }
    }

    /// <summary>
    /// Builds one enum-name string for each GroupData, keeping the input order.
    /// </summary>
    private List<string> GetGroupTypeList(List<GroupData> groupDataList)
    {
        List<string> cardGroupType = new List<string>();
        foreach (var item in groupDataList)
        {
            cardGroupType.Add(item.cardGroupType.ToString());
        }
        return cardGroupType;
    }

    public bool IsTimeAvailableToPlayTurn()
    {
        return _isTimeAvailableToPlayTurn;
    }
    
    /// <summary>
    /// The new card appears at the pile's transform and scales to the size of the rightmost hand
    /// card. This requires a non-empty hand, because GetLastCardTransform reads index 0. The
    /// category sent is "nextcard" for the deck and "openCard" for any other pile.
    /// </summary>
    public void PickCard(CardData cardData, Transform initialTransform, TableCardType tableCardType)
    {
        if (_gameInstances.InGame.inGameManager.GetGameData() != null &&
            _gameInstances.InGame.inGameManager.GetGameData().isTableVisible)
        {
            SoundController.PlaySound(SoundType.CardMove);
        }

        Card card = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.card, _gameInstances.InGame.inGameUiManager.GetAllGameLayers().allCardsParent).GetComponent<Card>();
        card.Init(cardData, this, _gameInstances.InGame.inGameManager.GetWildJoker().rank, true);

        card.transform.position = initialTransform.position;
        Transform lastTransform = GetLastCardTransform();
        card.transform.localScale = initialTransform.localScale;
        card.Scale(lastTransform.localScale, 0.3f);

        // The id is read before the card is added, so the card joins the group with the highest
        // id.
        card.SetGroupId(GetMaxGroupId());
        _playerData.cards.Add(card);

        card.ToggleDragging(true);

        AlignCardsGroupWise();

        // After a pick the seat must discard, which also removes the pile glow.
        ChangePlayerAction(PlayerAction.Discard);

        string category = tableCardType == TableCardType.Deck ? "nextcard" : "openCard";

        CardPoint cardPoint = CardsPointCalculator.CalculateCardPoint(UtilityScript.GetAllGroups(_playerData.cards), _gameInstances.InGame.inGameManager.GetWildJoker().rank);
        List<string> cardGroupType = GetGroupTypeList(cardPoint.groupData);
        ResultStatus resultStatus = new ResultStatus();
        resultStatus.groups = UtilityScript.GetGroupCount(UtilityScript.GetAllGroups(GetPlayerData().cards));
        resultStatus.result = "";
        var data = new
        {
            category,
            pickCard = cardData.GetServerCardObject(),
            userId = PlayerDataManager.GetPlayerData().userId,
            tableId = _gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(),
            userPoints = cardPoint.totalCalculatedPoint,
            cards = UtilityScript.GetServerCardList(UtilityScript.SortInGroupOrder(GetPlayerData().cards)),
            ResultStatus = resultStatus,
            cardGroupType = cardGroupType
        };

        _gameInstances.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.PICK_CARD), JsonConvert.SerializeObject(data));
    }

    public void DeselectAllCards()
    {
        if (_playerData != null && _playerData.cards != null)
        {
            for (int i = 0; i < _playerData.cards.Count; i++)
            {
                if (_playerData.cards[i].IsSelected())
                {
                    _playerData.cards[i].ToggleCardSelection(false);
                }
            }
        }
    }

    /// <summary>
    /// Picks the card with the largest world x; on a tie the earlier card wins. An empty hand
    /// throws on the first index.
    /// </summary>
    public Transform GetLastCardTransform()
    {
        Card maxXCard = _playerData.cards[0];
        for (int i = 0; i < _playerData.cards.Count; i++)
        {
            if (_playerData.cards[i].transform.position.x > maxXCard.transform.position.x)
            {
                maxXCard = _playerData.cards[i];
            }
        }

        return maxXCard.transform;
    }

    /// <summary>
    /// Returns -1 for an empty hand, which MakeGroupOfSelectedCard turns into group 0.
    /// </summary>
    private int GetMaxGroupId()
    {
        int maxGroupId = -1;
        for (int i = 0; i < _playerData.cards.Count; i++)
        {
            if (_playerData.cards[i].GetGroupId() > maxGroupId)
            {
                maxGroupId = _playerData.cards[i].GetGroupId();
            }
        }

        return maxGroupId;
    }

    public int NumberOfCardGroups()
    {
        return this.stripList.Count;
    }

    /// <summary>
    /// Counts the selected cards so the UI can choose its buttons from that count and the pending
    /// action; acts only for the local player.
    /// </summary>
    public void CheckSelectedCards()
    {
        if (IsMe())
        {
            int count = 0;
            for (int i = 0; i < _playerData.cards.Count; i++)
            {
                if (_playerData.cards[i].IsSelected())
                {
                    count++;
                }
            }

            _gameInstances.InGame.inGameUiManager.ActivateButtonsAccordingToCardSelection(count, _currentPlayerActionToBeHappen);

            CheckCanActivateAddHereButton();
        }
    }

    /// <summary>
    /// Shows a strip's add-here button only when some card is selected and none of the selected
    /// cards already belongs to that strip's group. For example, with selected cards in groups 1
    /// and 2 and strips for groups 0 to 3, only strips 0 and 3 show it.
    /// </summary>
    private void CheckCanActivateAddHereButton()
    {
        List<Card> cardList = new List<Card>();
        cardList = GetPlayerData().cards.Where(o => o.IsSelected()).ToList();

        if (cardList.Count > 0)
        {
            for (int i = 0; i < this.stripList.Count; i++)
            {
                //if holding card has same group id as that of strip, cant show add here
                if (cardList.Where(o => o.GetGroupId() == this.stripList[i].GetGroupId()).ToList().Count > 0)
                {
                    this.stripList[i].ToggleAddHereButton(false);
                }
                //if holding card has differennt id, can show add here
                else
                {
                    this.stripList[i].ToggleAddHereButton(true);
                }
            }
        }
        //if not holding any card, cant show add here
        else
        {
            for (int i = 0; i < this.stripList.Count; i++)
            {
                this.stripList[i].ToggleAddHereButton(false);
            }
        }
    }

    /// <summary>
    /// Moves every selected card into the given group and clears the selection. All add-here
    /// buttons are hidden before the hand is realigned.
    /// </summary>
    public void AddSelectedCardsInGroup(int groupId)
    {
        List<Card> cardList = GetPlayerData().cards.Where(o => o.IsSelected()).ToList();

        for (int i = 0; i < cardList.Count; i++)
        {
            cardList[i].SetGroupId(groupId);
            cardList[i].ToggleCardSelection(false);
        }

        for (int i = 0; i < this.stripList.Count; i++)
        {
            this.stripList[i].ToggleAddHereButton(false);
        }

        AlignCardsGroupWise();
    }

    public void UpdateWildJokerCard(Rank rank, bool isGameInitialized)
    {
        if (_playerData != null && _playerData.cards != null)
        {
            for (int i = 0; i < _playerData.cards.Count; i++)
            {
                _playerData.cards[i].UpdateWildJoker(rank, isGameInitialized);
            }
        }
    }

    /// <summary>
    /// Stops the warning sound, resets the seat's UI, clears the pending action, which also removes
    /// the glow and hides the drop button, closes the turn window and zeroes the shared countdown.
    /// </summary>
    public void ResetTurn()
    {
        ToggleTurnEndSound(false);

        GetUiManager().ResetTurn();

        ChangePlayerAction(PlayerAction.Null);

        _isTimeAvailableToPlayTurn = false;

        _gameInstances.InGame.inGameManager.GetGameData().countDown.SetCountDown(0, 48, false);
    }

    public PlayerUiManager GetUiManager()
    {
        return _playerUIManager;
    }

    /// <summary>
    /// Subtracts 3 from both values before use. For example, a countdown of 20 out of 30 becomes 17
    /// out of 27, with a half mark of 13. Since 17 is not below 13, the sound is off. A countdown
    /// below 3 is clamped to 0.
    /// </summary>
    public void ShowCountDown(int countDown, int maxCountDown, bool isBonusTime)
    {
        maxCountDown -= 3;
        if (countDown >= 3)
        {
            countDown -= 3;
        }
        else
        {
            countDown = 0;
        }
        int halfTimerSecondsLeft = maxCountDown / 2;
        if (IsMe() && countDown < halfTimerSecondsLeft)
        {
            ToggleTurnEndSound(true);
        }
        else
        {
            ToggleTurnEndSound(false);
        }
        // With the main countdown at 0, the turn stays open only while BonusTime is above 3, and
        // the UI is given BonusTime minus 3.
        if (countDown > 0)
        {
            _isTimeAvailableToPlayTurn = true;
        }
        else if (GetPlayerData().BonusTime > 3)
        {
            _isTimeAvailableToPlayTurn = true;
        }
        else
        {
            _isTimeAvailableToPlayTurn = false;
        }

        // Only the local player's timer drives the shared countdown; every seat's UI gets its own
        // timer.
        if (IsMe())
        {
            _gameInstances.InGame.inGameManager.GetGameData().countDown.SetCountDown(countDown, maxCountDown, isBonusTime);
        }

        _playerUIManager.SetCountDown(countDown, maxCountDown, isBonusTime, GetPlayerData().BonusTime - 3);
    }

    public void ToggleCardInteraction(bool isEnabled)
    {
        if (_playerData != null && _playerData.cards != null)
        {
            for (int i = 0; i < _playerData.cards.Count; i++)
            {
                _playerData.cards[i].ToggleDragging(isEnabled);
            }
        }
    }

    public void ShowJokerCards()
    {
        if (_playerData != null && _playerData.cards != null)
        {
            for (int i = 0; i < _playerData.cards.Count; i++)
            {
                _playerData.cards[i].ShowJokerCards(CardProperties.GetCardProperties);
            }
        }
    }

    /// <summary>
    /// Replaces the hand list with new card objects built from the card data, all placed at the
    /// show pile's position.
    /// </summary>
    public void SpawnAllCards(List<CardData> cards)
    {
        GameObject cardPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.card;
        Transform cardParent = _gameInstances.InGame.inGameUiManager.GetAllGameLayers().allCardsParent;

        _playerData.cards = new List<Card>();
        Rank wildJokerRank = _gameInstances.InGame.inGameManager.GetWildJoker().rank;

        Transform cardOrigin = _gameInstances.InGame.inGameUiManager.GetTableCards().show.gameObject.transform;

        for (int i = 0; i < cards.Count; i++)
        {
            Card card = Instantiate(cardPrefab, cardParent).GetComponent<Card>();
            card.Init(cards[i], this, wildJokerRank, false);
            _playerData.cards.Add(card);
            card.transform.position = cardOrigin.position;
        }
    }

    /// <summary>
    /// The common step after any change to the hand. It clears the selection, splits the cards by
    /// group id, shows the new point total and asks the animation controller to lay out the cards
    /// and strips. It then saves the grouping under the table id, which OnCardAnimationEnded reads
    /// back after a reconnect.
    /// </summary>
    public void AlignCardsGroupWise(bool isCreateStrip = true)
    {
        DeselectAllCards();
        List<List<Card>> allGroup = UtilityScript.GetAllGroups(_playerData.cards);
        CardPoint cardPoint = CardsPointCalculator.CalculateCardPoint(allGroup, _gameInstances.InGame.inGameManager.GetWildJoker().rank);
        _gameInstances.InGame.inGameUiManager.SetPointText(cardPoint.totalCalculatedPoint.ToString() ?? "");
        CardAlignmentParameters cardAlignmentParameters = new CardAlignmentParameters();
        cardAlignmentParameters.cards = allGroup;
        cardAlignmentParameters.container = _cardLayers.allCardsParent;
        cardAlignmentParameters.numberOfCards = _playerData.cards.Count;
        cardAlignmentParameters.canvas = _gameInstances.InGame.inGameUiManager.GetCanvas();
        cardAlignmentParameters.stripLayer = _gameInstances.InGame.inGameUiManager.GetAllGameLayers().stripsLayer;
        // The strip list is replaced only when the controller calls back with the new strips.
        cardAlignmentParameters.OnAnimationEnded = (List<CardStripScript> strips) =>
        {
            stripList = strips;
        };
        cardAlignmentParameters.isDirectChangePos = false;
        cardAlignmentParameters.isCreateStrip = isCreateStrip;
        cardAlignmentParameters.stripsList = stripList;
        cardAlignmentParameters.stripPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.cardGroupStrip;
        cardAlignmentParameters.cardPoint = cardPoint;
        cardAlignmentParameters.gameInstances = _gameInstances;

        CardAnimationController.instance.AlignCardGroups(cardAlignmentParameters);

        GameManager.instance.StoreCardGroupingData(GetPlayerData().cards, _gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId());
    }

    public GameInstance GetGameInstance()
    {
        return _gameInstances;
    }
    public PlayerData GetPlayerData()
    {
        return _playerData;
    }

    /// <summary>
    /// True only when the seat's userId equals the logged-in player's userId; false when there is
    /// no player data.
    /// </summary>
    public bool IsMe()
    {
        if (_playerData != null && _playerData.userId == PlayerDataManager.GetPlayerData().userId)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moving the card under the top layer makes the dragged card draw above the rest of the hand.
    /// </summary>
    public void OnCardDraggingStarted(Card cardObject)
    {
        cardObject.transform.parent = _cardLayers.topLayerCardParent;
    }

    /// <summary>
    /// Acts only for the local player while a discard is pending. Dropping on the discard pile
    /// discards the card. Dropping on the show pile asks for confirmation and shows the card only
    /// on Yes. In both cases it returns true, so the drop is not treated as a reorder.
    /// </summary>
    private bool CheckIfDragToTableCards(Card cardObject)
    {
        if (IsMe() && GetPlayerAction() == PlayerAction.Discard)
        {
            Table_Cards tableCards = _gameInstances.InGame.inGameUiManager.GetTableCards();
            if (UtilityScript.IsOverlapping(cardObject.GetRectTransform(), tableCards.discards.GetRectTransform()))
            {
                DiscardCard(cardObject);
                _gameInstances.InGame.inGameUiManager.GetInteractionButtons().HideAllButtons();
                return true;
            }

            if (UtilityScript.IsOverlapping(cardObject.GetRectTransform(), tableCards.show.GetRectTransform()))
            {
                _gameInstances.InGame.inGameUiManager.ShowMessage(new MessageParameters("Are you sure you want to show?", () =>
                {
                    ShowCardForSubmission(cardObject);
                }, () =>
                {

                }, "Yes", "No"));
                _gameInstances.InGame.inGameUiManager.GetInteractionButtons().HideAllButtons();

                // The hand is realigned at once, so the card returns to its place while the
                // confirmation is still open.
                AlignCardsGroupWise();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The card is put back under the normal parent first, so that both the pile checks and the
    /// reorder work from its resting layer.
    /// </summary>
    public void OnCardDraggingEnded(Card cardObject, Vector3 initialPos)
    {
        cardObject.transform.parent = _cardLayers.allCardsParent;

        if (CheckIfDragToTableCards(cardObject))
        {
            return;
        }

        // A card counts as a target only if it lies closer than the distance the dragged card
        // travelled. For example, after a 50-unit drag, cards at 30 and 20 units give the one at
        // 20. If no card is that close, only the realignment happens.
        float distance = Vector2.Distance(cardObject.transform.position, initialPos);
        Card minDistanceCard = null;
        int minDistanceCardIndex = 0;
        for (int i = 0; i < _playerData.cards.Count; i++)
        {
            if (_playerData.cards[i] != cardObject)
            {
                float newDistance = Vector2.Distance(cardObject.transform.position, _playerData.cards[i].transform.position);
                if (newDistance < distance)
                {
                    minDistanceCard = _playerData.cards[i];
                    distance = newDistance;
                    minDistanceCardIndex = i;
                }
            }
        }

        if (minDistanceCard != null)
        {
            cardObject.SetGroupId(minDistanceCard.GetGroupId());
            // Removing the card before inserting shifts indices. A card that came from before the
            // target therefore lands after it, and one that came from after lands before it. For
            // example, [X, A, B] with target B gives [A, B, X], and [A, B, X] gives [A, X, B].
            _playerData.cards.Remove(cardObject);
            _playerData.cards.Insert(minDistanceCardIndex, cardObject);
        }

        AlignCardsGroupWise();
    }

    /// <summary>
    /// Left is valid when the neighbouring id is smaller and not negative; right is valid when it
    /// is larger and below 1000. For example, group 2 with a left neighbour of 1 gives true, while
    /// a left result of -1 gives false.
    /// </summary>
    public bool IsGroupAvailableAt(bool isLeftSide, int groupId)
    {
        int nearestGroupId = UtilityScript.GetGroupIdAt(_playerData.cards, groupId, isLeftSide);
        if (isLeftSide)
        {
            return nearestGroupId < groupId && !(nearestGroupId < 0);
        }
        else
        {
            return nearestGroupId > groupId && nearestGroupId < 1000;
        }
    }

    public void ChangeGroupOrder(int groupId, bool isLeftSide)
    {
        int nearestGroupId = UtilityScript.GetGroupIdAt(_playerData.cards, groupId, isLeftSide);
        // Only the first strip for each group is used. Either strip stays null when no strip has
        // that group id.
        List<CardStripScript> currentStripGroup = this.stripList.Where(o => o.GetGroupId() == groupId).ToList();
        List<CardStripScript> nearestStripGroup;
        CardStripScript firstStripScript = null;
        CardStripScript secondStripScript = null;
        if (currentStripGroup != null && currentStripGroup.Count > 0)
        {
            firstStripScript = currentStripGroup[0];
            nearestStripGroup = this.stripList.Where(o => o.GetGroupId() == nearestGroupId).ToList();
            if (nearestStripGroup != null && nearestStripGroup.Count > 0)
            {
                secondStripScript = nearestStripGroup[0];
            }
        }


        // The swap happens only when the neighbour lies on the requested side; the hand is
        // realigned in every case.
        if ((isLeftSide && nearestGroupId < groupId))
        {
            UtilityScript.SwapGroupOrder(_playerData.cards, groupId, nearestGroupId, firstStripScript, secondStripScript);
        }
        else if (!isLeftSide && nearestGroupId > groupId)
        {
            UtilityScript.SwapGroupOrder(_playerData.cards, groupId, nearestGroupId, firstStripScript, secondStripScript);
        }

       AlignCardsGroupWise();
    }

    /// <summary>
    /// Brings the hand in line with the server's list: cards held only locally are destroyed, and
    /// cards the server has that are missing locally are created. The hand is realigned only when
    /// the comparison reports a mismatch.
    /// </summary>
    public void ValidateUserCards(JsonData data)
    {
        if (_playerData == null || _playerData.cards == null)
        {
            return;
        }
        CardComparisonResult cardComparisonResult = UtilityScript.CompareCards(GetPlayerData().cards, ServerCardObject.ParseServerObjectList(data));

        for (int i = 0; i < cardComparisonResult.additionalCards.Count; i++)
        {
            _playerData.cards.Remove(cardComparisonResult.additionalCards[i]);
            Destroy(cardComparisonResult.additionalCards[i].gameObject);
        }
        GameObject cardPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.card;
        GameLayers gameLayers = _gameInstances.InGame.inGameUiManager.GetAllGameLayers();
        Rank wildJokerRank = _gameInstances.InGame.inGameManager.GetWildJoker().rank;
        for (int i = 0; i < cardComparisonResult.missingCards.Count; i++)
        {
            Card card = Instantiate(cardPrefab, gameLayers.allCardsParent).GetComponent<Card>();
            card.ToggleDragging(true);
            card.Init(new CardData(cardComparisonResult.missingCards[i]), this, wildJokerRank, true);
            // The highest id is read again for each new card, so all the missing cards join the
            // same highest-id group.
            card.SetGroupId(GetMaxGroupId());
            _playerData.cards.Add(card);
        }

        if (!cardComparisonResult.isAllCardValid)
        {
            AlignCardsGroupWise();
        }
    }

    /// <summary>
    /// Tutorial states above 0 force the sound off. The isPlaying checks stop repeated calls on
    /// every timer tick from restarting the clip.
    /// </summary>
    public void ToggleTurnEndSound(bool isOn)
    {
        if (GameManager.TutorialState > 0)
        {
            isOn = false;
        }

        if (turnTimeEndAudioSource != null)
        {
            if (isOn)
            {
                if (!turnTimeEndAudioSource.isPlaying)
                {
                    turnTimeEndAudioSource.Play();
                }
            }
            else
            {
                if (turnTimeEndAudioSource.isPlaying)
                {
                    turnTimeEndAudioSource.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Resets the turn first, then destroys every strip and card object and empties both lists; the
    /// hand list must not be null.
    /// </summary>
    public void DestroyAssets()
    {
        ResetTurn();
        for (int i = 0; i < stripList.Count; i++)
        {
            Destroy(stripList[i].gameObject);
        }
        stripList.Clear();

        for (int i = 0; i < _playerData.cards.Count; i++)
        {
            Destroy(_playerData.cards[i].gameObject);
        }
        _playerData.cards.Clear();
    }

    public void OnClickOnDropRound(bool autoDrop)
    {
        // A drop is sent only while a pick is pending. Afterwards the drop button is hidden and
        // the dropped flag is set.
        if (GetPlayerAction() == PlayerAction.PickCard)
        {
            List<List<Card>> allGroups = UtilityScript.GetAllGroups(GetPlayerData().cards);
            CardPoint cardPoint = CardsPointCalculator.CalculateCardPoint(allGroups, _gameInstances.InGame.inGameManager.GetWildJoker().rank);
            ResultStatus resultStatus = new ResultStatus();
            resultStatus.groups = UtilityScript.GetGroupCount(allGroups);
            resultStatus.result = "";
            var data = new
            {
                isDeclare = cardPoint.totalCalculatedPoint == 0,
                userPoints = cardPoint.totalCalculatedPoint,
                cards = UtilityScript.GetServerCardList(UtilityScript.SortInGroupOrder(GetPlayerData().cards)),
                ResultStatus = resultStatus,
                userId = PlayerDataManager.GetPlayerData().userId,
                tableId = _gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(),
                autoDrop = autoDrop
            };
            _gameInstances.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.DROP_GAME), JsonConvert.SerializeObject(data));
            _gameInstances.InGame.inGameUiManager.GetInteractionButtons().ToggleDropButton(false, GameType.Deal);
            _gameInstances.InGame.inGameManager.Flags().isPlayerDropped = true;
        }
    }

    /// <summary>
    /// The cards are checked before the player data is updated. The score is shown for every game
    /// type except Point games outside tournaments.
    /// </summary>
    public void UpdateDetails(JsonData data, GameType gameType)
    {
        if (IsMe())
        {
            ValidateUserCards(data["cards"]);
        }
        if (gameType != GameType.Point || InGameManager.Instance.GetGameData().roomData.gameMode == GameMode.Tournament)
        {
            GetUiManager().ShowScore(data["totalPoints"].ToString());
        }

        GetPlayerData().UpdateDetails(data);
        UpdateUI();
    }

    /// <summary>
    /// The message follows this priority: dropped with its points, then wrong show, then an empty
    /// message for a blocked player, otherwise hidden. The first-drop flag decides which drop
    /// points are shown.
    /// </summary>
    private void UpdateUI(bool isNewRoundStarted = false)
    {
        if (GetPlayerData().IsDropped())
        {
            int dropPoints = GetPlayerData().IsFirstDrop ?
                this._gameInstances.InGame.inGameManager.GetGameData().roomData.firstDropPoint :
                this._gameInstances.InGame.inGameManager.GetGameData().roomData.middleDropPoint;
            GetUiManager().ToggleMessageText(true, "Dropped\n" + dropPoints);
        }
        else if (GetPlayerData().IsWrongShow)
        {
            GetUiManager().ToggleMessageText(true, "Wrong Show");
        }
        else if (GetPlayerData().IsBlock)
        {
            GetUiManager().ToggleMessageText(true, "");
        }
        else
        {
            GetUiManager().ToggleMessageText(false, "");
        }

        // For the local player, the block background is removed at the start of a new round when
        // they are out of the game. Otherwise it follows the dropped or blocked state, which also
        // disables dragging.
        if (IsMe())
        {
            if (GetPlayerData().IsOutOfGame && isNewRoundStarted)
            {
                _gameInstances.InGame.inGameUiManager.HideBlockCardBg();
            }
            else
            {
                _gameInstances.InGame.inGameUiManager.ToggleBlockCardBg((GetPlayerData().IsDropped() || GetPlayerData().IsBlock), GetPlayerData().cards);

                if (GetPlayerData().IsDropped() || GetPlayerData().IsBlock)
                {
                    ToggleCardInteraction(false);
                }
            }
        }
        else
        {
            if (isNewRoundStarted && GetPlayerData().IsOutOfGame)
            {
                GetUiManager().HideAllUI();
            }
        }
    }

    /// <summary>
    /// Acts only when the hand has more than 13 cards. It removes the first card whose cardIndex
    /// matches and realigns the hand.
    /// </summary>
    public void RemoveExtraCards(CardData card)
    {
        if (card != null)
        {
            if (GetPlayerData().cards.Count > 13)
            {
                List<Card> cardsList = GetPlayerData().cards;
                for (int i = 0; i < cardsList.Count; i++)
                {
                    if (cardsList[i].GetCardData().GetServerCardObject().cardIndex == card.GetServerCardObject().cardIndex)
                    {
                        // Destroy takes effect at the end of the frame, while RemoveAt takes
                        // effect at once; the break ends the loop before the shifted indices are
                        // read.
                        Destroy(cardsList[i].gameObject);
                        GetPlayerData().cards.RemoveAt(i);

                        AlignCardsGroupWise();
                        break;
                    }
                }
            }
        }
    }
}
