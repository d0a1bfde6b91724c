using System;

/// <summary>
/// Card rank. The values are fixed by the code's arithmetic: server number n becomes (Rank)(n-2),
/// the pip label is (int)rank+2, King+1 is Ace, and Joker sorts above every real rank.
/// </summary>
[Serializable]
public enum Rank
{
    Two = 0,
    Three = 1,
    Four = 2,
    Five = 3,
    Six = 4,
    Seven = 5,
    Eight = 6,
    Nine = 7,
    Ten = 8,
    Jack = 9,
    Queen = 10,
    King = 11,
    Ace = 12,
    Joker = 13
}
