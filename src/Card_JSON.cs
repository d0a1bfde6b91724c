using System;

/// <summary>
/// A card as CardModel reads it: Type is the suit code 1..4 and Value the rank 1..13.
/// </summary>
[Serializable]
public class Card_JSON
{
    public int Type;
    public int Value;
}
