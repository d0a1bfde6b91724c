using System;

/// <summary>
/// Body of the tournament list request; type is the TournamentType tab.
/// </summary>
[Serializable]
public class TournamentRequestData
{
    public string userId;
    public int type;

    public TournamentRequestData(string userId, int type)
    {
        this.userId = userId;
        this.type = type;
    }
}
