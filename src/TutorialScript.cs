/*
 * Runs a scripted Rummy tutorial inside the live game scene. A single coroutine, ShowTutorial,
 * builds SocketResponse objects from the canned strings in _gameResponseData and passes them to
 * inGameManager.OnSocketResponseFound. Between stages it shows one overlay panel and waits until
 * the int tutorialState reaches a given TutorialState value. The public OnClick handlers, wired to
 * overlay buttons, set tutorialState and sometimes act on real cards, so that int is the main
 * hand-off between the handlers and the coroutine. Three grouping rounds reuse
 * currentStageTransform, groupingOriginalCards, groupIdToSetToGroups and groupingAnimationRoutine,
 * and each round overwrites them. Init must run first because it fills _gameInstance and starts
 * the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour
{
    /// <summary>
    /// Screen-space distance that a highlighted overlay card is lifted when it is selected. Init
    /// multiplies it by the aspect factor, so every call to Init scales it again.
    /// </summary>
    private float CARD_UP_MOVE_AMOUNT = 70;
    /// <summary>
    /// Divisor in Init's aspect factor. A current resolution whose width/height equals this value
    /// leaves the 70 lift unchanged.
    /// </summary>
    private float BASE_SCREEN_FACTOR = 2.06481f;

    /// <summary>
    /// Serializable holder for the canned payload strings that ShowTutorial sends as socket
    /// responses, one field per scripted step.
    /// </summary>
    [Serializable]
    public class GameResponseData
    {
        public string JokerCardData;
        public string PlayerObjectBeforeToss;
        public string TossData;
        public string PlayerObjectAfterToss;
        public string TurnData1;
        public string AdamGetsTurn;
        public string AdamPickCard;
        public string AdamDiscardsCards;

        /// <summary>
        /// Swaps the literal placeholder tokens "MyName" and "MyId" for the current player's
        /// userName and userId. Only the two player-object payloads and the toss payload are
        /// rewritten; the other five strings are sent exactly as serialized.
        /// </summary>
        public void ReplaceUserNameAndID()
        {
            this.PlayerObjectBeforeToss = this.PlayerObjectBeforeToss.Replace("MyName", PlayerDataManager.GetPlayerData().userName).Replace("MyId", PlayerDataManager.GetPlayerData().userId);
            this.TossData = this.TossData.Replace("MyName", PlayerDataManager.GetPlayerData().userName).Replace("MyId", PlayerDataManager.GetPlayerData().userId);
            this.PlayerObjectAfterToss = this.PlayerObjectAfterToss.Replace("MyName", PlayerDataManager.GetPlayerData().userName).Replace("MyId", PlayerDataManager.GetPlayerData().userId);
        }
    }

    /// <summary>
    /// Filled from the inspector. Init rewrites its placeholders before any of its strings are
    /// sent.
    /// </summary>
    [SerializeField] private GameResponseData _gameResponseData;
    /// <summary>
    /// Overlay panels indexed by (int)TutorialState values throughout this class. The element order
    /// must match those enum values, because ActivatePanel and the direct tutorialStages[...]
    /// lookups depend on it.
    /// </summary>
    public GameObject[] tutorialStages;

    private GameInstance _gameInstance;
    /// <summary>
    /// Progress value compared against TutorialState casts. The coroutine waits on exact values and
    /// some checks use &lt; or &gt;, so it relies on the enum's numeric order.
    /// </summary>
    private int tutorialState = 0;
    /// <summary>
    /// Panel of the current grouping or show stage. OnClickOnGroup and OnClickOnGroupingId look up
    /// Card_1..Card_3 and TutorialHand under it.
    /// </summary>
    private Transform currentStageTransform = null;
    /// <summary>
    /// Real hand cards matched to the overlay cards Card_1..Card_3 by position in the array. Each
    /// grouping round replaces the array.
    /// </summary>
    private Card[] groupingOriginalCards = null;
    /// <summary>
    /// Group id assigned by OnClickOnGroup. ShowTutorial sets it to 5, 6 and 7 for the three
    /// grouping rounds, so each round's cards form a separate group.
    /// </summary>
    private int groupIdToSetToGroups = 5;
    /// <summary>
    /// Seconds value for ShowCountDown. Starting at 41 means the first tick sends 40.
    /// </summary>
    private int currentCountDown = 41;

    /// <summary>
    /// Handle of whichever hint animation is running, either the grouping hint or the show-card
    /// glow. Click handlers stop it through this field.
    /// </summary>
    private IEnumerator groupingAnimationRoutine = null;

    #region Debug

    /// <summary>
    /// Debug helper that builds one line per card, numbered from 1, in the form "1 = rank  suit
    /// cardIndex". Each line starts after a leading newline.
    /// </summary>
    private string GetCardDataInList(List<Card> cards)
    {
        string text = "\n";
        for (int i = 0; i < cards.Count; i++)
        {
            text += (i + 1) + " = " + cards[i].GetCardData().rank + "  " + cards[i].GetCardData().suit + "   " +cards[i].GetCardData().GetServerCardObject().cardIndex + " \n";
        }
        return text;
    }
    #endregion

    /// <summary>
    /// Tears down the in-game scene before loading the main menu scene, so nothing from the
    /// tutorial game remains.
    /// </summary>
    public void SkipTutorial()
    {
        _gameInstance.InGame.inGameManager.DestroyScene();
        SceneManager.instance.LoadScene((int)GameConstants.ScreenName.Scenes.MainMenu);
    }

    /// <summary>
    /// Entry point. The caller supplies the game instance, and the tutorial coroutine starts at the
    /// end of this method.
    /// </summary>
    public void Init(GameInstance gameInstance)
    {
        // Worked example: at 1920x1080 the factor is 1.7778 / 2.06481 ≈ 0.861, so the lift drops
        // from 70 to about 60.3.
        var aspectFactor = GameConstants.ResolutionDetails.HORIZONTAL_CURRENT_RESOLUTION.x / GameConstants.ResolutionDetails.HORIZONTAL_CURRENT_RESOLUTION.y / BASE_SCREEN_FACTOR;
        CARD_UP_MOVE_AMOUNT *= aspectFactor;
        _gameInstance = gameInstance;
        _gameResponseData.ReplaceUserNameAndID();
        // Hides the settings entry under the in-game UI's Bg object while the tutorial runs.
        _gameInstance.InGame.inGameUiManager.transform.Find("Bg/Settings").gameObject.SetActive(false);
        StartCoroutine(ShowTutorial());
    }
    
    /// <summary>
    /// Resets the global tutorial flag whenever this component is destroyed, including after a skip
    /// or leaving the table.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.TutorialState = 0;
    }
    
    /// <summary>
    /// Hides every panel, then shows only the one at index. An index outside tutorialStages throws
    /// after the others have already been hidden.
    /// </summary>
    private void ActivatePanel(int index)
    {
        for (int i = 0; i < tutorialStages.Length; i++)
        {
            tutorialStages[i].SetActive(false);
        }
        tutorialStages[index].SetActive(true);
    }

    private void DeactivateAllPanel()
    {
        for (int i = 0; i < tutorialStages.Length; i++)
        {
            tutorialStages[i].SetActive(false);
        }
    }

    //Showing Tutorial
    private IEnumerator ShowTutorial()
    {
        // First stage shows the info panel, then waits until a handler such as OnClickOnNext sets
        // tutorialState to Discard.
        ActivatePanel((int)TutorialState.Info);
        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Discard; });
        DeactivateAllPanel();

        // Replays the game's opening messages in order: joker details, players, toss timer and
        // toss result, players after the toss, then the first turn. The waits between sends give
        // each response's animations time to play.
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.JOKER_CARD_DETAILS, _gameResponseData.JokerCardData));
        yield return new WaitForEndOfFrame();
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.PLAYER_OBJECT, _gameResponseData.PlayerObjectBeforeToss));
        yield return new WaitForSeconds(1f);
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.TOSS_TIMER, "[12]"));
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.TOSS_DATA, _gameResponseData.TossData));
        yield return new WaitForSeconds(5);
        // Switches the socket controller's state to WaitingForOpponent before the post-toss player
        // object and the turn change are delivered. It is set to Game_Running later, just before
        // the scripted turn-change payloads.
        _gameInstance.InGame.socketController.SetSocketState(SocketState.WaitingForOpponent);
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.PLAYER_OBJECT, _gameResponseData.PlayerObjectAfterToss));
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.ON_TURN_CHANGE, _gameResponseData.TurnData1));
        
        // Holds the tutorial until the dealing animation reports that it has finished, so the card
        // lookups below find dealt cards.
        yield return new WaitUntil(()=> {return _gameInstance.InGame.inGameManager.Flags().IsCardDistributionAnimationEnded;});
        
        currentCountDown = 41;
        // Calls ShowCountDown immediately and then every second, which fakes the player's turn
        // timer.
        InvokeRepeating("ShowCountDown", 0, 1);
        
        ActivatePanel((int)TutorialState.Discard);
        
        // The Discard panel stays up until a handler advances tutorialState to Grouping.
        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Grouping; });
        ActivatePanel((int)TutorialState.Grouping);
        currentStageTransform = tutorialStages[(int) TutorialState.Grouping].transform;
        groupIdToSetToGroups = 5;
        //Grouping Tutorial
        {
            Transform[] groupingCards = new Transform[3];

            // Hides the hint hand, the three overlay cards and the Group button until the matching
            // real cards are found.
            Transform handTutorial = currentStageTransform.transform.Find("TutorialHand");
            groupingCards[0] = currentStageTransform.transform.Find("Card_1");
            groupingCards[1] = currentStageTransform.transform.Find("Card_2");
            groupingCards[2] = currentStageTransform.transform.Find("Card_3");
            //deactivate transforms
            for (int i = 0; i < groupingCards.Length; i++)
            {
                groupingCards[i].gameObject.SetActive(false);
            }

            handTutorial.gameObject.SetActive(false);
            currentStageTransform.transform.Find("Group").gameObject.SetActive(false);

            List<Card> userCards = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards;
            groupingOriginalCards = new Card[groupingCards.Length];

            //find all cards which is to be grouped to show tutorial
            bool isRecordFound = false;
            // Polls every 0.1 s until the hand contains cards whose cardIndex values are 15, 16
            // and 17. FirstOrDefault gives null for a missing card, and the loop only ends when
            // all three are non-null.
            while (isRecordFound == false)
            {
                groupingOriginalCards[0] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 15).FirstOrDefault();
                groupingOriginalCards[1] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 16).FirstOrDefault();
                groupingOriginalCards[2] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 17).FirstOrDefault();

                isRecordFound = groupingOriginalCards[0] != null && groupingOriginalCards[1] != null && groupingOriginalCards[2] != null;
                
                yield return new WaitForSeconds(0.1f);
            }

            // Stored in groupingAnimationRoutine so OnClickOnGroupingId can stop the hint as soon
            // as the player taps a card.
            groupingAnimationRoutine = WaitAndShowGroupingAnimation(groupingCards, handTutorial);
            StartCoroutine(groupingAnimationRoutine);

            // Group is set by OnClickOnGroupingId once all three overlay glows are on. The Group
            // button is then revealed, and OnClickOnGroup moves the state to GroupInfo.
            yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Group; });

            currentStageTransform.transform.Find("Group").gameObject.SetActive(true);

            yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.GroupInfo; });

            yield return new WaitForSeconds(0.5f);
        }

        // The Pickup panel is shown before the state equals Pickup. OnClickOnTableCards sets
        // Pickup while the Show panel is inactive, and that releases the wait below.
        ActivatePanel((int)TutorialState.Pickup);

        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Pickup; });

        yield return new WaitForSeconds(0.5f);

        // Second grouping round. It uses the same steps as the first, with group id 6 and a
        // different set of cardIndex values.
        ActivatePanel((int)TutorialState.Grouping2);
        currentStageTransform = tutorialStages[(int) TutorialState.Grouping2].transform;
        groupIdToSetToGroups = 6;
        //Grouping Tutorial 2
        {
            Transform[] groupingCards = new Transform[3];

            Transform handTutorial = currentStageTransform.transform.Find("TutorialHand");
            groupingCards[0] = currentStageTransform.transform.Find("Card_1");
            groupingCards[1] = currentStageTransform.transform.Find("Card_2");
            groupingCards[2] = currentStageTransform.transform.Find("Card_3");

            List<Card> userCards = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards;
            groupingOriginalCards = new Card[groupingCards.Length];


            //deactivate transforms
            for (int i = 0; i < groupingCards.Length; i++)
            {
                groupingCards[i].gameObject.SetActive(false);
            }

            handTutorial.gameObject.SetActive(false);
            currentStageTransform.transform.Find("Group").gameObject.SetActive(false);

            //find all cards which is to be grouped to show tutorial
            bool isRecordFound = false;
            while (isRecordFound == false)
            {
                groupingOriginalCards[0] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 19).FirstOrDefault();
                groupingOriginalCards[1] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 20).FirstOrDefault();
                groupingOriginalCards[2] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 1245).FirstOrDefault();

                isRecordFound = groupingOriginalCards[0] != null && groupingOriginalCards[1] != null && groupingOriginalCards[2] != null;

                yield return new WaitForSeconds(0.1f);
            }

            for (int i = 0; i < groupingCards.Length; i++)
            {
                groupingCards[i].gameObject.SetActive(false);
            }

            groupingAnimationRoutine = WaitAndShowGroupingAnimation(groupingCards, handTutorial);
            StartCoroutine(groupingAnimationRoutine);

            yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Group; });

            currentStageTransform.transform.Find("Group").gameObject.SetActive(true);

            yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.GroupInfo; });

            yield return new WaitForSeconds(0.5f);
        }
        
        // Discard stage: an overlay copy of the card with cardIndex 18 is placed over the real
        // card and pulses until the player taps it.
        ActivatePanel((int)TutorialState.Discard2);
        Transform discardOverlayCard = tutorialStages[(int) TutorialState.Discard2].transform.Find("Card");
        Card discardCard = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 18).FirstOrDefault();
        tutorialStages[(int) TutorialState.Discard2].transform.Find("Discard").gameObject.SetActive(false);
        discardOverlayCard.transform.position = discardCard.transform.position;
        Transform tutorialHandChild = discardOverlayCard.transform.Find("TutorialHand/Icon");
        GameObject glowEffect = discardOverlayCard.transform.Find("GlowEffect").gameObject;
        glowEffect.SetActive(false);
        float animationTime = 0.4f;
        // Each pass takes 0.4 + 0.4 + 0.5 = 1.3 s and runs at most 100 times. The state is checked
        // before every step, so a tap via OnClickOnCardToDiscard ends the hint within one step.
        for (int i = 0; i < 100; i++)
        {
            if (tutorialState > (int)TutorialState.Discard2) { break; }
            tutorialHandChild.DOScale(1.2f, animationTime);
            yield return new WaitForSeconds(animationTime);

            if (tutorialState > (int)TutorialState.Discard2) { break; }
            tutorialHandChild.DOScale(1.0f, animationTime);
            yield return new WaitForSeconds(animationTime);

            if (tutorialState > (int)TutorialState.Discard2) { break; }
            glowEffect.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            if (tutorialState > (int)TutorialState.Discard2) { break; }
            glowEffect.SetActive(false);
        }
        // After the loop the glow is left on, the hand is hidden, and the overlay is lifted by
        // CARD_UP_MOVE_AMOUNT over 0.3 s to look selected.
        glowEffect.SetActive(true);
        discardOverlayCard.transform.Find("TutorialHand").gameObject.SetActive(false);

        Vector3 finalPosition = discardOverlayCard.transform.position;
        finalPosition.y += CARD_UP_MOVE_AMOUNT;
        discardOverlayCard.transform.DOMove(finalPosition, 0.3f);
        
        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Discard2Info; });
        // Turns the real card's bg on, marks the card as selected and turns bg off again. The
        // Discard button is revealed at the same time.
        discardCard.GetChildCardData().bg.gameObject.SetActive(true);
        tutorialStages[(int) TutorialState.Discard2].transform.Find("Discard").gameObject.SetActive(true);
        discardCard.ToggleCardSelection(true);
        discardCard.GetChildCardData().bg.gameObject.SetActive(false);

        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Discard2Click; });
        discardCard.GetChildCardData().bg.gameObject.SetActive(true);
        // Fires the real Discard click on the in-game UI. The scripted timer is stopped before the
        // next scripted turn begins.
        _gameInstance.InGame.inGameUiManager.OnClickOnButton(ClickEvents.Discard);
        CancelInvoke("ShowCountDown");
        ActivatePanel((int)TutorialState.AdamDiscard);
        _gameInstance.InGame.socketController.SetSocketState(SocketState.Game_Running);
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.ON_TURN_CHANGE, _gameResponseData.AdamGetsTurn));

        // Sends countdown payloads for 40, 39 and 38, one second apart, between the scripted
        // turn-change payloads.
        for (int i = 40; i >= 38; i--)
        {
            string playerCountDownString = "[" + i + ", false, 40, false]";
            _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.PLAYER_TURN_COUNT_DOWN, playerCountDownString));
            yield return new WaitForSeconds(1.0f);
        }
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.ON_TURN_CHANGE, _gameResponseData.AdamPickCard));

        for (int i = 38; i >= 36; i--)
        {
            string playerCountDownString = "[" + i + ", false, 40, false]";
            _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.PLAYER_TURN_COUNT_DOWN, playerCountDownString));
            yield return new WaitForSeconds(1.0f);
        }
        // After the last scripted turn change, the countdown restarts from 41 for the player's
        // turn and the Show panel appears half a second later.
        _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.ON_TURN_CHANGE, _gameResponseData.AdamDiscardsCards));
        currentCountDown = 41;
        InvokeRepeating("ShowCountDown", 0, 1);
        yield return new WaitForSeconds(0.5f);
        ActivatePanel((int)TutorialState.Show);

        // Grouping3 is set by OnClickOnTableCards while the Show panel is active, which means a
        // deck or discard pick ends this wait.
        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Grouping3; });

        yield return new WaitForSeconds(0.5f);
        ActivatePanel((int)TutorialState.Grouping3);
        currentStageTransform = tutorialStages[(int) TutorialState.Grouping3].transform;
        // Third grouping round, using group id 7.
        groupIdToSetToGroups = 7;
        
        //Grouping Tutorial 3
        {
            
            Transform[] groupingCards = new Transform[3];

            Transform handTutorial = currentStageTransform.transform.Find("TutorialHand");
            groupingCards[0] = currentStageTransform.transform.Find("Card_1");
            groupingCards[1] = currentStageTransform.transform.Find("Card_2");
            groupingCards[2] = currentStageTransform.transform.Find("Card_3");

            List<Card> userCards = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards;
            groupingOriginalCards = new Card[groupingCards.Length];


            //deactivate transforms
            for (int i = 0; i < groupingCards.Length; i++)
            {
                groupingCards[i].gameObject.SetActive(false);
            }

            handTutorial.gameObject.SetActive(false);
            currentStageTransform.transform.Find("Group").gameObject.SetActive(false);

            //find all cards which is to be grouped to show tutorial
            bool isRecordFound = false;
            while (isRecordFound == false)
            {
                groupingOriginalCards[0] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 22).FirstOrDefault();
                groupingOriginalCards[1] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 21).FirstOrDefault();
                groupingOriginalCards[2] = userCards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 123456).FirstOrDefault();

                isRecordFound = groupingOriginalCards[0] != null && groupingOriginalCards[1] != null && groupingOriginalCards[2] != null;

                yield return new WaitForSeconds(0.1f);
            }

            for (int i = 0; i < groupingCards.Length; i++)
            {
                groupingCards[i].gameObject.SetActive(false);
            }

            groupingAnimationRoutine = WaitAndShowGroupingAnimation(groupingCards, handTutorial);
            StartCoroutine(groupingAnimationRoutine);

            yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Group; });

            currentStageTransform.transform.Find("Group").gameObject.SetActive(true);

            yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.GroupInfo; });

            yield return new WaitForSeconds(0.5f);
        }

        // Show stage: the overlay Card_3 and the hint hand are placed over the real card with
        // cardIndex 23. The selection-glow hint then runs until OnClickOnCardToShow sets
        // Show2Info.
        ActivatePanel((int)TutorialState.Show2);
        currentStageTransform = tutorialStages[(int) TutorialState.Show2].transform;

        Transform handTutorialTransform = currentStageTransform.transform.Find("TutorialHand");
        Transform showHandChild = currentStageTransform.transform.Find("TutorialHand").GetChild(0);
        GameObject showGlowEffect = currentStageTransform.transform.Find("Card_3/GlowEffect").gameObject;
        Transform showOverlayCard = currentStageTransform.transform.Find("Card_3");
        Card showCard = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 23).FirstOrDefault();
        showOverlayCard.position = showCard.transform.position;
        handTutorialTransform.gameObject.SetActive(true);
        handTutorialTransform.transform.position = showOverlayCard.transform.position;
        currentStageTransform.transform.Find("Show").gameObject.SetActive(false);

        // Reuses groupingAnimationRoutine so OnClickOnCardToShow can stop this glow routine
        // through the same field.
        groupingAnimationRoutine = WaitAndShowCardSelectionGlow(showHandChild, showGlowEffect);
        StartCoroutine(groupingAnimationRoutine);


        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Show2Info; });

        handTutorialTransform.gameObject.SetActive(false);
        currentStageTransform.transform.Find("Show").gameObject.SetActive(true);
        // After the tap, the overlay is lifted and the real card is marked selected. Show2Click,
        // set by the Show button, continues the flow.
        Vector3 showFinalPosition = showOverlayCard.transform.position;
        showFinalPosition.y += CARD_UP_MOVE_AMOUNT;
        showOverlayCard.transform.DOMove(showFinalPosition, 0.3f);
        showCard.ToggleCardSelection(true);

        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Show2Click; });
        showCard.ToggleCardSelection(false);
        showCard.GetChildCardData().bg.gameObject.SetActive(true);
        showOverlayCard.gameObject.SetActive(false);

        Table_Cards tableCards = _gameInstance.InGame.inGameUiManager.GetTableCards();

        // The card is removed from the player's list first, so AlignCardsGroupWise re-lays only
        // the remaining cards. Meanwhile the removed card scales and moves onto the table's show
        // slot over 0.3 s.
        _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards.Remove(showCard);
        showCard.Scale(tableCards.show.transform.localScale, 0.3f);
        showCard.Move(tableCards.show.transform.position, 0.3f);
        _gameInstance.InGame.inGameManager.MyPlayer.AlignCardsGroupWise();

        yield return new WaitForSeconds(0.5f);
        ActivatePanel((int)TutorialState.Declare);

        // Waits on Declare + 1, the value that OnClickOnDeclare sets.
        yield return new WaitUntil(() => { return tutorialState == (int)TutorialState.Declare + 1; });

        DeactivateAllPanel();

        // Sets the global tutorial flag to -1 and disables this object's Image before the
        // completion dialog is shown.
        GameManager.TutorialState = -1;
        GetComponent<Image>().enabled = false;
        _gameInstance.InGame.inGameUiManager.ShowMessage(new MessageParameters("Congrats, You have finished Rummy tutorial, let's play practice now.", () =>
        {
            // Copies the room data and switches the copy to Practice before the table is left and
            // the scene destroyed. The new game then starts from that copy. Cancel goes to the
            // main menu instead.
            RoomData roomData = _gameInstance.InGame.inGameManager.GetGameData().roomData.Clone();
            roomData.gameMode = GameMode.Practice;
            _gameInstance.InGame.inGameManager.LeaveTableAndDestroyScene();
            SceneManager.instance.StartNewGame(roomData);
        }, () =>
        {
            _gameInstance.InGame.inGameManager.LoadMainMenu();
        }, "Practice Now", "Cancel"));
        
        
    }

    #region On Click on buttons
    /// <summary>
    /// Sets the value just past Declare that ShowTutorial's final wait expects.
    /// </summary>
    public void OnClickOnDeclare()
    {
        tutorialState = (int)TutorialState.Declare + 1;
    }
    
    public void OnClickOnShow()
    {
        tutorialState = (int)TutorialState.Show2Click;
    }

    /// <summary>
    /// Tap on the card to show. It finds the card with cardIndex 23 again, hides its bg, stops the
    /// glow hint and advances the state to Show2Info.
    /// </summary>
    public void OnClickOnCardToShow()
    {
        Card showCard = _gameInstance.InGame.inGameManager.MyPlayer.GetPlayerData().cards.Where(x => x.GetCardData().GetServerCardObject().cardIndex == 23).FirstOrDefault();
        showCard.GetChildCardData().bg.gameObject.SetActive(false);
        StopCoroutine(groupingAnimationRoutine);
        tutorialState = (int)TutorialState.Show2Info;
    }

    /// <summary>
    /// Hint loop: in each of up to 100 passes the hand icon grows to 1.2, shrinks back to 1.0, and
    /// then the glow flashes for 0.5 s, so each pass takes 1.3 s. The icon scale is reset to one at
    /// the start of every pass, so a stopped tween leaves no drift.
    /// </summary>
    IEnumerator WaitAndShowCardSelectionGlow(Transform handChild, GameObject glowEffect)
    {
        float animationTime = 0.4f;
        for (int i = 0; i < 100; i++)
        {
            handChild.localScale = Vector3.one;
            handChild.DOScale(1.2f, animationTime);
            yield return new WaitForSeconds(animationTime);
            handChild.DOScale(1.0f, animationTime);
            yield return new WaitForSeconds(animationTime);
            glowEffect.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            glowEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Advances only from states below Discard2Info, so a repeated tap cannot pull the state back
    /// from Discard2Click.
    /// </summary>
    public void OnClickOnCardToDiscard()
    {
        if (tutorialState < (int)TutorialState.Discard2Info)
        {
            tutorialState = (int)TutorialState.Discard2Info;    
        }
    }

    public void OnClickOnDiscard()
    {
        tutorialState = (int)TutorialState.Discard2Click;
    }

    /// <summary>
    /// Tap on Group. Each matched real card gets its bg back and the current round's group id. The
    /// overlays are hidden and the hand is re-aligned so the new group shows, then the state moves
    /// to GroupInfo, which releases ShowTutorial.
    /// </summary>
    public void OnClickOnGroup()
    {
        Transform[] groupingCards = new Transform[3];

        groupingCards[0] = currentStageTransform.transform.Find("Card_1");
        groupingCards[1] = currentStageTransform.transform.Find("Card_2");
        groupingCards[2] = currentStageTransform.transform.Find("Card_3");
        for (int i = 0; i < groupingOriginalCards.Length; i++)
        {
            groupingOriginalCards[i].GetChildCardData().bg.gameObject.SetActive(true);
            groupingOriginalCards[i].SetGroupId(groupIdToSetToGroups);
        }

        for (int i = 0; i < groupingCards.Length; i++)
        {
            groupingCards[i].gameObject.SetActive(false);
        }

        _gameInstance.InGame.inGameManager.MyPlayer.AlignCardsGroupWise();
        tutorialState = (int)TutorialState.GroupInfo;
    }

    /// <summary>
    /// The 0.1 s delay runs before the overlays are placed over the real cards' positions. Each
    /// overlay's glow starts off.
    /// </summary>
    IEnumerator WaitAndShowGroupingAnimation(Transform[] groupingCards, Transform handTutorial)
    {
        yield return new WaitForSeconds(0.1f);

        //activate transforms
        for (int i = 0; i < groupingCards.Length; i++)
        {
            if (groupingOriginalCards[i] != null)
            {
                groupingCards[i].gameObject.SetActive(true);
                groupingCards[i].position = groupingOriginalCards[i].transform.position;
            }
        }
        GameObject[] glowEffect = new GameObject[groupingCards.Length];
        for (int i = 0; i < glowEffect.Length; i++)
        {
            glowEffect[i] = groupingCards[i].Find("GlowEffect").gameObject;
            glowEffect[i].SetActive(false);
        }

        handTutorial.gameObject.SetActive(true);
        Transform handChild = handTutorial.GetChild(0);
        Vector3 initialHandChildLocalPos = handChild.localPosition;
        float animationTime = 0.3f;
        // One cycle points the hand at each of the three cards in turn for 0.3 + 0.3 + 0.5 s,
        // which lights that card's glow. It then hides the hand and clears the glows, for 3.3 +
        // 0.1 + 1 = 4.4 s per cycle and at most 100 cycles.
        for (int count = 0; count < 100; count++)
        {
            handTutorial.gameObject.SetActive(true);
            for (int i = 0; i < groupingCards.Length; i++)
            {
                handTutorial.position = groupingCards[i].position;
                handChild.localPosition = initialHandChildLocalPos;
                handChild.localScale = Vector3.one;
                handChild.DOScale(1.2f, animationTime);
                yield return new WaitForSeconds(animationTime);
                handChild.DOScale(1.0f, animationTime);
                yield return new WaitForSeconds(animationTime);
                glowEffect[i].SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(0.1f);
            handTutorial.gameObject.SetActive(false);

            yield return new WaitForSeconds(1f);
            for (int i = 0; i < glowEffect.Length; i++)
            {
                glowEffect[i].SetActive(false);
            }
        }
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Tap on overlay card index (0 to 2). The first tap stops the hint animation and clears its
    /// glows and hand. A card whose glow is off is selected, glowed and lifted, and a card already
    /// glowing is left as is. When all three glow, the state becomes Group.
    /// </summary>
    public void OnClickOnGroupingId(int index)
    {
        Transform[] groupingCards = new Transform[3];

        groupingCards[0] = currentStageTransform.transform.Find("Card_1");
        groupingCards[1] = currentStageTransform.transform.Find("Card_2");
        groupingCards[2] = currentStageTransform.transform.Find("Card_3");

        if (groupingAnimationRoutine != null)
        {
            StopCoroutine(groupingAnimationRoutine);
            for (int i = 0; i < groupingCards.Length; i++)
            {
                groupingCards[i].Find("GlowEffect").gameObject.SetActive(false);
            }
            currentStageTransform.transform.Find("TutorialHand").gameObject.SetActive(false);
        }
        groupingAnimationRoutine = null;

        // The glow doubles as the "already selected" marker. Checking it keeps a second tap from
        // toggling selection again or lifting the card twice.
        if (index >= 0 && index < groupingCards.Length && groupingCards[index].Find("GlowEffect").gameObject.activeInHierarchy == false)
        {
            groupingOriginalCards[index].ToggleCardSelection(true);
            groupingOriginalCards[index].GetChildCardData().bg.gameObject.SetActive(false);
            groupingCards[index].Find("GlowEffect").gameObject.SetActive(true);
            Vector3 finalPosition = groupingCards[index].position;
            finalPosition.y += CARD_UP_MOVE_AMOUNT;
            groupingCards[index].DOMove(finalPosition, 0.3f);
        }

        bool isAllGlowsActive = true;

        for (int i = 0; i < groupingCards.Length; i++)
        {
            if (groupingCards[i].Find("GlowEffect").gameObject.activeInHierarchy == false)
            {
                isAllGlowsActive = false;
                break;
            }
        }

        if (isAllGlowsActive == true)
        {
            tutorialState = (int)TutorialState.Group;
        }
    }

    /// <summary>
    /// Each call lowers the counter by one and sends it as a turn countdown payload. Example:
    /// starting at 41, the first tick sends 40 and the 41st tick sends 0; the next call finds 0 and
    /// cancels the repeat.
    /// </summary>
    private void ShowCountDown()
    {
        if (currentCountDown > 0)
        {
            currentCountDown--;

            string playerCountDownString = "[" + currentCountDown + ", false, 40, false]";
            _gameInstance.InGame.inGameManager.OnSocketResponseFound(new SocketResponse(SocketEvents.PLAYER_TURN_COUNT_DOWN, playerCountDownString));
        }
        else
        {
            CancelInvoke("ShowCountDown");
        }
    }
    
    /// <summary>
    /// Forwards the tap to the real discard pile or deck. While the Show panel is up this advances
    /// the state to Grouping3, and otherwise to Pickup.
    /// </summary>
    public void OnClickOnTableCards(bool isDiscardedCard)
    {
        Table_Cards tableCards = _gameInstance.InGame.inGameUiManager.GetTableCards();

        if (isDiscardedCard)
        {
           tableCards.discards.OnClickThroughButton();
        }
        else
        {
            tableCards.deck.OnClickThroughButton();
        }

        if (tutorialStages[(int)TutorialState.Show].activeInHierarchy == true)
        {
            OnClickOnNext((int)TutorialState.Grouping3);
        }
        else
        {
            OnClickOnNext((int)TutorialState.Pickup);
        }
    }

    /// <summary>
    /// Generic "next" handler: the button supplies the TutorialState number that ShowTutorial is
    /// waiting for.
    /// </summary>
    public void OnClickOnNext(int state)
    {
        tutorialState = state;
    }

    #endregion
    
}
