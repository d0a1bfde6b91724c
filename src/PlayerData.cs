/*
 * Holds one seat's player state: identity, cards, point total, and the drop, block and wrong-show
 * flags. The JsonData constructor builds it from a server player record. UpdateDetails later
 * refreshes the flags, the bonus time and the last round played from a record that uses the same
 * flag keys.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerData
{
    public List<Card> cards;
    public string userName;
    public string displayName;
    public string userId;
    public bool IsFirstDrop;
    public bool IsMiddleDrop;
    public bool IsBlock;
    public bool IsOutOfGame;
    public bool IsWrongShow;
    public int BonusTime;
    public int MaxRoundPlayed;

    public int totalPoints;

    public string profilePictureURL;

    public PlayerData(string userId, string userName, int totalPoints)
    {
        this.userName = userName;
        this.userId = userId;
        this.totalPoints = totalPoints;
    }

    public bool IsDropped()
    {
        return (IsFirstDrop || IsMiddleDrop);
    }

    public void UpdateDetails(JsonData data)
    {
        IsFirstDrop = data["isFirstDrop"].Equals(true);
        IsMiddleDrop = data["isMiddleDrop"].Equals(true);
        IsBlock = data["isBlocked"].Equals(true);
        IsOutOfGame = data["isGameBlock"].Equals(true);
        // isWrongShow is optional; when it is missing or null, the previous value is kept.
        if (data.Keys.Contains("isWrongShow") && data["isWrongShow"] != null)
        {
            IsWrongShow =
                data["isWrongShow"].Equals(true);
        }
        // int.Parse throws if bonusTime or matchRound is not an integer string.
        BonusTime = int.Parse(data["bonusTime"].ToString());
        MaxRoundPlayed = int.Parse(data["matchRound"].ToString());
    }

    public PlayerData()
    {}

    /// <summary>
    /// Reads userId through double.Parse and the "0" format, so a numeric id such as 12345.0
    /// becomes "12345". Bonus time, round and totalPoints are not read here; UpdateDetails supplies
    /// the first two.
    /// </summary>
    public PlayerData(JsonData data)
    {
        //! Initializing playerdata

        // Set userId and userName
        userId = double.Parse(data["userId"].ToString()).ToString("0") ?? "";
        userName = data["userName"].ToString();

        // Set profile picture URL if present
        profilePictureURL = (data.Keys.Contains("profileImage") && data["profileImage"] != null) ? data["profileImage"].ToString() : "";

        // Set drop-related flags
        IsFirstDrop = data["isFirstDrop"].Equals(true);
        IsMiddleDrop = data["isMiddleDrop"].Equals(true);

        // Set game-related flags
        IsBlock = data["isBlocked"].Equals(true);
        IsOutOfGame = data["isGameBlock"].Equals(true);

        // Set the wrong show flag
        if (data.Keys.Contains("isWrongShow") && data["isWrongShow"] != null)
        {
            IsWrongShow = data["isWrongShow"].Equals(true);
        }
    }
}
