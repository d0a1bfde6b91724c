/*
 * Runs the table's card animations: the toss reveal, the dealing of the local player's hand with
 * the deck, wild joker and discard set-up, and the layout of a hand's card groups with a strip
 * under each group. The two public Show methods start a private coroutine on this component and
 * return its enumerator, while AlignCardGroups only starts one. Each animation ends by invoking
 * the callback it was given. The parameter classes carry the scene references and data each
 * animation reads. The static instance is set in Awake, so it points to the last controller that
 * woke.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class TossData
{
    /// <summary>
    /// The constructor does not set this; the caller fills it in before the toss animation reads it
    /// as the card's landing point.
    /// </summary>
    public Vector3 cardDestinationPos;
    public CardData cardData;
    public string userId,userName;

    public TossData(string userId,string userName, CardData cardData)
    {
        this.userId = userId;
        this.userName = userName;
        this.cardData = cardData;
    }

    public TossData() { }
}

[System.Serializable]
public class TossAnimationParameters
{
    public List<TossData> tossData;
    public GameObject cardPrefab;
    public Vector3 centerPos;
    public Transform cardLayer;
    public CardProperties cardProperties;
    public float entryAmount;
    public TableText tableText;
    public string winnerPlayerName;
    public GameData gameData;
}

[System.Serializable]
public class CardDistributionAnimationParameters
{
    public PlayerScript myPlayerObject;
    public Table_Cards tableCards;
    public RectTransform cardsContainer;
    public Canvas canvas;
    public GameObject cardPrefab;
    public GameData gameData;
}


[System.Serializable]
public class CardAlignmentParameters
{
    /// <summary>
    /// Groups in layout order, one inner list per group; a group may be empty.
    /// </summary>
    public List<List<Card>> cards;
    public RectTransform container;
    /// <summary>
    /// Total card count over all groups, used with the group count to split the container width
    /// into spacing steps.
    /// </summary>
    public int numberOfCards;
    public Canvas canvas;
    public System.Action<List<CardStripScript>> OnAnimationEnded;
    public bool isDirectChangePos;
    public bool isCreateStrip;
    public RectTransform stripLayer;
    /// <summary>
    /// Existing strips that can be reused by group id. The list is changed during alignment, and
    /// any strip still in it at the end is destroyed.
    /// </summary>
    public List<CardStripScript> stripsList;
    public GameObject stripPrefab;
    public CardPoint cardPoint;
    public GameInstance gameInstances;
}

public class CardAnimationController : MonoBehaviour
{
    public static CardAnimationController instance;

    private void Awake()
    {
        instance = this;
    }

    public IEnumerator ShowTossAnimation(TossAnimationParameters parameters, System.Action callBackMethod = null)
    {
        IEnumerator coroutine = WaitAndShowTossAnimation(parameters, callBackMethod);
        StartCoroutine(coroutine);
        return coroutine;
    }

    private IEnumerator WaitAndShowTossAnimation(TossAnimationParameters parameters, System.Action callBackMethod)
    {
        // The spawned cards are kept so all of them can be destroyed once the winner text clears.
        List<Card> tossCards = new List<Card>();

        for (int i = 0; i < parameters.tossData.Count; i++)
        {
            Card card = Instantiate(parameters.cardPrefab, parameters.cardLayer).GetComponent<Card>();
            card.transform.position = parameters.centerPos;
            card.transform.localScale = Vector3.one * 0.6f;
            card.SetCardData(parameters.tossData[i].cardData, false, false);
            tossCards.Add(card);
            // The 0.2 s wait comes before each card's flight starts, so cards leave the centre one
            // after another: with three players the last flight starts at 0.6 s.
            yield return new WaitForSeconds(0.2f);
            StartCoroutine(WaitAndShowChildTossAnimation(card, parameters.tossData[i].cardDestinationPos, parameters.cardProperties, (parameters.gameData != null && parameters.gameData.isTableVisible)));
        }

        // After the last flight starts, 1 s passes, the winner text shows for 2.6 s and is
        // cleared, and then the cards are removed and the callback runs.
        yield return new WaitForSeconds(1f);
        parameters.tableText.SetText(parameters.winnerPlayerName + " has won toss and will play first");
        yield return new WaitForSeconds(2.6f);
        parameters.tableText.SetText("");
        for (int i = 0; i < tossCards.Count; i++)
        {
            if (tossCards[i] != null && tossCards[i].gameObject != null)
            {
                Destroy(tossCards[i].gameObject);
            }
        }

        callBackMethod?.Invoke();
    }

    /// <summary>
    /// A quarter turn about Y runs while the 0.6 s move plays. The face sprites load 0.3 s in, when
    /// that turn ends, and the opposite quarter turn then brings the card back.
    /// </summary>
    private IEnumerator WaitAndShowChildTossAnimation(Card card, Vector3 targetPos, CardProperties cardProperties, bool isGameVisible)
    {
        if (isGameVisible)
        {
            SoundController.PlaySound(SoundType.CardMove);
        }
        card.Rotate(new Vector3(0, 90, 0), false, 0.3f);
        card.Move(targetPos, 0.6f);
        yield return new WaitForSeconds(0.3f);
        card.LoadCardSprites(cardProperties, true);
        card.Rotate(new Vector3(0, -90, 0), false, 0.3f);
    }

    public IEnumerator ShowCardDistributionAnimation(CardDistributionAnimationParameters parameters,System.Action callBackMethod)
    {
        IEnumerator coroutine = WaitAndShowCardDistributionAnimation(parameters,callBackMethod);
        StartCoroutine(coroutine);
        return coroutine;
    }

    private IEnumerator WaitAndShowCardDistributionAnimation(CardDistributionAnimationParameters parameters, System.Action callBackMethod)
    {
        //initial
        parameters.tableCards.deck.ToggleCard(true);
        // The deck starts at the show card's position at full scale, and later moves back to its
        // own initial position and scale.
        parameters.tableCards.deck.transform.position           = parameters.tableCards.show.transform.position;
        parameters.tableCards.deck.transform.localScale         = Vector3.one;


        var cards = parameters.myPlayerObject.GetPlayerData().cards;
        // Worked example: a container 1000 wide at canvas scale 1 gives 400 once cut to 40%. With
        // cards 100 wide and 13 cards, the spacing is (400 - 100) / 12 = 25, and the first card
        // starts 150 left of the container centre, so the last lands 150 right of it. At least one
        // card is expected, since cards[0] gives the width.
        var containerWidth = parameters.cardsContainer.rect.width * parameters.canvas.transform.localScale.x;
        containerWidth = containerWidth  * 0.4f;
        var cardWidth = cards[0].GetRectTransform().sizeDelta.x * parameters.canvas.transform.localScale.x * cards[0].transform.localScale.x;
        var distanceBetweenCards = (containerWidth - cardWidth) / (cards.Count - 1);
        Vector3 spawnPos = parameters.cardsContainer.transform.position;
        spawnPos.x = spawnPos.x - ((containerWidth - cardWidth) / 2);
        
        float animationDifference = 0.1f;

        if (parameters.gameData != null && parameters.gameData.isTableVisible)
        {
            SoundController.PlaySound(SoundType.CardShuffle);
        }
        


        for (int i = 0; i < cards.Count; i++)
        {
            //card move
            cards[i].Move(spawnPos, 0.3f);
            spawnPos.x = spawnPos.x + distanceBetweenCards;

            // Each card's move starts before the wait and its flip after it, so every flip trails
            // its move by 0.1 s.
            yield return new WaitForSeconds(animationDifference);

            //card rotate
            StartCoroutine(ShowCardTurnAnimation(cards[i]));
        }

        // These 0.9 s together let the last card's 0.6 s turn animation finish before the deck
        // moves back.
        yield return new WaitForSeconds(0.6f);

        yield return new WaitForSeconds(0.3f);

        //move to initial state
        parameters.tableCards.deck.Move(parameters.tableCards.deck.GetInitialPos(), 0.3f);
        parameters.tableCards.deck.Scale(parameters.tableCards.deck.GetInitialScale(), 0.3f);

        yield return new WaitForSeconds(0.3f);

        //The WildJoker dummy movement

        Card dummyWildJoker = Instantiate(parameters.cardPrefab, parameters.tableCards.wildJoker.transform).GetComponent<Card>();
        // A temporary copy of the wild joker, parented under it, flies out of the deck. The real
        // wild joker is only switched on after the copy is destroyed, so the hand-off is not
        // visible.
        dummyWildJoker.SetCardData(parameters.tableCards.wildJoker.GetCardData(),true);
        
        dummyWildJoker.transform.position = parameters.tableCards.deck.transform.position;
        dummyWildJoker.transform.localScale = parameters.tableCards.deck.transform.localScale;

        Vector3 pos = parameters.tableCards.deck.transform.position;
        // The first leg goes to a point a tenth of the screen width left of the deck while the
        // copy turns and grows to 1.3.
        pos.x = pos.x - (Screen.width * 0.1f);
        dummyWildJoker.Move(pos , 0.6f);

        dummyWildJoker.Rotate(new Vector3(0, 90, 0), false, 0.3f);
        dummyWildJoker.Scale(Vector3.one * 1.3f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        // The face sprites are loaded at the edge-on point of the turn, so the face shows as the
        // copy turns back.
        dummyWildJoker.SetCardData(parameters.tableCards.wildJoker.GetCardData(), true);
        dummyWildJoker.LoadCardSprites(CardProperties.GetCardProperties, false);

        // The normal icon is hidden. The joker icon takes the real wild joker's icon local
        // position, scale and rotation, so the copy looks the same as the real card when it lands.
        dummyWildJoker.GetChildCardData().icon.gameObject.SetActive(false);

        Transform dummyJokerIcon = dummyWildJoker.GetChildCardData().jokerIcon.transform;
        Transform wildJokerIcon = parameters.tableCards.wildJoker.GetChildCardData().jokerIcon.transform;

        dummyJokerIcon.gameObject.SetActive(true);

        dummyJokerIcon.transform.localPosition = wildJokerIcon.transform.localPosition;
        dummyJokerIcon.transform.localScale = wildJokerIcon.transform.localScale;
        dummyJokerIcon.transform.localRotation = wildJokerIcon.transform.localRotation;

        dummyWildJoker.Rotate(new Vector3(0, -90, 0), false, 0.3f);
        dummyWildJoker.Scale(parameters.tableCards.wildJoker.GetInitialScale(), 0.3f);

        yield return new WaitForSeconds(0.3f);

        // The last leg matches the real wild joker's position and rotation. The copy is destroyed
        // 0.3 s later and the real card is shown in its place.
        dummyWildJoker.Move(parameters.tableCards.wildJoker.transform.position, 0.3f);
        dummyWildJoker.Rotate(parameters.tableCards.wildJoker.transform.rotation, false, 0.3f);

        
        yield return new WaitForSeconds(0.3f);

        if (dummyWildJoker != null)
        {
            Destroy(dummyWildJoker.gameObject);
        }

        parameters.tableCards.wildJoker.ToggleCard(true);

        //discards toggle

        parameters.tableCards.discards.ToggleCard(true);

        // The discard pile starts at the deck with its back sprite and flies to its initial
        // position over 0.6 s. Its face loads halfway, when the quarter turn and the scale-up to
        // 1.3 end.
        parameters.tableCards.discards.transform.position = parameters.tableCards.deck.transform.position;
        parameters.tableCards.discards.LoadBackSideSprite(CardProperties.GetCardProperties);
        
        //move to initial state
        parameters.tableCards.discards.Move(parameters.tableCards.discards.GetInitialPos(), 0.6f);
        parameters.tableCards.discards.Scale(Vector3.one * 1.3f, 0.3f);
        parameters.tableCards.discards.Rotate(new Vector3(0, 90, 0), false, 0.3f);

        yield return new WaitForSeconds(0.3f);

        parameters.tableCards.discards.LoadCardSprites(CardProperties.GetCardProperties, false);

        parameters.tableCards.discards.Rotate(new Vector3(0, -90, 0), false, 0.3f);
        parameters.tableCards.discards.Scale(parameters.tableCards.discards.GetInitialScale(), 0.3f);

        yield return new WaitForSeconds(0.3f);

        //show toggle

        parameters.tableCards.show.ToggleCard(true);
        
        // The callback runs only after the show card is switched on, once the whole sequence has
        // played.
        callBackMethod?.Invoke();
    }

    /// <summary>
    /// Flips one dealt card over 0.6 s: it grows to 1.5 while turning edge-on, loads its face
    /// sprites at 0.3 s, then turns back and returns to scale 1.
    /// </summary>
    private IEnumerator ShowCardTurnAnimation(Card card)
    {
        card.Rotate(new Vector3(0,90,0), false, 0.3f);
        card.Scale(Vector3.one * 1.5f , 0.3f);

        yield return new WaitForSeconds(0.3f);

        card.LoadCardSprites(CardProperties.GetCardProperties, true);
        card.Rotate(new Vector3(0, -90, 0), false, 0.3f);
        card.Scale(Vector3.one, 0.3f);
    }

    public void AlignCardGroups(CardAlignmentParameters parameters)
    {
        StartCoroutine(WaitAndAlignCards(parameters));
    }

    private IEnumerator WaitAndAlignCards(CardAlignmentParameters parameters)
    {
        List<CardStripScript> usedStrips = new List<CardStripScript>();

        // The card size comes from the first card of the first group that has one, as a group can
        // be empty (a group size of 0 in a result).
        Card firstCard = parameters?.cards?.FirstOrDefault(o => o != null && o.Count > 0)?[0];

        // With nothing to align (no card in any group), the callback still fires with an empty
        // list, so callers always get their continuation.
        if(parameters == null || parameters.cards == null || parameters.cards.Count <= 0 || parameters.cards[0] == null || firstCard == null)
        {
            parameters?.OnAnimationEnded?.Invoke(usedStrips);
            yield break;
        }

        float containerWidth = UtilityScript.GetSizeDelta(parameters.container, parameters.canvas).x;
        float cardWidth = firstCard.GetRectTransform().sizeDelta.x * parameters.canvas.transform.localScale.x * firstCard.transform.localScale.x;
        // Between cards there are numberOfCards - 1 steps, plus two extra steps for each gap
        // between groups. Example: 13 cards in 4 groups give 12 + 6 = 18 steps, and a container
        // 900 wide with a card 90 wide gives a spacing of 810 / 18 = 45.
        float distanceBetweenCards = (containerWidth - cardWidth) / (parameters.numberOfCards - 1 + ((parameters.cards.Count - 1) * 2));
        Vector2 stripSize = UtilityScript.GetSizeDelta(firstCard.GetRectTransform(), parameters.canvas);
        // Ratio of the canvas reference width to screen pixels, passed to each strip to turn
        // screen distances into canvas units.
        float widthFactor = parameters.canvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution.x / Screen.width;

        // Spacing is capped at 3.587% of the screen width. When the cap applies, the row is
        // centred on the container using the capped total width rather than the container width.
        float maxCardSpacing = Screen.width * 0.03587f;

        Vector3 spawnPos = parameters.container.transform.position;
        
        if(distanceBetweenCards > maxCardSpacing)
        {
            distanceBetweenCards = maxCardSpacing;
            float totalWidth = parameters.numberOfCards - 1 + ((parameters.cards.Count - 1) * 2);
            totalWidth = totalWidth * maxCardSpacing;
            spawnPos.x = spawnPos.x - (totalWidth / 2);
        }
        else
        {
            // Uncapped, the first card's centre sits (containerWidth - cardWidth) / 2 left of the
            // container centre, so the row fills the container edge to edge.
            spawnPos.x = spawnPos.x - ((containerWidth - cardWidth) / 2);
        }

        // A running sibling index across all groups, so draw order follows layout order from left
        // to right.
        int index = 0;
        
        for (int i = 0; i < parameters.cards.Count; i++)
        {
            bool isCreated = false;
            // The first card's position in the group, used to place a new strip.
            Vector3 stripPos = spawnPos;
            for (int j = 0; j < parameters.cards[i].Count; j++)
            {
                if (parameters.isDirectChangePos)
                {
                    parameters.cards[i][j].transform.position = spawnPos;
                    parameters.cards[i][j].transform.SetSiblingIndex(index);
                }
                else
                {
                    parameters.cards[i][j].Move(spawnPos, 0.3f);
                    parameters.cards[i][j].transform.SetSiblingIndex(index);
                }
                

                spawnPos.x = spawnPos.x + distanceBetweenCards;
                index++;
            }

            // Two extra steps leave the gap after each group. The step is also added after the
            // last group, but nothing uses it there.
            spawnPos.x = spawnPos.x + (distanceBetweenCards*2);

            //one group ended
            if(parameters.isCreateStrip && parameters.stripsList != null && parameters.cards[i].Count > 0)
            {
                // A strip whose group id matches this group's first card is reused. Matching
                // strips are taken out of stripsList so the cleanup below does not destroy them,
                // and the first one is moved to the group's new place.
                List<CardStripScript> usedStripsList = parameters.stripsList.Where(o => o.GetGroupId() == parameters.cards[i][0].GetGroupId()).ToList();
                parameters.stripsList.RemoveAll(o => o.GetGroupId() == parameters.cards[i][0].GetGroupId());
                
                if (usedStripsList.Count > 0)
                {
                    CardStripScript usedStrip = usedStripsList[0];
                    // groupData is indexed by the group index, so it must line up with cards,
                    // empty groups included.
                    usedStrip.UpdatePos(parameters.cardPoint.groupData[i], true);
                    parameters.stripsList.Remove(usedStrip);
                    usedStrips.Add(usedStrip);
                    isCreated = true;
                }
            }

            // A new strip is made when none was reused, which includes the case where stripsList
            // is null or the group is empty.
            if (parameters.isCreateStrip && !isCreated)
            {
                CardStripScript newStrip = Instantiate(parameters.stripPrefab, parameters.stripLayer).GetComponent<CardStripScript>();
                StripParameters newStripParameter = new StripParameters(parameters.cardPoint.groupData[i], stripSize, widthFactor, parameters.gameInstances,stripPos,distanceBetweenCards);
                newStrip.CreateStrip(newStripParameter);
                usedStrips.Add(newStrip);
                newStrip.gameObject.name = Random.Range(1, 100) + "";
            }
        }

        // Strips left here matched no group in this layout, so they are destroyed.
        if(parameters.stripsList != null)
        {
            for (int i = 0; i < parameters.stripsList.Count; i++)
            {
                if (parameters.stripsList[i] != null)
                {
                    Destroy(parameters.stripsList[i].gameObject);
                }
            }
        }
            

        // The callback fires as soon as the tweens are started, so without isDirectChangePos the
        // cards may still be moving when it runs.
        parameters.OnAnimationEnded?.Invoke(usedStrips);

        yield return new WaitForEndOfFrame();
    }
}
