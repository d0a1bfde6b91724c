using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State of one running table. It is handed to the game scene as its first parameter; the scene
/// then fills in its own objects (sceneObject, canvas, gameInstances).
/// </summary>
public class GameData
{
    #region Nested Classes

    /// <summary>
    /// The part of a table that is saved and restored (PlayerPrefs, player progress) to rejoin it.
    /// </summary>
    [Serializable]
    public class SerializableData
    {
        public RoomData roomData;
        public string _socketTableId;
        public bool IsReconnecting;

        public SerializableData()
        {
        }

        public SerializableData(SerializableData data)
        {
            roomData = data.roomData;
            _socketTableId = data._socketTableId;
            IsReconnecting = data.IsReconnecting;
        }
    }

    /// <summary>
    /// The local player's turn timer, shown on the table switcher.
    /// </summary>
    [Serializable]
    public class CountDown
    {
        public int currentCountDown;
        public int maxCountDown;
        public bool isBonusTime;

        public void SetCountDown(int currentCountDown, int maxCountDown, bool isBonusTime)
        {
            this.currentCountDown = currentCountDown;
            this.maxCountDown = maxCountDown;
            this.isBonusTime = isBonusTime;
        }
    }

    #endregion

    #region Fields

    public RoomData roomData;
    public TourData tourData;
    public List<PlayerScript> players = new List<PlayerScript>();
    /// <summary>
    /// A table scene opens shown; HideAllGames and SwitchTable change this.
    /// </summary>
    public bool isTableVisible = true;
    public bool IsReconnecting;
    public int roundNo;
    public Canvas canvas;
    public GameObject sceneObject;
    public GameInstance gameInstances;
    public CountDown countDown = new CountDown();

    private string _socketTableId;

    #endregion

    #region Constructors

    public GameData(RoomData roomData)
    {
        this.roomData = roomData;
    }

    public GameData(RoomData roomData, TourData tourData)
    {
        this.roomData = roomData;
        this.tourData = tourData;
    }

    public GameData(SerializableData data)
    {
        roomData = data.roomData;
        _socketTableId = data._socketTableId;
        IsReconnecting = data.IsReconnecting;
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// The table id given by the game server (or the private room code); null until known.
    /// </summary>
    public string GetSocketTableId()
    {
        return _socketTableId;
    }

    public void SetSocketTableId(string socketTableId)
    {
        _socketTableId = socketTableId;
    }

    public SerializableData GetSerializableData()
    {
        return new SerializableData()
        {
            roomData = roomData,
            _socketTableId = _socketTableId,
            IsReconnecting = IsReconnecting
        };
    }

    #endregion
}
