using System;
using System.Collections.Generic;

/// <summary>
/// The hands, meld counts and scores per player key, and the show fields, that SocketMessages
/// parses from JSON.
/// </summary>
[Serializable]
public class PlayerCards
{
    public Dictionary<int, List<CardNode>> PlayerCardHand;
    public Dictionary<int, int> PlayerMeldsHandCount;
    public Dictionary<int, ScoreData> PlayerScoreData;
    public int PlayerIndex;
    public float MillisecondsTaken;
    public bool DisableControlls;
    public int MsgType;
    public string SelectedMelds;
}
