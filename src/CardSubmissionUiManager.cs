/*
 * The screen shown while the player arranges cards before submission. It counts down, and on
 * timeout or a button press sends the whole hand to the socket server at most once, then locks the
 * hand and closes itself. Start must run before ShowTimer or a submission, because it fetches the
 * game instance and registers this screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardSubmissionUiManager : MonoBehaviour
{
    public Text timerText;

    GameInstance _gameInstance;
    /// <summary>
    /// Set after the first submission, so later timer ticks or clicks send nothing more.
    /// </summary>
    bool isCardsSent;

    public GameObject submitButton;

    private void Start()
    {
        timerText.text = "";

        ScreenParameters parameters = GetComponent<ParametersHolder>().GetParameters();
        _gameInstance = parameters._gameInstances;
        _gameInstance.InGame.SetCardSubmissionManager(this);
        submitButton.SetActive(false);

        if (_gameInstance.InGame.inGameManager.MyPlayer != null)
        {
            _gameInstance.InGame.inGameManager.MyPlayer.ToggleTurnEndSound(false);
        }

    }

    public void ShowTimer(int timeToShow)
    {
        // Three seconds are taken off the shown time: 10 shows 7, and any value of 3 or below
        // shows 0 and submits.
        if (timeToShow >= 3)
        {
            timeToShow = timeToShow - 3;
        }
        else
        {
            timeToShow = 0;
        }

        if (timeToShow <= 0)
        {
            SubmitAllCards();
        }

        timerText.text = "Arrange your cards in sequence " + timeToShow;
        // The submit button first appears with the first timer tick.
        submitButton.SetActive(true);
    }

    public void OnClickOnSubmitButton()
    {
        SoundController.PlaySound(SoundType.Click);
        SubmitAllCards();
    }

    private void SubmitAllCards()
    {
        if (!isCardsSent)
        {
            List<Card> myCards = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards;
            List<List<Card>> allGroups = UtilityScript.GetAllGroups(_gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards);
            // Points are counted with the wild joker's rank; a total of zero is sent as the first
            // flag of the event.
            CardPoint cardPoints = CardsPointCalculator.CalculateCardPoint(allGroups, _gameInstance.InGame.inGameManager.GetWildJoker().rank);
            ResultStatus resultStatus = new ResultStatus(allGroups);
            if (_gameInstance.InGame.inGameManager.MyPlayer != null)
            {
                // When this player had requested card submission, the result is set to "Wrong
                // Show" for a non-zero total and to "Lost" for zero; otherwise ResultStatus keeps
                // whatever its constructor set.
                if (_gameInstance.InGame.inGameManager.MyPlayer.IsRequestSentForCardSubmission())
                {
                    if (cardPoints.totalCalculatedPoint > 0)
                    {
                        resultStatus.result = "Wrong Show";
                    }
                    else
                    {
                        resultStatus.result = "Lost";
                    }
                }

            }
            // Cards are sent sorted in group order.
            var eventParameters = new SendAllCardsEventParameters(cardPoints.totalCalculatedPoint == 0, cardPoints.totalCalculatedPoint, UtilityScript.GetServerCardList(UtilityScript.SortInGroupOrder(myCards)), resultStatus, PlayerDataManager.GetPlayerData().userId, _gameInstance.InGame.inGameManager.GetGameData().GetSocketTableId());
            // The submitted flag is set before the request is sent.
            _gameInstance.InGame.inGameManager.Flags().IsCardSubmited = true;
            _gameInstance.InGame.socketController.SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.SUBMIT_ALL_CARDS), Newtonsoft.Json.JsonConvert.SerializeObject(eventParameters));
            if (myCards != null)
            {
                _gameInstance.InGame.inGameManager.MyPlayer.ToggleCardInteraction(false);
                _gameInstance.InGame.inGameUiManager.ToggleBlockCardBg(true, myCards);
                _gameInstance.InGame.inGameUiManager.ToggleBackButton(false);
            }
            // The screen closes itself right after sending.
            _gameInstance.InGame.inGameUiManager.DestroyScreen(GameConstants.ScreenName.InGame.CardSubmission);
        }
        isCardsSent = true;
    }
}
