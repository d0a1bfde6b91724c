using System;
using System.Collections.Generic;

/// <summary>
/// The local player's card grouping at one socket table, kept so a reconnect can restore it.
/// </summary>
[Serializable]
public class CardGroupingData
{
    /// <summary>
    /// Which group a card is in; cardID is the server's cardIndex of the card.
    /// </summary>
    [Serializable]
    public class CardGroup
    {
        public long cardID;
        public int groupID;
    }

    public string tableId;
    public List<CardGroup> cardGroups = new List<CardGroup>();
}
