/*
 * Holds one room's table settings. Setting the gameType string derives the type enum, which
 * decides the room name, the entry amount and whether a winning amount is shown. Setting
 * gameVisible derives the category.
 */
using System;
using UnityEngine;

[Serializable]
public class RoomData
{
    public string roomId;
    public string roomTitle;
    public int orderNo;
    private string _gameType;
    public float gameOrpoint;
    public float adminCommission;
    public int waitingTime;
    public int cardDropTime;
    public int firstDropPoint;
    public int middleDropPoint;
    public GameCategory gameCategory;
    public double bonus;
    public int players;
    public float entryFee;
    public GameMode gameMode;
    public bool isRoomCreator;
    public GameType type;

    /// <summary>
    /// The setter runs LoadValues each time, so type always follows the last non-null string
    /// assigned.
    /// </summary>
    public string gameType
    {
        get { return _gameType; }
        set
        {
            _gameType = value;
            LoadValues();
        }
    }

    /// <summary>
    /// Matching ignores case: any text containing "pri" gives Private, "onl" gives Online, anything
    /// else Both. A null value throws on ToLower. The getter returns the enum's name.
    /// </summary>
    public string gameVisible
    {
        get { return gameCategory + ""; }
        set
        {
            string lowerValue = value.ToLower();
            if (lowerValue.Contains("pri"))
                this.gameCategory = GameCategory.Private;
            else if (lowerValue.Contains("onl"))
                this.gameCategory = GameCategory.Online;
            else
                this.gameCategory = GameCategory.Both;
        }
    }

    public RoomData() { }

    public string GetRoomName()
    {
        switch (type)
        {
            case GameType.Point: return "Point";
            case GameType.Deal: return "Deal " + gameOrpoint;
            case GameType.Pool: return "Pool " + gameOrpoint;
        }
        return "";
    }

    /// <summary>
    /// A null gameType leaves type unchanged. "Deal" is checked before "Pool", and anything
    /// matching neither becomes Point.
    /// </summary>
    public void LoadValues()
    {

        if (_gameType == null) return;
        if (_gameType.Contains("Deal"))
            type = GameType.Deal;
        else if (_gameType.Contains("Pool"))
            type = GameType.Pool;
        else
            type = GameType.Point;
    }

    public float GetPointOrEntry()
    {
        return entryFee;
    }

    /// <summary>
    /// Point rooms scale the fee by 80, so 0.5 gives 40; other types return the fee unchanged.
    /// </summary>
    public float GetEntryAmount()
    {
        return type == GameType.Point ? entryFee * 80 : entryFee;
    }

    /// <summary>
    /// Point rooms show "--". Otherwise the pot is the fee times the player count minus the percent
    /// commission: 100 × 4 = 400, less 10% = 360.
    /// </summary>
    public string GetWinningAmount()
    {
        if (type == GameType.Point) return "--";
        float amount = entryFee * GetPlayersCount();
        return UtilityScript.GetRound(amount - amount * (adminCommission / 100));
    }


    public int GetPlayersCount()
    {
        return players;
    }

    public string GetTableName()
    {
        return roomTitle;
    }

    public RoomData Clone()
    {
        // type is not copied by name here; it is set through the gameType setter.
        return new RoomData()
        {
            roomId = roomId,
            roomTitle = roomTitle,
            orderNo = orderNo,
            gameType = this.gameType,
            gameOrpoint = gameOrpoint,
            adminCommission = adminCommission,
            waitingTime = waitingTime,
            cardDropTime = cardDropTime,
            firstDropPoint = firstDropPoint,
            middleDropPoint = middleDropPoint,
            gameCategory = gameCategory,
            bonus = bonus,
            players = players,
            entryFee = entryFee,
            gameMode = gameMode,
            isRoomCreator = isRoomCreator
        };
    }
}
