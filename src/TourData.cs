using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Tournament context of one table. The lobby sets tournamentId before taking a seat; the player
/// object and round details from the game socket fill the rest.
/// </summary>
[Serializable]
public class TourData
{
    public string tournamentId;
    public string tournamentTableUserId;
    public string totalRounds;
    public string tournamentRound;
    public string totalGameDeals;
    public string currentDeal;
    /// <summary>
    /// Seconds until the next round starts.
    /// </summary>
    public int nextRoundTime;
    public bool finalRound;
    /// <summary>
    /// The server spells this key "postions".
    /// </summary>
    [JsonProperty("postions")]
    public List<PositionData> positionDataList;
}
