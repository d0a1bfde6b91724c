using System;

/// <summary>
/// Body of the tournament join and waitlist requests.
/// </summary>
[Serializable]
public class TournamentJoin
{
    public string userId;
    public string userName;
    public int tournamentId;

    public TournamentJoin(string userId, string userName, int tournamentId)
    {
        this.userId = userId;
        this.userName = userName;
        this.tournamentId = tournamentId;
    }
}
