/*
 * Unity component that exposes a set of in-game manager references through one read-only property.
 * The public managers in InGameInstances are assigned as serialized fields. The card-submission,
 * result-screen and open-deck-history managers are private and reachable only through set and get
 * pairs, so they stay null until something calls the matching setter.
 */
using UnityEngine;
using System;

public class GameInstance : MonoBehaviour
{
    [Serializable]
    public class InGameInstances
    {
        public InGameManager inGameManager;
        public InGameUiManager inGameUiManager;
        public SocketController socketController;
        public MultiTableUIManager multiTableUIManager;

        private CardSubmissionUiManager _cardSubmissionUiManager;
        private ResultScreenUiManager _resultScreenUiManager;
        private OpenDeckHistoryUiManager _openDeckHistoryUiManager;

        public void SetCardSubmissionManager(CardSubmissionUiManager cardSubm)
        {
            _cardSubmissionUiManager = cardSubm;
        }
        public CardSubmissionUiManager GetCardSubmissionUiManager()
        {
            return _cardSubmissionUiManager;
        }

        public void SetResultScreenUiManager(ResultScreenUiManager resultScreenUiManager)
        {
            _resultScreenUiManager = resultScreenUiManager;
        }
        public ResultScreenUiManager GetResultScreenUiManager()
        {
            return _resultScreenUiManager;
        }
        
        public void SetOpenDeckHistoryUiManager(OpenDeckHistoryUiManager openDeckHistory)
        {
            _openDeckHistoryUiManager = openDeckHistory;
        }
        public OpenDeckHistoryUiManager GetOpenDeckHistoryUiManager()
        {
            return _openDeckHistoryUiManager;
        }
    }

    [SerializeField] 
    private InGameInstances _inGame = null;
    /// <summary>
    /// Only a getter is exposed, so the container cannot be replaced from outside. Its public
    /// fields and setters can still change what it holds.
    /// </summary>
    public InGameInstances InGame
    {
        get
        {
            return _inGame;
        }
    }

}
