using System;

/// <summary>
/// Body of the tournament details and structure requests, which carry only the tournament id.
/// </summary>
[Serializable]
public class RequestBody<T>
{
    public T tournamentId;

    public RequestBody(T tournamentId)
    {
        this.tournamentId = tournamentId;
    }
}
