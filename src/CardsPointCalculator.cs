/*
 * Scores a hand split into card groups. Each group is converted to card data, valued by
 * UtilityScript and classified by the three private checks, tried in order: pure sequence, impure
 * sequence, set, else invalid. At first only invalid groups add to the total. Later passes also
 * charge sets and impure sequences when the hand lacks a pure sequence or enough sequences. The
 * total is capped at 80, each group gets a label and strip colour from CardProperties, and the
 * result is "Win" only at zero.
 */
using System.Collections.Generic;
using System.Linq;

public static class CardsPointCalculator
{
 public static CardPoint CalculateCardPoint(List<List<Card>> cards, Rank wildJokerRank)
 {
  CardPoint cardPoint = new CardPoint();
  cardPoint.groupData = new List<GroupData>();

  List<List<CardData>> cardDataSets = UtilityScript.GetCardData(cards);

  cardPoint.resultStatus = new ResultStatus(cards);
  for (int i = 0; i < cardPoint.resultStatus.groups.Length; i++)
  {
   cardPoint.resultStatus.groups[i] = cards[i].Count;
  }

  // Sequence units, not cards: each sequence adds Count / 3, so a 7-card pure run adds 2 and a
  // 5-card run adds 1.
  int pureCardCount = 0;
  int impureCardCount = 0;
  // Sum of every group's points whatever its type; it replaces the total when no pure sequence
  // exists.
  int wrongShowPoint = 0;

  //  set points
  for (int i = 0; i < cardDataSets.Count; i++)
  {
   // Computed for every group, valid or not, so later passes and wrongShowPoint can charge valid
   // groups too.
   int points = UtilityScript.CalculateCardPoint(cardDataSets[i], wildJokerRank);
   wrongShowPoint += points;

   GroupData groupInfo = new GroupData();
   groupInfo.cardsList = cards[i];
   // Groups under 3 cards skip classification and are always invalid and charged.
   if (cardDataSets[i].Count >= 3) // if 3 or more cards
   {
    // Pure is tested first, so a jokerless run is never labelled impure; the impure check also
    // rejects any group without a joker.
    if (IsPureSequence(cardDataSets[i]))
    {
     groupInfo.cardGroupType = CardGroupType.PureSequence;
     groupInfo.point = 0;
     pureCardCount += cardDataSets[i].Count / 3;
    }
    else if (IsImpureSequence(cardDataSets[i], wildJokerRank))
    {
     groupInfo.cardGroupType = CardGroupType.ImpureSequence;
     groupInfo.point = 0;
     impureCardCount += cardDataSets[i].Count / 3;
    }
    else if (IsSet(cardDataSets[i], wildJokerRank))
    {
     groupInfo.cardGroupType = CardGroupType.Set;
     groupInfo.point = 0;
    }
    else
    {
     groupInfo.cardGroupType = CardGroupType.Invalid;
     groupInfo.point = points;
     cardPoint.totalCalculatedPoint += points;
    }
   }
   else
   {
    groupInfo.cardGroupType = CardGroupType.Invalid;
    groupInfo.point = points;
    cardPoint.totalCalculatedPoint+=points;
   }

   cardPoint.groupData.Add(groupInfo);
  }

  // Two sequence units are needed, e.g. one pure plus one impure, or a single 6-card pure run (6 /
  // 3 = 2); only then are sets free.
  bool isValidSavedDeclaration = (pureCardCount + impureCardCount) >= 2;
  // Fills in the shown points of groups that count against the hand: sets when a pure run exists
  // without enough sequences, and both sets and impure sequences when no pure run exists.
  for (int i = 0; i < cardPoint.groupData.Count; i++)
  {
   if (pureCardCount > 0)
   {
    if (cardPoint.groupData[i].cardGroupType == CardGroupType.Set && !isValidSavedDeclaration)
    {
     cardPoint.groupData[i].point = UtilityScript.CalculateCardPoint(cardPoint.groupData[i].cardsList, wildJokerRank);
    }
   }
   else if (cardPoint.groupData[i].cardGroupType == CardGroupType.Set || cardPoint.groupData[i].cardGroupType == CardGroupType.ImpureSequence)
   {
    cardPoint.groupData[i].point = UtilityScript.CalculateCardPoint(cardPoint.groupData[i].cardsList, wildJokerRank);
   }
  }

  // With a pure run, only unsupported sets join the invalid groups' points. Without one, every
  // group is charged: group points 10, 0 and 25 give a total of 35.
  if (pureCardCount > 0)
  {
   for (int i = 0; i < cardPoint.groupData.Count; i++)
   {
    if (!isValidSavedDeclaration && cardPoint.groupData[i].cardGroupType == CardGroupType.Set)
    {
     cardPoint.groupData[i].point = UtilityScript.CalculateCardPoint(cardPoint.groupData[i].cardsList, wildJokerRank);
     cardPoint.totalCalculatedPoint += cardPoint.groupData[i].point;
    }
   }
  }
  else
   cardPoint.totalCalculatedPoint = wrongShowPoint;

  // A total of 95 becomes 80.
  if (cardPoint.totalCalculatedPoint > 80)
  {
   cardPoint.totalCalculatedPoint = 80;
  }

  CardProperties.CardStripsColor stripsColor = CardProperties.GetCardProperties.cardStripsColor;
  for (int i = 0; i < cardPoint.groupData.Count; i++)
  {
   // A group made entirely of jokers is labelled "Jokers" in green whatever type it was given.
   if (!UtilityScript.IsAllJokerCards(cardPoint.groupData[i].cardsList, wildJokerRank))
   {
    switch (cardPoint.groupData[i].cardGroupType)
    {
     case CardGroupType.PureSequence:
      cardPoint.groupData[i].groupDesc = "Pure Sequence";
      cardPoint.groupData[i].stripColor = stripsColor.GREEN;
      break;
     case CardGroupType.ImpureSequence:
      // An impure sequence is green only beside a pure run; otherwise it shows its charged point
      // in yellow.
      if (pureCardCount > 0)
      {
       cardPoint.groupData[i].groupDesc = "Sequence";
       cardPoint.groupData[i].stripColor = stripsColor.GREEN;
      }
      else
      {
       cardPoint.groupData[i].groupDesc = "Sequence (" + cardPoint.groupData[i].point.ToString() + ")";
       cardPoint.groupData[i].stripColor = stripsColor.YELLOW;
      }
      break;
     case CardGroupType.Set:
      // A set is blue only when the hand has enough sequences; in every other case it shows its
      // point in yellow.
      if (isValidSavedDeclaration)
      {
       cardPoint.groupData[i].groupDesc = "Set";
       cardPoint.groupData[i].stripColor = stripsColor.BLUE;
      }
      else if (pureCardCount > 0)
      {
       cardPoint.groupData[i].groupDesc = "Set (" + cardPoint.groupData[i].point.ToString() + ")";
       cardPoint.groupData[i].stripColor = stripsColor.YELLOW;
      }
      else
      {
       cardPoint.groupData[i].groupDesc = "Set (" + cardPoint.groupData[i].point.ToString() + ")";
       cardPoint.groupData[i].stripColor = stripsColor.YELLOW;
      }
      break;
     case CardGroupType.Invalid:
      cardPoint.groupData[i].groupDesc = "Invalid (" + cardPoint.groupData[i].point.ToString() + ")";
      cardPoint.groupData[i].stripColor = stripsColor.RED;
      break;
    }
   }
   else
   {
    cardPoint.groupData[i].groupDesc = "Jokers";
    cardPoint.groupData[i].stripColor = stripsColor.GREEN;
   }
  }
  // The outcome depends only on the final total, not on the group types.
  if (cardPoint.totalCalculatedPoint == 0)
   cardPoint.resultStatus.result = "Win";
  else
   cardPoint.resultStatus.result = "Wrong Show";


  return cardPoint;
 }

 /// <summary>
 /// True for 3 or more cards with no printed joker, all of one suit, where each sorted card is the
 /// rank GetNextValidCardRank gives for the card before it.
 /// </summary>
 static bool IsPureSequence(List<CardData> cardsList)
 {
  // Works on a copy, so sorting never reorders the caller's list.
  List<CardData> selectedCards = new List<CardData>(cardsList);

  if (selectedCards.Count < 3 || UtilityScript.IsContainsPrintedJokerCards(selectedCards))
  {
   return false;
  }

  selectedCards = UtilityScript.SortCardList(selectedCards);
  Suit suitToBeChecked = selectedCards[0].suit;

  for (int i = 1; i < selectedCards.Count; i++)
  {
   if (selectedCards[i].suit != suitToBeChecked || UtilityScript.GetNextValidCardRank(selectedCards[i - 1]) != selectedCards[i].rank)
   {
    return false;
   }
  }
  return true;
 }


 /// <summary>
 /// Needs at least one joker. A wild rank of Joker is read as Ace here. Jokers are counted and
 /// removed, and the rest must share one suit. Summed distances between neighbouring sorted cards
 /// may not exceed the joker count: distances 1 and 1 with one joker give 2 &gt; 1, so the group is
 /// rejected.
 /// </summary>
 static bool IsImpureSequence(List<CardData> cardsList, Rank wildJokerRank)
 {
  if (wildJokerRank == Rank.Joker)
   wildJokerRank = Rank.Ace;

  List<CardData> selectedCards = new List<CardData>(cardsList);

  if (selectedCards.Count < 3 || !UtilityScript.IsContainsJokerCard(selectedCards, wildJokerRank))
  {
   return false;
  }

  int jokerCardCounter = (from card in selectedCards where UtilityScript.IsJokerCard(card, wildJokerRank) select card).ToList().Count;
  // remove all joker cards
  selectedCards.RemoveAll(card => UtilityScript.IsJokerCard(card, wildJokerRank));

  selectedCards = UtilityScript.SortCardList(selectedCards);

  // One real card plus jokers can always be laid as a run.
  if (selectedCards.Count <= 1)
   return true;

  int reArrangingJokerFactor = 0;
  Suit suitToBeChecked = selectedCards[0].suit;
  for (int i = 0; i < selectedCards.Count - 1; i++)
  {
   if (selectedCards[i + 1].suit != suitToBeChecked)
   {
    return false;
   }
   else
   {
    reArrangingJokerFactor += UtilityScript.CalculateDistanceBetweenCards(selectedCards[i].rank, selectedCards[i + 1].rank);
   }
  }
  if (reArrangingJokerFactor <= jokerCardCounter)
  {
   return true;
  }
  return false;
 }


 /// <summary>
 /// Printed jokers and wild-rank cards are matched by rank directly here. The rest must all share
 /// one rank with pairwise different suits, and jokers may pad the count up to 3: 8♠ 8♥ plus one
 /// joker gives 2 + 1 = 3, which passes, while 8♠ 8♠ fails on the repeated suit.
 /// </summary>
 static bool IsSet(List<CardData> cardsList, Rank wildJokerRank)
 {
  if (wildJokerRank == Rank.Joker)
   wildJokerRank = Rank.Ace;

  List<CardData> selectedCards = new List<CardData>(cardsList);

  if (selectedCards.Count < 3)
   return false;

  int jokerCardCounter = (from card in selectedCards where card.rank == Rank.Joker || card.rank == wildJokerRank select card).ToList().Count;

  selectedCards.RemoveAll(card => card.rank == Rank.Joker || card.rank == wildJokerRank);

  for (int i = 0; i < selectedCards.Count; i++)
  {
   var cardRank = selectedCards[i].rank;
   var cardSuit = selectedCards[i].suit;
   for (int j = 0; j < selectedCards.Count; j++)
   {
    if (j != i)
    {
     if ((cardRank != selectedCards[j].rank || (cardSuit == selectedCards[j].suit)))
     {
      return false;
     }
    }
   }
  }

  return selectedCards.Count + jokerCardCounter >= 3;
 }
}
