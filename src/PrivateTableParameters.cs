/*
 * Serializable screen arguments for the private table screen; a new instance starts on
 * CreateOrJoin.
 */
using UnityEngine;
using static PrivateTableUiManager;

[System.Serializable]
public class PrivateTableParameters
{
    public PrivateTableScreenName screenName;
    public RoomData roomData;
    public bool isRoomCreator;
    public PrivateTableParameters()
    {
        screenName = PrivateTableScreenName.CreateOrJoin;
    }
}
