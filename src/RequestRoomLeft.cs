using System;

/// <summary>
/// Payload of the leave-table event.
/// </summary>
[Serializable]
public class RequestRoomLeft
{
    public string tableId;
    public string userId;

    public RequestRoomLeft(string tableId, string userId)
    {
        this.tableId = tableId;
        this.userId = userId;
    }
}
