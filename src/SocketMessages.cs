/*
 * Turns socket payload strings into typed game data, mostly by deserializing JSON with Newtonsoft
 * and copying out the parts the table needs. Message types derive from SocketMessageBase and
 * override Parse. OpenCards and ShowCardResponse map hands to seat indices through
 * CurrentMatchManager, and OpenCards shows the cards five frames later. DiscardedCardData keeps
 * its result in a static list, and several classes are plain payload shapes with no Parse of their
 * own.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class SocketMessageBase
{
    public abstract void Parse(string jsonString);
}

/// <summary>
/// Shape of the nested melds JSON that ShowCardResponse reads from selectedMelds; the list fills
/// only when the field name matches the key cardsinfo.
/// </summary>
[Serializable]
sealed class CardsInfo
{
    public List<CardNode> cardsinfo = new List<CardNode>();
}

public class OpenCards : SocketMessageBase
{
    public Dictionary<int, List<CardNode>> playerCardHand;
    public override void Parse(string jsonString)
    {
        PlayerCards playerCards = JsonConvert.DeserializeObject<PlayerCards>(jsonString);
        playerCardHand = playerCards.PlayerCardHand;
        // Keyed by seat index rather than by the server's player key, and each entry bundles the
        // hand, its meld count and its score.
        Dictionary<int, Tuple<List<CardNode>, int, ScoreData>> handsBySeat = new Dictionary<int, Tuple<List<CardNode>, int, ScoreData>>();
        foreach (KeyValuePair<int, List<CardNode>> kvp in playerCardHand)
        {
            // The seat is resolved from the cards themselves, so if two hands resolve to the same
            // seat, the later one overwrites the earlier.
            int seatIndex = CurrentMatchManager.Instance.FindSeatIndex(kvp.Value);
            int meldCount = 0;
            if (playerCards.PlayerMeldsHandCount != null && playerCards.PlayerMeldsHandCount.ContainsKey(kvp.Key))
            {
                meldCount = playerCards.PlayerMeldsHandCount[kvp.Key];
            }
            // Score data is read with the indexer, unlike meld counts, so PlayerScoreData must
            // hold every player key or a KeyNotFoundException is thrown.
            ScoreData score = playerCards.PlayerScoreData[kvp.Key];
            handsBySeat[seatIndex] = new Tuple<List<CardNode>, int, ScoreData>(kvp.Value, meldCount, score);
        }

        // Parse returns before the cards are shown; ShowCards runs five frames later with the
        // dictionary captured above.
        LoopUpdater.WaitForFrames(5, () =>
        {
            CurrentMatchManager.Instance.ShowCards(handsBySeat);
        });
    }
}

public class ShowCardResponse : SocketMessageBase
{
    public int playerIndex;
    public float millisecondsTaken;
    public bool disableControlls;
    public int msgType;
    public string selectedMelds;
    public List<CardNode> cards = new List<CardNode>();

    public override void Parse(string jsonString)
    {
        // The melds arrive as a JSON string inside this message, so Deserialize parses them in a
        // second pass.
        PlayerCards playerCards = JsonConvert.DeserializeObject<PlayerCards>(jsonString);
        playerIndex = playerCards.PlayerIndex;
        millisecondsTaken = playerCards.MillisecondsTaken;
        disableControlls = playerCards.DisableControlls;
        msgType = playerCards.MsgType;
        selectedMelds = playerCards.SelectedMelds;
        Deserialize(selectedMelds);
    }

    private void Deserialize(string json)
    {
        // Clearing first means a message without melds does not keep cards from an earlier parse.
        cards.Clear();
        // No melds (null or empty) leave the cards empty; GetShowCardsData then gives an empty map.
        if (string.IsNullOrEmpty(json)) return;
        CardsInfo cardsInfo= JsonConvert.DeserializeObject<CardsInfo>(json);
        cards = cardsInfo.cardsinfo;
    }

    public Dictionary<int, Tuple<List<CardNode>, int, ScoreData>> GetShowCardsData()
    {
        Dictionary<int, Tuple<List<CardNode>, int, ScoreData>> handsBySeat = new Dictionary<int, Tuple<List<CardNode>, int, ScoreData>>();

        if (string.IsNullOrEmpty(selectedMelds))
            return handsBySeat;

        if (cards.Count == 0) return handsBySeat;
        // A show carries a single hand, so the result has one entry with meld count 0 and a newly
        // constructed ScoreData.
        Tuple<List<CardNode>, int, ScoreData> entry = new Tuple<List<CardNode>, int, ScoreData>(cards, 0, new ScoreData());
        int seatIndex = CurrentMatchManager.Instance.FindSeatIndex(cards);
        handsBySeat[seatIndex] = entry;
        return handsBySeat;
    }
}

public class PickDiscardCardNode
{
    public CardModel card;
    public Rank rank;
    public Suit suit;
    public int cardId;
    public int previousPlayerIndex;
}

// DISCARDED_CARD_DATA
public class DiscardedCardData : SocketMessageBase
{
    /// <summary>
    /// Static, so each parse replaces the list for every reader, and the list outlives any one
    /// instance.
    /// </summary>
    public static List<PickDiscardCardNode> discardCards;
    public override void Parse(string jsonString)
    {
        discardCards = JsonConvert.DeserializeObject<List<PickDiscardCardNode>>(jsonString);
        // Only a trailing entry with cardId -1 is dropped, so ids [12, 30, -1] become [12, 30],
        // while a -1 earlier in the list stays.
        if (discardCards != null && discardCards.Count > 0 && discardCards[discardCards.Count-1].cardId == -1)
        {

            discardCards.Remove(discardCards[discardCards.Count - 1]);
        }

        
        Debug.Log("discardded cards   discarded  cards " + discardCards);

    }
}

// Game Events 
[Serializable]
public class JokerEvent : SocketMessageBase
{
    public CardModel jokerCard;
    public override void Parse(string jsonString)
    {
    }
}

public class PokerSocketMessage : SocketMessageBase
{
    public int convertedData;
    public override void Parse(string jsonString)
    {
        // The payload must be a bare integer such as 42; on failure TryParse leaves convertedData
        // at 0 and the raw string is logged as an error.
        if (int.TryParse(jsonString, out convertedData))
        {
            Debug.LogFormat("<color=green><socket'<b>{0}</b>'> converted message: {1}</color>", GetType().Name, convertedData);
        }
        else
        {
            Debug.LogErrorFormat("<socket'<b>{0}</b>'> not converted message: {1}", GetType().Name, jsonString);
        }
    }
}
public class ResultMessage
{
    public string message;
    public List<Player> rank;
    public double millisecondsTaken;
}


public class RoundResultMessage
{
    public string message;
    public int roundNo;
    public List<Player> rank;
    public int cancelCount;
    public int winnerType;
    public int packedCount;
    public int secondLastPlayerNo;
    public int packedWinsCount;
    public int pileCount;
    public double millisecondsTaken;
}

public class ReJOinMessage
{
    public int msgType;
    public Dictionary<int, List<CardNode>> playerHand;
}

// ALL_PLAYER_PRIZES
public class AllPlayersPrizes : SocketMessageBase
{
    public List<PlayerPrize> playerPrizes;

    public override void Parse(string data)
    {
    }
}
