/*
 * Shows each active player's discarded cards at the current table. Start registers the component
 * with the in-game manager, clears both containers, shows a loading screen and sends a
 * discarded-card-details request with the local player's id and the socket table id.
 * OnSocketResponseFound turns the reply into DiscardHistory entries, creates one name button per
 * entry and selects the first. Selecting a button runs ShowUserCards, which re-enables every
 * button, disables the chosen one and fills the card container with that player's cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


public class OpenDeckHistoryUiManager : MonoBehaviour
{
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private Color selectedButtonTextColor;
    [SerializeField] private Color normalButtonTextColor;
    [SerializeField] private Transform nameContainer;
    [SerializeField] private Transform cardsContainer;
    /// <summary>
    /// Appended to by OnSocketResponseFound and read by ShowUserCards; each entry gets its button
    /// and text while the name list is built.
    /// </summary>
    [SerializeField] private List<DiscardHistory> discardHistory = new List<DiscardHistory>();
    private GameInstance _gameInstances;

    [System.Serializable]
    public class DiscardHistory
    {
        public string userName;
        public string userId;

        public List<CardData> cards = new List<CardData>();

        /// <summary>
        /// Set by SetButtonAndText; ToggleButton dereferences both, so it must not run on an entry
        /// before they are set.
        /// </summary>
        private Button button;
        private Text buttonText;

        public void SetButtonAndText(Button btn, Text txt)
        {
            this.button = btn;
            this.buttonText = txt;
        }

        public void ToggleButton(bool isActive, Color textColor)
        {
            this.button.interactable = isActive;
            this.buttonText.color = textColor;
        }

        public DiscardHistory(string userId, string userName)
        {
            this.userId = userId;
            this.userName = userName;
        }

        public DiscardHistory()
        {
        }
    }

    private void Start()
    {
        _gameInstances =
            GetComponent<ParametersHolder>().GetParameters()._gameInstances;
        // Registration happens before the request is sent below.
        _gameInstances.InGame.SetOpenDeckHistoryUiManager(this);
        loadingScreen.SetActive(true);
        ClearCardsList();   
        // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        // and indexing by i reaches every child.
        for (int i = 0; i < nameContainer.childCount; i++)
        {
            Destroy(nameContainer.GetChild(i).gameObject);
        }
        ClearCardsList();

        var data = new
        {
            userId = PlayerDataManager.GetPlayerData().userId,
            tableColumn = _gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId()
        };

        _gameInstances.InGame.socketController.SendToSocketServer(
            GameConstants.Socket.GetRequestEvent(RequestEvents.GET_DISCARDED_CARD_DETAILS),
            JsonConvert.SerializeObject(data));
    }

    public void OnClickOnBackButton()
    {
        OnClickOnCloseButton();
    }

    public void OnClickOnCloseButton()
    {
        SoundController.PlaySound(SoundType.Click);
        Destroy(gameObject);
    }

    public void OnSocketResponseFound(string socketResponse)
    {
        if (string.IsNullOrEmpty(socketResponse))
            return;

        // Expects an array whose first element lists players, each with userId, userName and a
        // disCards array.
        JsonData res = JsonMapper.ToObject(socketResponse);
        int count = res[0].Count;

        for (int i = 0; i < count; i++)
        {
            PlayerScript player = _gameInstances.InGame.inGameManager.GetPlayer(res[0][i]["userId"].ToString());

            // Players the manager cannot find, or who are out of the game, get no entry and no
            // button.
            if (player == null || player.GetPlayerData().IsOutOfGame)
            {
                continue;
            }

            DiscardHistory localDiscardHistory = new DiscardHistory(res[0][i]["userId"].ToString(), res[0][i]["userName"].ToString());
            localDiscardHistory.cards = new List<CardData>();
            int discCardsCount = res[0][i]["disCards"].Count;
            for (int k = 0; k < discCardsCount; k++)
            {
                localDiscardHistory.cards.Add(new CardData(res[0][i]["disCards"][k]));
            }

            discardHistory.Add(localDiscardHistory);
        }

        GameObject playerPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.openDeckPlayer;

        Button firstButton = null;
        for (int i = 0; i < discardHistory.Count; i++)
        {
            GameObject go = Instantiate(playerPrefab, nameContainer);
            Text btnText = go.transform.Find("Text").GetComponent<Text>();
            btnText.text = discardHistory[i].userName;
            // Copied to a local so each listener captures its own id; capturing i would leave
            // every lambda with the final loop value.
            string userId = discardHistory[i].userId;
            Button btn = go.GetComponent<Button>();
            discardHistory[i].SetButtonAndText(btn, btnText);
            btn.onClick.AddListener(() =>
            {
                ShowUserCards(userId);
            });

            if (i == 0)
            {
                firstButton = btn;
            }
        }

        // Invoking the listener runs ShowUserCards for the first player, so a tab is selected on
        // open; with no entries nothing is shown.
        if (firstButton != null)
        {
            firstButton.onClick.Invoke();
        }

        loadingScreen.SetActive(false);
    }


    private void ShowUserCards(string userId)
    {
        SoundController.PlaySound(SoundType.Click);
        ClearCardsList();
        for (int i = 0; i < discardHistory.Count; i++)
        {
            // Every button is reset to interactable with the normal color, then only the matching
            // entry is disabled and given the selected color.
            discardHistory[i].ToggleButton(true, normalButtonTextColor);

            if (discardHistory[i].userId != userId)
                continue;

            GameObject cardPrefab = PrefabsContainer.Prefabs.inGame.ChildPrefab.card;

            Rank wildJokerRank = _gameInstances.InGame.inGameManager.GetWildJoker().rank;

            discardHistory[i].ToggleButton(false, selectedButtonTextColor);

            for (int j = 0; j < discardHistory[i].cards.Count; j++)
            {
                GameObject cardObject = Instantiate(cardPrefab, cardsContainer);
                Card card = cardObject.GetComponent<Card>();
                // The card images ignore raycasts, so they do not react to clicks or touches.
                card.gameObject.GetComponent<Image>().raycastTarget = false;
                card.Init(discardHistory[i].cards[j], null, wildJokerRank, isLoadSprites: true);
            }
        }
    }

    /// <summary>
    /// Old cards stay until the end of the frame because Destroy is deferred, while new cards are
    /// added after them.
    /// </summary>
    private void ClearCardsList()
    {
        for (int i = 0; i < cardsContainer.childCount; i++)
        {
            Destroy(cardsContainer.GetChild(i).gameObject);
        }
    }
}
