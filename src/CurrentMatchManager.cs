using System;
using System.Collections.Generic;

/// <summary>
/// Answers SocketMessages from the running table: a seat is an index into InGameManager's players.
/// </summary>
public class CurrentMatchManager
{
    public static CurrentMatchManager Instance = new CurrentMatchManager();

    /// <summary>
    /// The seat of the first player holding any of the cards (matched by cardIndex), or -1.
    /// </summary>
    public int FindSeatIndex(List<CardNode> cards)
    {
        List<PlayerScript> players = InGameManager.Instance.GetGameData().players;
        return players.FindIndex(player => player.GetPlayerData().cards.Exists(card => cards.Exists(node => node.cardIndex == card.GetCardData().GetServerCardObject().cardIndex)));
    }

    /// <summary>
    /// Shows each seat's score on that player's seat.
    /// </summary>
    public void ShowCards(Dictionary<int, Tuple<List<CardNode>, int, ScoreData>> seats)
    {
        List<PlayerScript> players = InGameManager.Instance.GetGameData().players;
        foreach (KeyValuePair<int, Tuple<List<CardNode>, int, ScoreData>> seat in seats)
        {
            players[seat.Key].GetUiManager().ShowScore(seat.Value.Item3.score.ToString());
        }
    }
}
