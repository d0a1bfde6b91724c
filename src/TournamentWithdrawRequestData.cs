using System;

/// <summary>
/// Body of the tournament withdraw request.
/// </summary>
[Serializable]
public class TournamentWithdrawRequestData
{
    public string userId;
    public string registerationId;

    public TournamentWithdrawRequestData(string userId, string registerationId)
    {
        this.userId = userId;
        this.registerationId = registerationId;
    }
}
