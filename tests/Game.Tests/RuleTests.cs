/*
 * Checks the rule code directly, with no screens. Cards are GameObjects carrying a Card component,
 * grouped into lists and scored by CardsPointCalculator.CalculateCardPoint with a wild rank, which
 * returns each group's type and points together with a total and a result. Further tests cover
 * turning a hand into groups by id, parsing show messages and player data, cloning rooms, a layout
 * fitter, and the string checks used by the forms.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine-free rules the jobs rest on: melds and points (CardsPointCalculator) and the form checks (ValidationsScript).
public class RuleTests
{
    static Card C(Rank r, Suit s)
    {
        // The object is named from rank and suit, and the data is set with false as the second
        // argument.
        Card card = new GameObject(r + "" + s).AddComponent<Card>();
        card.SetCardData(new CardData(r, s), false);
        return card;
    }
    /// <summary>
    /// The printed joker uses Joker for both rank and suit.
    /// </summary>
    static Card PJ() => C(Rank.Joker, Suit.Joker);
    static List<Card> G(params Card[] c) => c.ToList();
    static CardPoint Calc(Rank wild, params List<Card>[] groups) => CardsPointCalculator.CalculateCardPoint(groups.ToList(), wild);
    /// <summary>
    /// Type scores a single group with Nine as the default wild rank and reads the first group's
    /// type.
    /// </summary>
    static CardGroupType Type(List<Card> g, Rank wild = Rank.Nine) => Calc(wild, g).groupData[0].cardGroupType;

    [Fact]
    public void GroupsAreClassifiedAsPureImpureSetOrInvalid()
    {
        Assert.Equal(CardGroupType.PureSequence, Type(G(C(Rank.Three, Suit.Heart), C(Rank.Four, Suit.Heart), C(Rank.Five, Suit.Heart))));
        // The ace counts as low in A-2-3.
        Assert.Equal(CardGroupType.PureSequence, Type(G(C(Rank.Ace, Suit.Heart), C(Rank.Two, Suit.Heart), C(Rank.Three, Suit.Heart))));
        // A wild Five inside a natural run still leaves the run pure.
        Assert.Equal(CardGroupType.PureSequence, Type(G(C(Rank.Four, Suit.Heart), C(Rank.Five, Suit.Heart), C(Rank.Six, Suit.Heart)), Rank.Five));
        // A run does not wrap from king through ace to two.
        Assert.Equal(CardGroupType.Invalid, Type(G(C(Rank.King, Suit.Heart), C(Rank.Ace, Suit.Heart), C(Rank.Two, Suit.Heart))));
        Assert.Equal(CardGroupType.ImpureSequence, Type(G(C(Rank.Four, Suit.Heart), PJ(), C(Rank.Six, Suit.Heart))));
        // The Nine of clubs is wild under Type's default, so it fills the gap left by the missing
        // five.
        Assert.Equal(CardGroupType.ImpureSequence, Type(G(C(Rank.Four, Suit.Heart), C(Rank.Nine, Suit.Club), C(Rank.Six, Suit.Heart))));
        // One joker cannot fill the two missing ranks between 4 and 7.
        Assert.Equal(CardGroupType.Invalid, Type(G(C(Rank.Four, Suit.Heart), PJ(), C(Rank.Seven, Suit.Heart))));
        Assert.Equal(CardGroupType.Set, Type(G(C(Rank.Seven, Suit.Spade), C(Rank.Seven, Suit.Heart), C(Rank.Seven, Suit.Diamond))));
        Assert.Equal(CardGroupType.Set, Type(G(C(Rank.Seven, Suit.Spade), C(Rank.Seven, Suit.Heart), PJ())));
        // Two sevens of spades make the set invalid.
        Assert.Equal(CardGroupType.Invalid, Type(G(C(Rank.Seven, Suit.Spade), C(Rank.Seven, Suit.Spade), C(Rank.Seven, Suit.Heart))));
        CardPoint pair = Calc(Rank.Nine, G(C(Rank.King, Suit.Spade), C(Rank.Queen, Suit.Heart)));
        Assert.Equal(CardGroupType.Invalid, pair.groupData[0].cardGroupType);
        // King and queen count 10 each, so the pair scores 20.
        Assert.Equal(20, pair.totalCalculatedPoint);
    }

    [Fact]
    public void AValidDeclarationScoresZeroAndWins()
    {
        CardPoint p = Calc(Rank.Nine,
            G(C(Rank.Three, Suit.Heart), C(Rank.Four, Suit.Heart), C(Rank.Five, Suit.Heart)),
            G(C(Rank.Six, Suit.Spade), PJ(), C(Rank.Eight, Suit.Spade)),
            G(C(Rank.Seven, Suit.Spade), C(Rank.Seven, Suit.Heart), C(Rank.Seven, Suit.Diamond)),
            G(C(Rank.King, Suit.Spade), C(Rank.King, Suit.Heart), C(Rank.King, Suit.Diamond), C(Rank.King, Suit.Club)));
        // A pure sequence and a second sequence are present, so every group is valid and nothing
        // is charged.
        Assert.Equal(0, p.totalCalculatedPoint);
        Assert.Equal("Win", p.resultStatus.result);
    }

    [Fact]
    public void WithoutAPureSequenceEveryGroupIsChargedAndTheTotalIsCapped()
    {
        CardPoint p = Calc(Rank.Nine,
            G(C(Rank.Six, Suit.Spade), PJ(), C(Rank.Eight, Suit.Spade)),
            G(C(Rank.Seven, Suit.Spade), C(Rank.Seven, Suit.Heart), C(Rank.Seven, Suit.Diamond)),
            G(C(Rank.Jack, Suit.Spade), C(Rank.Jack, Suit.Heart), C(Rank.Jack, Suit.Diamond)),
            G(C(Rank.King, Suit.Spade), C(Rank.King, Suit.Heart), C(Rank.King, Suit.Diamond), C(Rank.Queen, Suit.Club)));
        // The sevens (21), jacks (30) and kings (40) already pass 80, so the total stops at the
        // cap.
        Assert.Equal(80, p.totalCalculatedPoint);
        Assert.Equal("Wrong Show", p.resultStatus.result);
        // Scores loose cards with Five as the wild rank: 2 + 9 + 10 (ten) + 10 (jack) + 10 (ace) =
        // 41.
        Assert.Equal(41, UtilityScript.CalculateCardPoint(new List<CardData> { new CardData(Rank.Two, Suit.Spade), new CardData(Rank.Nine, Suit.Spade), new CardData(Rank.Ten, Suit.Spade), new CardData(Rank.Jack, Suit.Spade), new CardData(Rank.Ace, Suit.Spade) }, Rank.Five));
    }

    /// <summary>The hand as the table keeps it: cards in any order, each with a group id (set by Group, AddHere or a drag).</summary>
    static List<Card> Hand(params (Card card, int group)[] cards) { foreach (var c in cards) c.card.SetGroupId(c.group); return cards.Select(c => c.card).ToList(); }

    [Fact]
    public void ThePlayersGroupsAreScoredInGroupIdOrderAndAShowNeedsTwoSequences()
    {
        Card eight = C(Rank.Eight, Suit.Spade);
        List<Card> hand = Hand((C(Rank.King, Suit.Spade), 2), (C(Rank.Three, Suit.Heart), 0), (C(Rank.Seven, Suit.Spade), 1), (C(Rank.Four, Suit.Heart), 0),
            (C(Rank.King, Suit.Heart), 2), (C(Rank.Six, Suit.Spade), 3), (C(Rank.Seven, Suit.Heart), 1), (C(Rank.Five, Suit.Heart), 0), (C(Rank.King, Suit.Diamond), 2),
            (C(Rank.Nine, Suit.Club), 3), (C(Rank.Seven, Suit.Diamond), 1), (C(Rank.King, Suit.Club), 2), (eight, 3));
        // GetAllGroups builds the groups in group-id order, whatever order the cards are in within
        // the hand.
        CardPoint p = CardsPointCalculator.CalculateCardPoint(UtilityScript.GetAllGroups(hand), Rank.Nine);
        Assert.Equal(new[] { CardGroupType.PureSequence, CardGroupType.Set, CardGroupType.Set, CardGroupType.ImpureSequence }, p.groupData.Select(g => g.cardGroupType));
        // Group sizes come out in id order as 3, 3, 4 and 3.
        Assert.Equal(new[] { 3, 3, 4, 3 }, p.resultStatus.groups);
        Assert.Equal("Win", p.resultStatus.result);

        // the 8 moved onto the sevens: no second sequence, so the sets are charged too (29 + 6 + 40)
        eight.SetGroupId(1);
        p = CardsPointCalculator.CalculateCardPoint(UtilityScript.GetAllGroups(hand), Rank.Nine);
        // In id order, the pure run scores 0, the sevens with the 8 score 29, the kings 40, and
        // the 6 with the wild nine scores 6.
        Assert.Equal(new[] { 0, 29, 40, 6 }, p.groupData.Select(g => g.point));
        // 75 is under the 80 cap, so the sum is kept whole.
        Assert.Equal(75, p.totalCalculatedPoint);
        Assert.Equal("Wrong Show", p.resultStatus.result);
    }

    [Fact]
    public void AShowCardMessageWithoutMeldsParsesToNoCards()
    {
        // Both a JSON null and an empty string must yield no cards.
        foreach (string melds in new[] { "null", "\"\"" })
        {
            ShowCardResponse r = new ShowCardResponse();
            r.Parse("{\"PlayerIndex\":1,\"SelectedMelds\":" + melds + "}");
            Assert.Empty(r.cards);
            Assert.Empty(r.GetShowCardsData());
        }
    }

    [Fact]
    public void AClonedRoomKeepsItsCategoryBonusAndOrder()
    {
        RoomData copy = new RoomData { roomId = "r1", gameType = "Pool", gameCategory = GameCategory.Private, bonus = 10, orderNo = 3 }.Clone();
        // The type is derived from the gameType string, so "Pool" must come back as GameType.Pool
        // after the clone.
        Assert.Equal((GameCategory.Private, 10d, 3, GameType.Pool), (copy.gameCategory, copy.bonus, copy.orderNo, copy.type));
    }

    [Fact]
    public void ATablePlayersLongIdIsKeptWhole()
    {
        var player = new PlayerData(LitJson.JsonMapper.ToObject("{\"userId\":1234567891,\"userName\":\"A\",\"isFirstDrop\":false,\"isMiddleDrop\":false,\"isBlocked\":false,\"isGameBlock\":false}"));
        // A numeric userId must become its full decimal string.
        Assert.Equal("1234567891", player.userId);
    }

    [Fact]
    public void AHorizontalContentFitterPlacesItsChildrenInsideItsPadding()
    {
        ContentFitter row = new GameObject("Row").AddComponent<ContentFitter>();
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // layoutType and padding are private, so they are set by reflection.
        typeof(ContentFitter).GetField("layoutType", flags).SetValue(row, ContentFitter.LayoutType.Horizontal);
        typeof(ContentFitter).GetField("padding", flags).SetValue(row, new Vector2(10, 0));
        for (int i = 0; i < 2; i++)
        {
            GameObject child = new GameObject("Child" + i);
            child.transform.SetParent(row.transform);
            ((RectTransform)child.transform).sizeDelta = new Vector2(40, 20);
        }
        row.AdjustContents();
        // Two 40-wide children plus 10 of padding make 90, and children centred at -20 and 20 meet
        // in the middle, leaving 5 on each side if the row is centred.
        Assert.Equal(90, ((RectTransform)row.transform).sizeDelta.x);
        Assert.Equal(new[] { -20f, 20f }, new[] { row.transform.GetChild(0).localPosition.x, row.transform.GetChild(1).localPosition.x });
    }

    [Fact]
    public void FormChecksAcceptAndRejectAsTheScreensExpect()
    {
        // Eight characters pass and seven fail.
        Assert.True("12345678".IsValidPassword());
        Assert.False("1234567".IsValidPassword());
        Assert.True("9876543210".IsValidMobileNo());
        Assert.False("0000000000".IsValidMobileNo());
        Assert.False("987654321".IsValidMobileNo());
        // A leading + fails even at ten characters.
        Assert.False("+919876543".IsValidMobileNo());
        Assert.True("a@b.c".IsValidEmail());
        Assert.False("a@.c".IsValidEmail());
        Assert.False("a@b@c.d".IsValidEmail());
        // An address with no dot after the @ is rejected.
        Assert.False("a.b@c".IsValidEmail());
        Assert.True("ABCDE1234F".IsValidPan());
        Assert.False("ABCDEFGHIJ".IsValidPan());
        Assert.False("1234567890".IsValidPan());
        // A hyphen in place of a digit fails the PAN pattern.
        Assert.False("ABCDE-234F".IsValidPan());
    }
}
