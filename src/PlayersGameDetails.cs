/*
 * Serializable pairing of one player's data with that player's list of card data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PlayersGameDetails
{
    public PlayerData playerData;
    public List<CardData> cardData;
}
