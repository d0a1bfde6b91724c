/*
 * Static extension helpers for a card game client: ranking and grouping cards, counting points
 * with wild jokers, rotating player lists, sizing UI rects, formatting numbers, dates and timers,
 * and reading JSON, URLs and cached images. The group ids stored on each Card are the state most
 * methods share. MakeDefaultGroup or AssignGroupIDs set them, GetAllGroups, GetGroupsById,
 * GetGroupIdAt and SortInGroupOrder read them, and SwapGroupOrder exchanges them. IsJokerCard,
 * which turns a Joker wild rank into Ace, underlies the point and joker checks. LoadURLs downloads
 * a texture and writes it as PNG to the path that GetCacheFilePath builds from GetFilenameFromURL.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class UtilityScript
{
	public const string Empty = "";

	/// <summary>
	/// Searches the parent and all its descendants, inactive ones included, and returns the first
	/// object whose name matches exactly in the order GetComponentsInChildren returns them; the
	/// parent itself is checked too. Returns null when nothing matches.
	/// </summary>
	public static GameObject FindObject(this GameObject parent, string name)
	{
		foreach (var trs in parent.GetComponentsInChildren<Transform>(true))
		{
			if (trs.name == name) { return trs.gameObject; }
		}
		return null;
	}
	/// <summary>
	/// Orders the cards by rank, then moves every ace to the front when fewer of the six ranks
	/// counting up from Two are absent than of the six counting down from King. A hand missing two
	/// low ranks and five high ones therefore gets its aces first. A tie keeps plain rank order.
	/// </summary>
	public static List<CardData> SortCardList(this List<CardData> cardData)
	{
		List<CardData> sortedList = new List<CardData>();
		sortedList = cardData.OrderBy(o => o.rank).ToList();

		int missingLowRanks = 0;
		int missingHighRanks = 0;

		Rank cardIndex = Rank.Two;
		for (int i = 0; i < 6; i++)
		{
			if (!cardData.IsNumberExist(cardIndex))
			{
				missingLowRanks++;
			}
			cardIndex++;
		}

		cardIndex = Rank.King;
		for (int i = 0; i < 6; i++)
		{
			if (!cardData.IsNumberExist(cardIndex))
			{
				missingHighRanks++;
			}
			cardIndex--;
		}

		if (missingLowRanks < missingHighRanks)
		{
			// The aces keep their sorted relative order, and the remaining cards follow them in
			// rank order.
			List<CardData> sortedAceList = new List<CardData>(sortedList.Where(c => c.rank == Rank.Ace).ToList());
			sortedList.RemoveAll(c => (c.rank == Rank.Ace));
			sortedAceList.AddRange(sortedList);
			return sortedAceList;
		}
		else
		{
			return sortedList;
		}
	}

	/// <summary>
	/// Gives each card the group id of the first earlier card with the same suit, or else the next
	/// new id starting from 1, so ids follow the order in which suits first appear. Suits A, B, A,
	/// C get ids 1, 2, 1, 3. The list is changed in place.
	/// </summary>
	public static void MakeDefaultGroup(this List<Card> cards)
	{
		int groupId = 1;
		for (int i = 0; i < cards.Count; i++)
		{
			Suit suit = cards[i].GetCardData().suit;
			bool isSuitSeen = false;
			for (int j = 0; j < i; j++)
			{
				if (suit == cards[j].GetCardData().suit)
				{
					cards[i].SetGroupId(cards[j].GetGroupId());
					isSuitSeen = true;
					break;
				}
			}
			if (!isSuitSeen)
			{
				cards[i].SetGroupId(groupId);
				groupId++;
			}
		}
	}
	/// <summary>
	/// Returns the players rotated so that the entry whose userId is myPlayerId comes first,
	/// keeping the cyclic order. [A, B, C, D] with C as myPlayerId gives [C, D, A, B]. Only the
	/// first match is used, and the result is empty when no entry matches.
	/// </summary>
	public static List<PlayersGameDetails> SortPlayerList(this List<PlayersGameDetails> playerGameDetails, string myPlayerId)
	{
		int ln = playerGameDetails.Count;
		List<PlayersGameDetails> sortedList = new List<PlayersGameDetails>();
		for (int i = 0; i < ln; i++)
		{
			if (playerGameDetails[i].playerData.userId == myPlayerId)
			{
				int index = i;
				for (int j = 0; j < ln; j++)
				{
					sortedList.Add(playerGameDetails[index]);
					index++;
					// Wraps back to the start after the last entry, so every entry is added
					// exactly once.
					if (index >= ln) { index = 0; }
				}

				break;
			}
		}
		return sortedList;
	}


	/// <summary>
	/// Same rotation as the PlayersGameDetails overload, matching on userId directly; the result is
	/// empty when myPlayerId is absent.
	/// </summary>
	public static List<PlayerData> SortPlayerList(this List<PlayerData> playerDataList, string myPlayerId)
	{
		int ln = playerDataList.Count;
		List<PlayerData> sortedList = new List<PlayerData>();
		for (int i = 0; i < ln; i++)
		{
			if (playerDataList[i].userId == myPlayerId)
			{
				int index = i;
				for (int j = 0; j < ln; j++)
				{
					sortedList.Add(playerDataList[index]);
					index++;
					if (index >= ln) { index = 0; }
				}

				break;
			}
		}
		return sortedList;
	}


	/// <summary>
	/// Rotates toss entries the same way so the matching player's toss comes first; the result is
	/// empty when no userId matches.
	/// </summary>
	public static List<TossData> SortTossList(this List<TossData> tossList, string myPlayerId)
	{
		int ln = tossList.Count;
		List<TossData> sortedList = new List<TossData>();
		for (int i = 0; i < ln; i++)
		{
			if (tossList[i].userId == myPlayerId)
			{
				int index = i;
				for (int j = 0; j < ln; j++)
				{
					sortedList.Add(tossList[index]);
					index++;
					if (index >= ln) { index = 0; }
				}

				break;
			}
		}
		return sortedList;
	}

	/// <summary>
	/// A null list is treated as holding no cards.
	/// </summary>
	public static bool IsNumberExist(this List<CardData> cardsList, Rank rank)
	{
		if (cardsList == null)
			return false;
		return cardsList.Where(c => c.rank == rank).ToList().Count > 0;
	}
	/// <summary>
	/// Ace wraps round to Two. Any other rank advances by one enum step, clamped so the result
	/// never exceeds Ace's value.
	/// </summary>
	public static Rank GetNextValidCardRank(this CardData cardData)
	{
		if (cardData.rank == Rank.Ace)
			return Rank.Two;
		int rank = (int)cardData.rank;
		rank++;
		if (rank > (int)Rank.Ace)
			rank = (int)Rank.Ace;
		return (Rank)rank;
	}

	/// <summary>
	/// Looks only for printed jokers, by rank or by suit; the wild rank is not considered.
	/// </summary>
	public static bool IsContainsPrintedJokerCards(this List<CardData> cardData)
	{
		for (int i = 0; i < cardData.Count; i++)
		{
			if (cardData[i].rank == Rank.Joker || cardData[i].suit == Suit.Joker)
				return true;
		}
		return false;
	}
	/// <summary>
	/// True as soon as one card is a printed or wild joker under IsJokerCard; false for an empty
	/// list.
	/// </summary>
	public static bool IsContainsJokerCard(this List<CardData> cardData, Rank wildJoker)
	{
		for (int i = 0; i < cardData.Count; i++)
		{
			if (IsJokerCard(cardData[i], wildJoker))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Sums the points of every card that is not a joker under IsJokerCard. Each card scores its
	/// rank's enum value plus two, capped at MAXIMUM_POINT_FOR_SINGLE_CARD, so a rank with enum
	/// value 3 scores 5 unless the cap is lower.
	/// </summary>
	public static int CalculateCardPoint(this List<Card> cardsList, Rank wildJoker)
	{
		int point = 0;
		for (int i = 0; i < cardsList.Count; i++)
		{
			if (!IsJokerCard(cardsList[i].GetCardData(), wildJoker))
			{
				int cardPoint = (int)cardsList[i].GetCardData().rank + 2;
				if (cardPoint > GameConstants.GamePlay.MAXIMUM_POINT_FOR_SINGLE_CARD)
				{
					cardPoint = GameConstants.GamePlay.MAXIMUM_POINT_FOR_SINGLE_CARD;
				}
				point += cardPoint;
			}
		}
		return point;
	}

	/// <summary>
	/// Same scoring as the Card overload, applied directly to CardData.
	/// </summary>
	public static int CalculateCardPoint(this List<CardData> cardsList, Rank wildJoker)
	{
		int point = 0;
		for (int i = 0; i < cardsList.Count; i++)
		{
			if (!IsJokerCard(cardsList[i], wildJoker))
			{
				int cardPoint = (int)cardsList[i].rank + 2;
				if (cardPoint > GameConstants.GamePlay.MAXIMUM_POINT_FOR_SINGLE_CARD)
				{
					cardPoint = GameConstants.GamePlay.MAXIMUM_POINT_FOR_SINGLE_CARD;
				}
				point += cardPoint;
			}
		}
		return point;
	}
	/// <summary>
	/// A card is a joker when it is printed as one, by rank or suit, or when it carries the wild
	/// rank. When the wild rank is itself Joker, Ace becomes the wild rank instead. A null card is
	/// never a joker.
	/// </summary>
	public static bool IsJokerCard(this CardData card, Rank wildJoker)
	{
		if (wildJoker == Rank.Joker)
		{
			wildJoker = Rank.Ace;
		}
		if (card != null)
		{
			if (card.rank == Rank.Joker || card.suit == Suit.Joker || card.rank == wildJoker)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Unlike IsJokerCard, this does not check the Joker rank or suit; only a card of the wild rank
	/// matches, after the same Joker-to-Ace swap.
	/// </summary>
	public static bool IsWildJoker(this CardData card, Rank wildJoker)
	{
		if (wildJoker == Rank.Joker)
		{
			wildJoker = Rank.Ace;
		}
		if (card != null)
		{
			if (card.rank == wildJoker)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts the ranks lying strictly between two cards by enum value, so values 3 and 7 give 3 in
	/// either order. Equal ranks return 13 and any Joker returns 0. When one card is an Ace, the
	/// result is the smaller of two numbers: Ace's value minus the other card's value minus one,
	/// and the other card's own enum value.
	/// </summary>
	public static int CalculateDistanceBetweenCards(Rank firstCard, Rank secondCard)
	{
		if (firstCard == secondCard)
			return 13;

		if (firstCard == Rank.Joker || secondCard == Rank.Joker)
			return 0;

		if (firstCard == Rank.Ace || secondCard == Rank.Ace)
		{
			int value;
			if (firstCard == Rank.Ace)
			{

				value = (int)firstCard - (int)secondCard - 1;
				return value < (int)secondCard ? value : ((int)secondCard);
			}
			else
			{
				value = (int)secondCard - (int)firstCard - 1;
				return value < (int)firstCard ? value : ((int)firstCard);
			}
		}
		else
		{
			if ((int)firstCard > (int)secondCard)
			{
				return (int)firstCard - (int)secondCard - 1;
			}
			else
			{
				return (int)secondCard - (int)firstCard - 1;
			}
		}
	}

	/// <summary>
	/// Buckets cards by group id in ascending id order. OrderBy is stable, so cards inside a bucket
	/// keep their order from userCards. Each bucket is identified by the id of its first card.
	/// </summary>
	public static List<List<Card>> GetAllGroups(this List<Card> userCards)
	{
		List<Card> sortedList = userCards.OrderBy(o => o.GetGroupId()).ToList();
		List<List<Card>> groups = new List<List<Card>>();

		for (int i = 0; i < sortedList.Count; i++)
		{
			bool isGroupFound = false;
			for (int j = 0; j < groups.Count; j++)
			{
				if (sortedList[i].GetGroupId() == groups[j][0].GetGroupId())
				{
					groups[j].Add(sortedList[i]);
					isGroupFound = true;
					break;
				}
			}
			if (!isGroupFound)
			{
				groups.Add(new List<Card>());
				groups[groups.Count - 1].Add(sortedList[i]);
			}
		}
		return groups;
	}

	/// <summary>
	/// Maps each group to its CardData list and keeps the grouping.
	/// </summary>
	public static List<List<CardData>> GetCardData(this List<List<Card>> cards)
	{
		List<List<CardData>> cardData = new List<List<CardData>>();

		for (int i = 0; i < cards.Count; i++)
		{
			cardData.Add(cards[i].GetCardData());
		}
		return cardData;
	}

	/// <summary>
	/// Collects the CardData of each card in list order.
	/// </summary>
	public static List<CardData> GetCardData(this List<Card> cards)
	{
		List<CardData> cardData = new List<CardData>();

		for (int i = 0; i < cards.Count; i++)
		{
			cardData.Add(cards[i].GetCardData());
		}
		return cardData;
	}

	/// <summary>
	/// Multiplies the rect's own size by the canvas's local scale and by the rect's local scale;
	/// the scales of any parents in between are not applied. Width 100 with canvas scale 0.5 and
	/// rect scale 2 gives 100.
	/// </summary>
	public static Vector2 GetSizeDelta(this RectTransform rect, Canvas canvas)
	{
		Vector2 size = new Vector2(rect.rect.width, rect.rect.height);
		size.x *= canvas.transform.localScale.x * rect.localScale.x;
		size.y *= canvas.transform.localScale.y * rect.localScale.y;
		return size;
	}
	public static Vector2 GetSize(this RectTransform rect)
	{
		return new Vector2(rect.rect.width, rect.rect.height);
	}

	public static ScreenParameters CreateParameterObject(this object[] dataToPass, GameInstance gameInstances = null)
	{
		return new ScreenParameters(dataToPass, gameInstances);
	}

	/// <summary>
	/// An alpha outside 0 to 1 is ignored rather than clamped, and the colour is returned
	/// unchanged. Color is a struct, so the caller's value is never modified.
	/// </summary>
	public static Color ChangeAlpha(this Color color, float alpha)
	{
		if (alpha >= 0 && alpha <= 1)
		{
			color = new Color(color.r, color.g, color.b, alpha);
		}
		return color;
	}

	/// <summary>
	/// Formats with two decimals and drops the fraction only when it is zero: 3f gives "3" and 2.5f
	/// gives "2.50". When the current culture's decimal separator is not '.', nothing is split and
	/// the formatted text is returned as it is.
	/// </summary>
	public static string GetRound(this float value)
	{
		string str = value.ToString("0.00");
		string[] strArr = str.Split('.');
		if (strArr.Length > 1)
		{
			if (strArr[1] == "00" || strArr[1] == "0")
			{
				return strArr[0];
			}
			else
			{
				return strArr[0] + "." + strArr[1];
			}
		}
		return str;
	}

	/// <summary>
	/// A formatted value containing ".00" is replaced by the value truncated to int, so 5.0 gives
	/// "5". Otherwise the two-decimal text is kept, and 2.5 gives "2.50".
	/// </summary>
	public static string GetRound(this double value)
	{
		string str = value.ToString("0.00");
		if (str.Contains(".00"))
		{
			return ((int)value).ToString();
		}
		else
		{
			return str;
		}
	}

	/// <summary>
	/// Returns null when the object is null or has no ParametersHolder.
	/// </summary>
	public static ScreenParameters GetParameters(this GameObject gameObject)
	{
		if (gameObject != null)
		{
			ParametersHolder parametersHolder = gameObject.GetComponent<ParametersHolder>();
			if (parametersHolder != null)
			{
				return parametersHolder.GetParameters();
			}
		}
		return null;
	}

	/// <summary>
	/// An index outside the list gives an empty string rather than an exception.
	/// </summary>
	public static string GetUserWhosTurn(this List<string> playerOrderList, int index)
	{
		if (index >= 0 && index < playerOrderList.Count)
		{
			return playerOrderList[index];
		}
		return "";
	}

	public static List<ServerCardObject> GetServerCardList(this List<Card> cards)
	{
		List<ServerCardObject> cardList = new List<ServerCardObject>();
		for (int i = 0; i < cards.Count; i++)
		{
			cardList.Add(cards[i].GetCardData().GetServerCardObject());
		}
		return cardList;
	}

	/// <summary>
	/// Records the size of each group in order; MakeGroup takes an array of the same shape.
	/// </summary>
	public static int[] GetGroupCount(this List<List<Card>> cards)
	{
		int[] groupCount = new int[cards.Count];

		for (int i = 0; i < groupCount.Length; i++)
		{
			groupCount[i] = cards[i].Count;
		}
		return groupCount;
	}

	/// <summary>
	/// Cuts userCards into consecutive runs whose lengths come from groupingData. Counts larger
	/// than the cards left give shorter or empty groups, and any cards past the total are dropped.
	/// Counts [3, 2] over four cards give [c0, c1, c2] and [c3].
	/// </summary>
	public static List<List<Card>> MakeGroup(this List<Card> userCards, int[] groupingData)
	{
		List<List<Card>> userCardsGroups = new List<List<Card>>();
		int counter = 0;
		for (int i = 0; i < groupingData.Length; i++)
		{
			List<Card> cards = new List<Card>();
			for (int j = 0; j < groupingData[i]; j++)
			{
				if (counter < userCards.Count)
				{
					cards.Add(userCards[counter]);
				}
				counter++;
			}
			userCardsGroups.Add(cards);
		}
		return userCardsGroups;
	}

	/// <summary>
	/// Finds the nearest group id below groupId (left) or above it (right) among the cards. When
	/// there is none, the sentinel -1000 or 1000 is returned, so callers must read those values as
	/// no neighbour, and real ids must lie strictly between them.
	/// </summary>
	public static int GetGroupIdAt(this List<Card> cards, int groupId, bool isLeftSide)
	{
		int requiredGroupid = 0;

		if (isLeftSide)
		{
			requiredGroupid = -1000;
			for (int i = 0; i < cards.Count; i++)
			{
				if (cards[i].GetGroupId() < groupId && cards[i].GetGroupId() > requiredGroupid)
				{
					requiredGroupid = cards[i].GetGroupId();
				}
			}
		}
		else
		{
			requiredGroupid = 1000;
			for (int i = 0; i < cards.Count; i++)
			{
				if (cards[i].GetGroupId() > groupId && cards[i].GetGroupId() < requiredGroupid)
				{
					requiredGroupid = cards[i].GetGroupId();
				}
			}
		}

		return requiredGroupid;
	}

	/// <summary>
	/// Exchanges the ids of two groups and hands each strip the cards that belonged to its group
	/// before the swap. Both lookups run before any id changes, because relabelling first would
	/// make the second lookup also pick up the cards just moved.
	/// </summary>
	public static void SwapGroupOrder(this List<Card> cards, int firstGroupId, int secondGroupId, CardStripScript firstStrip, CardStripScript secondStrip)
	{
		List<Card> firstStripCards = cards.GetGroupsById(firstGroupId);
		List<Card> secondStripCards = cards.GetGroupsById(secondGroupId);

		for (int i = 0; i < firstStripCards.Count; i++)
		{
			firstStripCards[i].SetGroupId(secondGroupId);
		}
		for (int i = 0; i < secondStripCards.Count; i++)
		{
			secondStripCards[i].SetGroupId(firstGroupId);
		}

		firstStrip.UpdateCards(firstStripCards);
		secondStrip.UpdateCards(secondStripCards);
	}

	/// <summary>
	/// Returns all cards with the given id in list order, or an empty list when none match.
	/// </summary>
	public static List<Card> GetGroupsById(this List<Card> cards, int groupId)
	{
		List<Card> groups = new List<Card>();
		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].GetGroupId() == groupId)
			{
				groups.Add(cards[i]);
			}
		}
		return groups;
	}

	/// <summary>
	/// Places each rect's corner at its transform's world position and halves the first rect's
	/// width and height before testing overlap, so the first rect must reach further into the
	/// second to count.
	/// </summary>
	public static bool IsOverlapping(this RectTransform rectTransform1, RectTransform rectTransform2)
	{
		float ratio = 0.5f;
		Rect rect = rectTransform1.rect;
		Rect rect2 = rectTransform2.rect;
		rect.position = rectTransform1.position;
		rect2.position = rectTransform2.position;
		rect.width = rect.width *= ratio;
		rect.height = rect.height *= ratio;
		return rect.Overlaps(rect2);
	}

	/// <summary>
	/// Stable sort by group id, so cards within a group keep their current order.
	/// </summary>
	public static List<Card> SortInGroupOrder(this List<Card> cards)
	{
		return cards.OrderBy(o => o.GetGroupId()).ToList();
	}

	/// <summary>
	/// Pairs each server card with at most one matching user card and removes both. User cards the
	/// server lacks end up in additionalCards, and server cards the user lacks end up in
	/// missingCards. User [A, A, K] against server [A, Q] gives additional [A, K] and missing [Q].
	/// userCards is copied first, but serverCards itself is reduced in place and becomes
	/// missingCards.
	/// </summary>
	public static CardComparisonResult CompareCards(this List<Card> userCards, List<ServerCardObject> serverCards)
	{
		CardComparisonResult result = new CardComparisonResult();
		List<Card> additionalCards = new List<Card>(userCards);

		for (int i = 0; i < serverCards.Count; i++)
		{
			for (int j = 0; j < additionalCards.Count; j++)
			{
				if (serverCards[i].IsSame(additionalCards[j].GetCardData().GetServerCardObject()))
				{
					additionalCards.RemoveAt(j);
					serverCards.RemoveAt(i);
					// Steps back so that the element shifted into slot i by the removal is checked
					// next.
					i--;
					break;
				}
			}
		}

		result.additionalCards = additionalCards;
		result.missingCards = serverCards;
		result.isAllCardValid = result.additionalCards.Count == 0 && result.missingCards.Count == 0;
		return result;
	}

	/// <summary>
	/// Parses the text and serializes it again, which indents the JSON by default. Invalid input
	/// throws from JToken.Parse.
	/// </summary>
	public static string ConvertToJsonString(this string str)
	{
		return JToken.Parse(str).ToString();
	}

	/// <summary>
	/// True when a T is attached to the component; componentType is assigned either way.
	/// </summary>
	public static bool TryGetComponent<T>(this Component component, out T componentType)
	{
		componentType = component.GetComponent<T>();
		return componentType != null;
	}

	/// <summary>
	/// Splits on '&amp;' and then on '=' without decoding, and only when an '&amp;' is present, so
	/// a single pair yields an empty dictionary. Any text before the first key stays part of it:
	/// "x?a=1&amp;b=2" gives the keys "x?a" and "b". A repeated key throws from Dictionary.Add.
	/// </summary>
	public static Dictionary<string, string> GetAllParamsInResponse(this string url)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		if (url.Contains("&"))
		{
			string[] components = url.Split('&');
			foreach (string str in components)
			{
				string[] keyValue = str.Split('=');
				if (keyValue.Length > 1)
				{
					dictionary.Add(keyValue[0], keyValue[1]);
				}
			}
		}
		return dictionary;
	}
	/// <summary>
	/// new Uri needs an absolute URL. A missing key gives an empty string instead of null.
	/// </summary>
	public static string GetParamFromURL(this string url, string paramKey)
	{
		string requiredParam = System.Web.HttpUtility.ParseQueryString(new Uri(url).Query).Get(paramKey);
		requiredParam = requiredParam == null ? "" : requiredParam;
		return requiredParam;
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// True for an empty list, since no card fails the joker test.
	/// </summary>
	public static bool IsAllJokerCards(this List<Card> cards, Rank wildJoker)
	{
		for (int i = 0; i < cards.Count; i++)
		{
			if (!IsJokerCard(cards[i].GetCardData(), wildJoker))
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Stretches and centres rectTransform over the cards, and returns early on null or empty
	/// input. The horizontal span between the outermost card target positions is in screen units,
	/// so it is scaled by the reference width over Screen.width before use.
	/// </summary>
	public static void MatchSizeToCard(this RectTransform rectTransform, List<Card> cards, Canvas canvas)
	{
		if (cards == null || rectTransform == null || canvas == null || cards.Count <= 0 || cards[0] == null)
		{
			return;
		}

		Vector3[] posVal = GetLeftAndRightSideCardInList(cards);
		float width = posVal[1].x - posVal[0].x;

		Vector2 cardSize = GetSizeDelta(cards[0].GetRectTransform(), canvas);

		Vector3 pos = posVal[0];
		pos.x += width / 2;

		float ratio;

		// A span of 200 with reference width 1080 on a 540-wide screen gives ratio 2 and width
		// 400, which becomes 448 plus half a card width.
		ratio = canvas.GetComponent<CanvasScaler>().referenceResolution.x / Screen.width;
		width *= ratio;

		// The height starts from the first card's sizeDelta and grows by 30% of its canvas-scaled
		// height. The rect is centred between the outer cards and lowered by one unit.
		Vector2 size = cards[0].GetRectTransform().sizeDelta;
		size.x = width * 1.12f;
		size.x += cardSize.x * 0.5f;
		size.y += cardSize.y * 0.3f;
		pos.y += -1;
		rectTransform.sizeDelta = size;
		rectTransform.position = pos;
	}

	/// <summary>
	/// Returns the target positions of the cards with the smallest and largest x. For a single card
	/// both are that card's position; for an empty list both are zero vectors.
	/// </summary>
	public static Vector3[] GetLeftAndRightSideCardInList(this List<Card> cardsList)
	{
		if (cardsList.Count == 1)
		{
			return new Vector3[2] { cardsList[0].GetTargetPos(), cardsList[0].GetTargetPos() };
		}
		if (cardsList.Count >= 2)
		{
			Vector3[] pos = new Vector3[2];
			// Starts at Screen.width, so a card at or to the right of that x never becomes the
			// left edge, and pos[0] stays zero if every card is there.
			float minX = Screen.width;
			// The largest x seen so far. It starts at 0, so cards at negative x never become the
			// right edge.
			float maxX = 0;
			for (int i = 0; i < cardsList.Count; i++)
			{
				Vector3 cardPos = cardsList[i].GetTargetPos();
				if (cardPos.x < minX)
				{
					minX = cardPos.x;
					pos[0] = cardPos;
				}
				if (cardPos.x > maxX)
				{
					maxX = cardPos.x;
					pos[1] = cardPos;
				}
			}
			return pos;
		}
		return new Vector3[2] { Vector3.zero, Vector3.zero };
	}
	/// <summary>
	/// Reads the first array in data and returns the largest matchRound among its entries, parsed
	/// as int, or -100 when the array is empty.
	/// </summary>
	public static int GetRoundNo(this JsonData data)
	{
		int highestRound = -100;
		for (int i = 0; i < data[0].Count; i++)
		{
			int round = int.Parse(data[0][i]["matchRound"].ToString());
			if (round > highestRound)
			{
				highestRound = round;
			}
		}
		return highestRound;
	}

	/// <summary>
	/// True when any entry of the first array has isStart equal to the boolean true.
	/// </summary>
	public static bool IsMatchStarted(this JsonData data)
	{
		for (int i = 0; i < data[0].Count; i++)
		{
			if (data[0][i]["isStart"].Equals((JsonData)true))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a JSON object holding the current Unix time, rounded to whole milliseconds and
	/// written as text, together with the endpoint, then encrypts it with RSAEncryptionHandller.
	/// </summary>
	public static string GetCaptchaForAPI(string apiEndPoint)
	{
		DateTime utcBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		double timestamp = (DateTime.UtcNow - utcBase).TotalSeconds;
		timestamp = timestamp * 1000;

		return RSAEncryptionHandller.Encrypt(JsonConvert.SerializeObject(new { timestamp = timestamp.ToString("0"), endpoint = apiEndPoint }));
	}

	/// <summary>
	/// Parse yields an Unspecified kind for strings without an offset, and ToLocalTime treats those
	/// as UTC. Strings with an offset are already local after parsing.
	/// </summary>
	public static DateTime GetUTCToLocalTime(string utcString)
	{
		return DateTime.Parse(utcString).ToLocalTime();
	}

	/// <summary>
	/// Whole seconds of the span, days included; the milliseconds are dropped.
	/// </summary>
	public static float GetTotalTime(TimeSpan ts)
	{
		// One day, 2 hours, 3 minutes and 4.9 seconds give 93784.
		return ((ts.Days * 86400) + (ts.Hours * 3600) + (ts.Minutes * 60) + ts.Seconds);
	}

	/// <summary>
	/// An empty string passes. char.IsDigit also accepts decimal digits from other scripts.
	/// </summary>
	public static bool IsContainsDigitOnly(this string str)
	{
		for (int i = 0; i < str.Length; i++)
		{
			if (!char.IsDigit(str[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns three-letter English abbreviations; any other value gives an empty string.
	/// </summary>
	public static string GetDayName(this DayOfWeek dayOfWeek)
	{
		switch (dayOfWeek)
		{
			case DayOfWeek.Sunday:
				return "Sun";
			case DayOfWeek.Monday:
				return "Mon";
			case DayOfWeek.Tuesday:
				return "Tue";
			case DayOfWeek.Wednesday:
				return "Wed";
			case DayOfWeek.Thursday:
				return "Thu";
			case DayOfWeek.Friday:
				return "Fri";
			case DayOfWeek.Saturday:
				return "Sat";
			default:
				return "";
		}
	}

	/// <summary>
	/// monthIndex is 1-based, as in DateTime.Month. Values outside 1 to 12 give an empty string.
	/// </summary>
	public static string GetMonthName(this int monthIndex)
	{
		switch (monthIndex)
		{
			case 1:
				return "Jan";
			case 2:
				return "Feb";
			case 3:
				return "Mar";
			case 4:
				return "Apr";
			case 5:
				return "May";
			case 6:
				return "Jun";
			case 7:
				return "Jul";
			case 8:
				return "Aug";
			case 9:
				return "Sep";
			case 10:
				return "Oct";
			case 11:
				return "Nov";
			case 12:
				return "Dec";
			default:
				return "";
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount and the indices stay stable
	/// during the loop, and the children remain until then.
	/// </summary>
	public static void EmptyContainer(this Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Prefixes the rupee sign to the amount, formatted with two decimals unless format says
	/// otherwise.
	/// </summary>
	public static string ConvertToAmountPre(this float amount, string format = "0.00")
	{
		return "₹" + amount.ToString(format);
	}

	/// <summary>
	/// Wraps the text in a Unity rich-text color tag; colorCode is inserted as given.
	/// </summary>
	public static string ApplyRichTextColor(this string str, string colorCode)
	{
		return ("<color=" + colorCode + ">" + str + "</color>");
	}

	/// <summary>
	/// A tens digit of 1 forces "th", so 11, 12, 13 and 112 all get it, while 22 gives "22nd".
	/// Negative numbers always get "th", because their remainders are never positive.
	/// </summary>
	public static string Ordinal(int number)
	{
		string suffix = string.Empty;

		int ones = number % 10;
		int tens = (int)Math.Floor(number / 10M) % 10;

		if (tens == 1)
		{
			suffix = "th";
		}
		else
		{
			switch (ones)
			{
				case 1:
					suffix = "st";
					break;

				case 2:
					suffix = "nd";
					break;

				case 3:
					suffix = "rd";
					break;

				default:
					suffix = "th";
					break;
			}
		}
		return string.Format("{0}{1}", number, suffix);
	}

	/// <summary>
	/// Formats as mm:ss with at least two minute digits and no cap at 59 minutes: 125 gives "02:05"
	/// and 600 gives "10:00". Negative input gives "00:00", because negative parts fall to the zero
	/// branches.
	/// </summary>
	public static string GetRemainingCountDown(this int totalSeconds)
	{
		int minNo = totalSeconds / 60;
		int secNo = totalSeconds % 60;
		string timerVal = "";
		if (minNo >= 10)
		{
			timerVal = minNo.ToString() + ":";
		}
		else if (minNo > 0)
		{
			timerVal = "0" + minNo.ToString() + ":";
		}
		else
		{
			timerVal = "00" + ":";
		}

		if (secNo >= 10)
		{
			timerVal += secNo.ToString();
		}
		else if (secNo > 0)
		{
			timerVal += "0" + secNo.ToString();
		}
		else
		{
			timerVal += "00";
		}

		return timerVal;
	}

	/// <summary>
	/// Copies a texture by blitting it to a temporary render texture and reading the pixels back
	/// into a new Texture2D, which works even when the source is not CPU-readable. The active
	/// render texture is restored and the temporary one released before returning, and the caller
	/// owns the new texture.
	/// </summary>
	public static Texture2D DuplicateTexture(this Texture2D source)
	{
		RenderTexture renderTex = RenderTexture.GetTemporary(
					source.width,
					source.height,
					0,
					RenderTextureFormat.ARGB32,
					RenderTextureReadWrite.Linear);

		Graphics.Blit(source, renderTex);
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = renderTex;
		Texture2D readableText = new Texture2D(source.width, source.height);
		readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
		readableText.Apply();
		RenderTexture.active = previous;
		RenderTexture.ReleaseTemporary(renderTex);
		return readableText;
	}

	/// <summary>
	/// Day, month and four-digit year, separated by hyphens.
	/// </summary>
	public static string ConvertToString(this DateTime dateTime)
	{
		return dateTime.ToString("dd-MM-yyyy");
	}

	/// <summary>
	/// Spawns the image-picker prefab under parent and hands it the callback that receives the
	/// chosen sprite.
	/// </summary>
	public static void ShowImagePickerPanel(Transform parent, System.Action<Sprite> callBack)
	{
		GameObject.Instantiate(PrefabsContainer.Prefabs.common.ChooseImage, parent).GetComponent<ImageCaptureScript>().SetCallBackMethod(callBack);
	}

	/// <summary>
	/// Uses Json.NET with its default settings, as ConvertIntoObject does in the other direction.
	/// </summary>
	public static string ConvertToJson(this object obj)
	{
		return JsonConvert.SerializeObject(obj);
	}

	public static T ConvertIntoObject<T>(this string jsonData)
	{
		return JsonConvert.DeserializeObject<T>(jsonData);
	}

	/// <summary>
	/// Checks only the first non-space character for the start of an object or array; the text is
	/// not parsed, and a tab or newline before it makes the check fail.
	/// </summary>
	public static bool IsValidJson(this string str)
	{
		str = str.Replace(" ", "");
		return str.StartsWith("{") || str.StartsWith("[");
	}

	/// <summary>
	/// Gives each card the group id of the first entry with its server card index, then removes
	/// that entry from groupData, so duplicate indices match successive entries. The caller's list
	/// shrinks, and unmatched cards keep their current id.
	/// </summary>
	public static void AssignGroupIDs(this List<Card> cards, List<CardGroupingData.CardGroup> groupData)
	{
		for (int i = 0; i < cards.Count; i++)
		{
			for (int j = 0; j < groupData.Count; j++)
			{
				if (cards[i].GetCardData().GetServerCardObject().cardIndex == groupData[j].cardID)
				{
					cards[i].SetGroupId(groupData[j].groupID);
					groupData.RemoveAt(j);
					break;
				}
			}
		}
	}

	/// <summary>
	/// After spaces are removed, accepts any non-empty mix of digits and dots, such as "1.2.10".
	/// </summary>
	public static bool IsValidVersion(this string str)
	{
		str = str.Replace(" ", "");
		if (string.IsNullOrEmpty(str))
		{
			return false;
		}
		for (int i = 0; i < str.Length; i++)
		{
			char character = str[i];
			if (!(char.IsDigit(character) || character == '.'))
			{
				return false;
			}
		}
		return true;
	}


	/// <summary>
	/// When data is an array, checks the entries of its first element; otherwise checks each
	/// element of data. Every entry must have a non-empty cards field, and no entries at all gives
	/// true.
	/// </summary>
	public static bool IsValidResultResponse(this JsonData data)
	{
		if (data.IsArray)
		{
			for (int i = 0; i < data[0].Count; i++)
			{
				if (!data[0][i].Keys.Contains("cards") || data[0][i]["cards"] == null || data[0][i]["cards"].Count <= 0)
				{
					return false;
				}
			}
		}
		else
		{
			for (int i = 0; i < data.Count; i++)
			{
				if (!data[i].Keys.Contains("cards") || data[i]["cards"] == null || data[i]["cards"].Count <= 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Coroutine that downloads the image and turns it into a sprite pivoted at its centre. It then
	/// writes the sprite as PNG to the cache path for imageURLType and invokes action, so the
	/// callback runs only on success.
	/// </summary>
	public static IEnumerator LoadURLs(string url, string imageURLType, Action<Sprite> action)
	{
		UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
		yield return request.SendWebRequest();
		// Connection, HTTP and data errors all stop here; only a downloaded image is read and cached.
		if (request.result != UnityWebRequest.Result.Success)
		{
			Debug.Log(request.error);
			request.Dispose();
			yield break;
		}
		else
		{
			Texture2D texture = ((DownloadHandlerTexture)request.downloadHandler).texture;
			request.Dispose();
			Sprite downloadedSprite = Sprite.Create(
				texture,
				new Rect(0, 0, texture.width, texture.height),
				new Vector2(0.5f, 0.5f)
			);

			string path = GetCacheFilePath(url, imageURLType);
			byte[] pngBytes = downloadedSprite.texture.EncodeToPNG();
			File.WriteAllBytes(path, pngBytes);
			action?.Invoke(downloadedSprite);
		}
	}

	/// <summary>
	/// Cache files live in a folder named imageURLType under persistentDataPath, created on demand.
	/// Two URLs ending in the same file name share one file.
	/// </summary>
	public static string GetCacheFilePath(string url, string imageURLType)
	{
		string cacheFolderPath = Application.persistentDataPath + "/" + imageURLType;

		if (!Directory.Exists(cacheFolderPath))
		{
			Directory.CreateDirectory(cacheFolderPath);
		}
		return cacheFolderPath + "/" + GetFilenameFromURL(url);
	}

	/// <summary>
	/// Returns everything after the last '/', query included, so ".../img/a.png" gives "a.png".
	/// </summary>
	public static string GetFilenameFromURL(string url)
	{
		return url.Substring(url.LastIndexOf('/') + 1);
	}
}

/// <summary>
/// Outcome of CompareCards; isAllCardValid holds only when both lists are empty.
/// </summary>
[Serializable]
public class CardComparisonResult
{
	public List<Card> additionalCards;
	public List<ServerCardObject> missingCards;
	public bool isAllCardValid;
}
