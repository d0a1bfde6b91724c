using System;

/// <summary>
/// Body of the API token request; userId is "" before login.
/// </summary>
[Serializable]
public class APIToken
{
    public string userId;

    public APIToken(string userId)
    {
        this.userId = userId;
    }
}
