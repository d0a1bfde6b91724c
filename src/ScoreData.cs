using System;

/// <summary>
/// A player's score in SocketMessages' JSON.
/// </summary>
[Serializable]
public class ScoreData
{
    public int score;
}
