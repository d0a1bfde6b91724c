/*
 * Serializable containers for a scored hand: a capped total, one GroupData per card group holding
 * its cards, point, label, type and strip colour, and a ResultStatus holding each group's card
 * count plus a result text.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class CardPoint
{
 public int totalCalculatedPoint;
 public List<GroupData> groupData;
 public ResultStatus resultStatus;
}

[System.Serializable]
public class GroupData
{
 public List<Card> cardsList;
 public int point;
 public string groupDesc;
 public CardGroupType cardGroupType;
 public Color stripColor;
}

[System.Serializable]
public class ResultStatus
{
 public int[] groups;
 public string result;

 /// <summary>
 /// Copies each inner list's card count in order, so groups[i] matches cards[i]; result starts
 /// empty until the calculator writes "Win" or "Wrong Show".
 /// </summary>
 public ResultStatus(List<List<Card>> cards)
 {
  groups = new int[cards.Count];
  for (int i = 0; i < groups.Length; i++)
  {
   groups[i] = cards[i].Count; 
  }
  result = "";
 }

 public ResultStatus()
 {
 }
}
