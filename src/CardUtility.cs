/*
 * Converts server card JSON into CardData, a rank and suit pair that keeps the raw
 * ServerCardObject it came from. ServerCardObject reads cardIndex, cardTypeValue and cardNumber
 * from JSON; CardData then maps cardNumber to a rank and cardTypeValue to a suit. Both types offer
 * list parsing and Clone. Cards built directly from indices or from a rank and suit carry no
 * server object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LitJson;


[Serializable]
public class CardData
{
    public Suit suit;
    public Rank rank;
    [SerializeField]
    private ServerCardObject _serverCardData;

    /// <summary>
    /// Expects data to be a JSON array; each element becomes a CardData with its own server object.
    /// </summary>
    public static List<CardData> ParseServerObjectList(JsonData data)
    {
        List<CardData> cards = new List<CardData>();
        for (int i = 0; i < data.Count; i++)
        {
            cards.Add(new CardData(new ServerCardObject(data[i])));
        }
        return cards;
    }

    public CardData Clone()
    {
        CardData clonedObj = new CardData();
        clonedObj.rank = rank;
        clonedObj.suit = suit;
        // The server object is cloned too, so the copy shares no objects with the original; a null
        // server object stays null.
        clonedObj.SetServerCardObject(GetServerCardObject()?.Clone());
        return clonedObj;
    }

    public void SetServerCardObject(ServerCardObject serverCard)
    {
        _serverCardData = serverCard;
    }

    public ServerCardObject GetServerCardObject()
    {
        return _serverCardData;
    }

    public CardData(ServerCardObject serverCardData)
    {
        _serverCardData = serverCardData;
        // Throws if serverCardData is null, since its fields are read directly.
        SetCardData(_serverCardData.cardNumber, _serverCardData.cardTypeValue);
    }

    public CardData(JsonData data)
    {
        _serverCardData = new ServerCardObject(data);
        SetCardData(_serverCardData.cardNumber, _serverCardData.cardTypeValue);
    }

    public CardData(int numIndex, int suitIndex)
    {
        SetCardData(numIndex, suitIndex);
    }

    private void SetCardData(int numIndex, int suitIndex)
    {
        // Number 0 or type 5 means joker whatever the other value is. Number 1 is Ace, and other
        // numbers are shifted down by two, so 13 becomes rank value 11. The suit is a direct cast
        // of the type value with no range check.
        if (numIndex == 0 || suitIndex == 5)
        {
            rank = Rank.Joker;
            suit = Suit.Joker;
            return;
        }

        if (numIndex == 1)
        {
            rank = Rank.Ace;
        }
        else
        {
            rank = (Rank)numIndex - 2;
        }

        suit = (Suit)suitIndex;
    }
    public CardData(Rank rank, Suit suit)
    {
        this.rank = rank;
        this.suit = suit;
    }

    public CardData()
    {

    }
}

[Serializable]
public class ServerCardObject
{
    public long cardIndex;
    public int cardTypeValue;
    public int cardNumber;

    public ServerCardObject()
    {

    }
    public ServerCardObject(JsonData data)
    {
        // Each field is parsed from its string form, so a non-numeric value throws rather than
        // defaulting.
        cardIndex = long.Parse(data["cardIndex"].ToString());
        cardTypeValue = int.Parse(data["cardTypeValue"].ToString());
        cardNumber = int.Parse(data["cardNumber"].ToString());
    }

    public static List<ServerCardObject> ParseServerObjectList(JsonData data)
    {
        List<ServerCardObject> cards = new List<ServerCardObject>();
        for (int i = 0; i < data.Count; i++)
        {
            cards.Add(new ServerCardObject(data[i]));
        }
        return cards;
    }

    public ServerCardObject Clone()
    {
        ServerCardObject clonedObj = new ServerCardObject();
        clonedObj.cardIndex = cardIndex;
        clonedObj.cardTypeValue = cardTypeValue;
        clonedObj.cardNumber = cardNumber;
        return clonedObj;
    }

    public bool IsSame(ServerCardObject obj)
    {
        // Equal only when all three fields match; a null argument throws.
        if (cardIndex == obj.cardIndex && cardTypeValue == obj.cardTypeValue && cardNumber == obj.cardNumber)
        {
            return true;
        }

        return false;
    }
}
