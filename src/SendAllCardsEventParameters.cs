/*
 * Carries a player's card submission: whether it is a declaration, the point count, the cards, the
 * result status and the user and table ids. The constructor copies each argument into its field
 * unchanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Payload of the card submission event, named like the show event's payload.
/// </summary>
[Serializable]
public class SendAllCardsEventParameters
{
    public bool isDeclare;
    public int userPoints;
    public List<ServerCardObject> cards;
    public ResultStatus ResultStatus;
    public string userId;
    public string tableId;

    public SendAllCardsEventParameters(bool isDeclare, int userPoints, List<ServerCardObject> cards, ResultStatus ResultStatus, string userId, string tableId)
    {
        // Each parameter shares its field's name, so the this. prefix is needed; without it the
        // parameter would be assigned to itself.
        this.isDeclare = isDeclare;
        this.userPoints = userPoints;
        this.cards = cards;
        this.ResultStatus = ResultStatus;
        this.userId = userId;
        this.tableId = tableId;
    }
}
