/*
 * Represents one playing card by suit and rank. It is built either from a server JSON card, whose
 * integer codes pass through the two mapping methods, or from a numeric id, which keeps the
 * default Two of Spades. It can then score itself by rank.
 */
using System;
using UnityEngine;

public class CardModel
{
    /// <summary>
    /// Comes from the attached sprite's Unity instance id, so it stays -1 until SpriteRef is set,
    /// and two cards sharing one sprite report the same index.
    /// </summary>
    public int CardIndex => SpriteRef != null ? SpriteRef.GetInstanceID() : -1;
    public int CardId => _card_id;
    public Sprite CardSprite => SpriteRef;
    public Rank CardRank => Rank ;
    public Suit CardSuit => Suit ;

    /// <summary>
    /// Stays -1 for cards built from JSON, because only the int constructor sets it.
    /// </summary>
    private int _card_id = -1;
    [SerializeField] public Sprite SpriteRef { get; set; }
    [SerializeField] public Suit Suit { get; set; } = Suit.Spade;
    [SerializeField] public Rank Rank { get; set; } = Rank.Two;


    public CardModel(Card_JSON cardJson)
    {
        Suit = GetCardSuitFromJson(cardJson.Type);
        Rank = GetRankFromJson(cardJson.Value);
    }
    public CardModel(int card_id)
    {
        _card_id = card_id;
    }

    /// <summary>
    /// Ace counts as 10 here, not 1, along with Ten and the face cards. Two through Nine score
    /// their face value, so Seven gives 7, and any other Rank value falls through to 0.
    /// </summary>
    public int GetPointValue()
    {
        if (Rank == Rank.Ace || Rank == Rank.King || Rank == Rank.Queen || Rank == Rank.Jack || Rank == Rank.Ten)
        {
            return 10;
        }
        else if (Rank == Rank.Nine)
            return 9;
        else if (Rank == Rank.Eight)
            return 8;
        else if (Rank == Rank.Seven)
            return 7;
        else if (Rank == Rank.Six)
            return 6;
        else if (Rank == Rank.Five)
            return 5;
        else if (Rank == Rank.Four)
            return 4;
        else if (Rank == Rank.Three)
            return 3;
        else if (Rank == Rank.Two)
            return 2;

        return 0;
    }

    /// <summary>
    /// Codes 1 to 4 map to Spade, Heart, Diamond, Club, which is not the Suit enum's declaration
    /// order. Any other code, such as 0 or 5, also yields Spade.
    /// </summary>
    public static Suit GetCardSuitFromJson(int type)
    {
        if (type == 1)
            return Suit.Spade;
        else if (type == 2)
            return Suit.Heart;
        else if (type == 3)
            return Suit.Diamond;
        else if (type == 4)
            return Suit.Club;
        else
            return Suit.Spade;
    }

    /// <summary>
    /// Values 1 to 13 map to Ace through King. Input such as 0 or 14 also gives Ace, so an
    /// out-of-range value cannot be told apart from a real Ace.
    /// </summary>
    public Rank GetRankFromJson(int value)
    {
        if (value == 1)
            return Rank.Ace;
        else if (value == 2)
            return Rank.Two;
        else if (value == 3)
            return Rank.Three;
        else if (value == 4)
            return Rank.Four;
        else if (value == 5)
            return Rank.Five;
        else if (value == 6)
            return Rank.Six;
        else if (value == 7)
            return Rank.Seven;
        else if (value == 8)
            return Rank.Eight;
        else if (value == 9)
            return Rank.Nine;
        else if (value == 10)
            return Rank.Ten;
        else if (value == 11)
            return Rank.Jack;
        else if (value == 12)
            return Rank.Queen;
        else if (value == 13)
            return Rank.King;

        return Rank.Ace;
    }
}

[Serializable]
public class CardException : Exception
{
    public CardException(string message) : base(message)
    {
    }
}
