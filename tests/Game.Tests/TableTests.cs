/*
 * Drives whole rummy tables through the real client against the test server: each test makes a new
 * verified user with a funded deposit, logs in, taps Play on a lobby row and then plays by
 * tapping, dragging and waiting. Seated builds the user and the seat, Dealt and MyTurn wait for
 * the deal and for the player's turn, and Sent reads back what the client sent the server from
 * this user's id. Tests that change TableSettings must do so before Seated, because the server's
 * default settings are applied when it is first created and again after each test. The helpers
 * read the live game through the InGameManager singleton.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Game tables (JOBS.md §3 I, J, K): a fresh user logs in, plays a lobby row and plays against the stand-in opponents.
public class TableTests
{
    /// <summary>
    /// Counts users across the whole run; it is static because xUnit makes a new instance of the
    /// class for each test, and it keeps mobile numbers unique from one test to the next.
    /// </summary>
    static int users;

    /// <summary>
    /// The first read of TestApp.Server creates the server and applies its test defaults; without
    /// this, a test that sets TableSettings before its first Seated call would have its values
    /// overwritten by those defaults.
    /// </summary>
    public TableTests() => _ = TestApp.Server; // with its settings for tests, before a test changes them

    /// <summary>
    /// The table now in front of the player; the rematch, reconnect and add-table tests show it can
    /// be a different instance later in a test.
    /// </summary>
    static InGameManager Game => InGameManager.Instance;
    static PlayerScript Me => Game.MyPlayer;
    /// <summary>
    /// Read from PlayerDataManager's statics, which TestApp clears per test, so this only has a
    /// value after the login in Seated.
    /// </summary>
    static string MyId => PlayerDataManager.GetPlayerData().userId;

    /// <summary>A fresh user (KYC done, 500 deposited) logs in through the Login screen and taps Play on the lobby row with that entry fee.</summary>
    static TestApp Seated(string fee = "0.50", bool practice = false, string tab = null)
    {
        // Ten digits that do not repeat within a run: "97", the process id mod 10000 as four
        // digits, then this run's user count as four digits; process 123456 on its first user
        // gives "9734560001".
        string mobile = "97" + (Environment.ProcessId % 10000).ToString("D4") + (++users).ToString("D4");
        User u = TestApp.Server.AddUser(mobile, "t" + mobile + "@mail.example", TestApp.Server.State.Password);
        // The identity fields and the deposit of 500 are filled in before the app boots, so the
        // user can play a cash row without going through KYC screens.
        u.PanName = u.BankName = "Table Player"; u.PanNumber = "ABCDE1234F"; u.PanState = "Goa"; u.PanDob = "01-01-1990"; u.Deposit = 500;
        u.EmailVerified = u.PhoneVerified = u.PanVerified = u.BankVerified = true;
        var app = new TestApp();
        app.Sees("== Register(Clone)");
        app.Do("tap Login");
        app.Sees("== LoginViaOTP(Clone)");
        app.Do("tap LoginViaPassword");
        app.Do("type emailOrMobile " + mobile);
        app.Do("type password " + TestApp.Server.State.Password);
        app.Do("tap Login");
        app.Sees("== Lobby(Clone)");
        if (practice) app.Do("tap Practice");
        // A tab is only tapped once some entry-fee row is visible, which shows the lobby has
        // loaded its rows; the fee row is then looked for within the chosen tab.
        if (tab != null) { app.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.name == "EntryFee" && t.gameObject.activeInHierarchy)); app.Do("tap " + tab); }
        Assert.True(app.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.name == "EntryFee" && t.text == fee && t.gameObject.activeInHierarchy)));
        // The fee text and its Play button are children of the same row, so the parent of the
        // matching text leads to the button to click.
        Text row = Object.FindObjectsOfType<Text>().First(t => t.name == "EntryFee" && t.text == fee && t.gameObject.activeInHierarchy);
        Assert.True(PointerInput.Click(row.transform.parent.Find("Play").gameObject));
        return app;
    }

    /// <summary>
    /// Dealt means the player object exists, the dealing animation has finished and the hand holds
    /// 13 cards, waiting up to 20 seconds since the toss and deal run on server ticks.
    /// </summary>
    static void Dealt(TestApp app) => Assert.True(app.Until(() => Game != null && Me != null && Game.Flags().IsCardDistributionAnimationEnded && Me.GetPlayerData().cards.Count == 13, 20), "not dealt");

    /// <summary>
    /// The turn counts as the player's only while the pick step is current and time is still left,
    /// so a turn just about to run out does not satisfy it.
    /// </summary>
    static void MyTurn(TestApp app) => Assert.True(app.Until(() => Game.GetCurrentPlayer() == Me && Me.GetPlayerAction() == PlayerAction.PickCard && Me.IsTimeAvailableToPlayTurn(), 20), "no turn");

    /// <summary>The body of the last event of that name the server received from this user.</summary>
    static string Sent(string ev) => TestApp.Server.Received.LastOrDefault(r => r.Event == ev && r.Body.Contains("\"" + MyId + "\""))?.Body;

    /// <summary>Taps the cards once they have stopped moving (a tap on a moving card is ignored).</summary>
    static void Select(TestApp app, params Card[] cards)
    {
        // Waits until none of the hand's cards is tweening before clicking.
        Assert.True(app.Until(() => Me.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        foreach (Card c in cards) Assert.True(PointerInput.Click(c.gameObject));
        // Each card passed must end up selected.
        Assert.True(cards.All(c => c.IsSelected()));
    }

    /// <summary>
    /// Picks from the closed deck on the player's own turn; the server's getCard body must name
    /// "nextcard", which tells this pick apart from the open-card pick that sends "openCard".
    /// </summary>
    static void PickFromDeck(TestApp app)
    {
        MyTurn(app);
        app.Tap("Deck");
        // 14 cards in hand confirm the pick landed.
        Assert.True(app.Until(() => Me.GetPlayerData().cards.Count == 14 && Sent("getCard")?.Contains("nextcard") == true));
    }

    /// <summary>
    /// Covers one turn of pick and discard, then a second pick followed by a show with the hand as
    /// dealt, which the test expects to be judged a Wrong Show.
    /// </summary>
    [Fact]
    public void ACashRoundIsPlayedFromJoinToItsResult()
    {
        using var app = Seated();
        Dealt(app);
        Assert.NotNull(Game.GetWildJoker().GetServerCardObject());
        PickFromDeck(app);
        // The thrown card is kept so its server cardIndex can be matched against the body of the
        // dropCard event.
        Card thrown = Me.GetPlayerData().cards[0];
        Select(app, thrown);
        app.Tap("Discard");
        Assert.True(app.Until(() => Sent("dropCard")?.Contains("\"cardIndex\":" + thrown.GetCardData().GetServerCardObject().cardIndex) == true));
        // After the discard the hand is back to 13.
        Assert.Equal(13, Me.GetPlayerData().cards.Count);
        PickFromDeck(app);
        Select(app, Me.GetPlayerData().cards[0]);
        app.Tap("Show");
        app.Sees("Are you sure you want to show?");
        app.Tap("Yes");
        app.Sees("Arrange your cards in sequence");
        app.Tap("Submit");
        app.Sees("== Result(Clone)");
        app.Sees("Wrong Show");
        // The result screen then counts down to the next match of the points table.
        See(app, "Next match starting in");
    }

    /// <summary>Drags a card of the hand onto a table slot.</summary>
    static void DragTo(TestApp app, Card card, Transform to)
    {
        // As in Select, a card that is still moving is not dragged until it settles.
        Assert.True(app.Until(() => Me.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        Assert.True(PointerInput.Drag(card.gameObject, to.position));
    }

    /// <summary>Runs until any active text on the table or its screens shows s.</summary>
    static void See(TestApp app, string s, float seconds = 10) =>
        Assert.True(app.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.gameObject.activeInHierarchy && t.text != null && t.text.Contains(s)), seconds), "'" + s + "' not shown:\n" + Program.Show());

    /// <summary>
    /// The table's own card slots: the wild joker, the discard pile and the show slot that cards
    /// are dragged onto.
    /// </summary>
    static Table_Cards TableCards => Game._gameInstances.InGame.inGameUiManager.GetTableCards();

    [Fact]
    public void AlonePlayerWaitsThenIsToldOpponentNotFound()
    {
        // With the default tick of 0.2 s from the test settings, 25 wait counts last 25 × 0.2 = 5
        // s before the server gives up; no opponents are added, so the wait always runs out.
        TableSettings.Opponents = 0; TableSettings.WaitCount = 25; // 5 s of "Waiting for opponent N"
        using var app = Seated();
        See(app, "Waiting for opponent");
        See(app, "Opponent not found");
        // The client tells the server it left the table before it returns to the lobby.
        Assert.True(app.Until(() => Sent("leftFromTable") != null));
        app.Sees("== Lobby(Clone)", 20);
    }

    [Fact]
    public void TheTossIsShownThenThirteenCardsAreDealtWithTheWildJoker()
    {
        // Toss counts and steps above their test defaults of 0 and 1 make the toss long enough to
        // be seen on screen.
        TableSettings.TossCount = 12; TableSettings.TossSteps = 12;
        using var app = Seated();
        See(app, "has won toss and will play first");
        Dealt(app);
        // The expected name is looked for in both the screen dump and every Text, whichever shows
        // it.
        Assert.Contains("Asha", Program.Show() + string.Join(",", Object.FindObjectsOfType<Text>().Select(t => t.text)));
        Assert.NotNull(TableCards.wildJoker.GetCardData());
        Assert.NotNull(TableCards.discards.GetCardData());
    }

    [Fact]
    public void ThePlayerPicksTheOpenCardThenDiscardsAndShowsByDragging()
    {
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        // The top of the open pile is recorded before the pick, to check afterwards that this
        // exact card joined the hand.
        long open = TableCards.discards.GetCardData().GetServerCardObject().cardIndex;
        app.Tap("Discards");
        Assert.True(app.Until(() => Me.GetPlayerData().cards.Count == 14 && Sent("getCard")?.Contains("openCard") == true));
        Assert.Contains(Me.GetPlayerData().cards, c => c.GetCardData().GetServerCardObject().cardIndex == open);
        Card thrown = Me.GetPlayerData().cards[0];
        Assert.True(app.Until(() => Me.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        // The card's position before the two-finger drag, which must be unchanged afterwards.
        Vector3 at = thrown.transform.position;
        Input.touchCount = 2; // a second finger on the screen: the drag is not taken, nor is its release a tap
        DragTo(app, thrown, TableCards.discards.transform);
        Input.touchCount = 0;
        // The two-finger drag moved nothing, selected nothing and threw nothing: the hand still
        // has the 14 cards of after the pick.
        Assert.Equal((at, false, 14), (thrown.transform.position, thrown.IsSelected(), Me.GetPlayerData().cards.Count));
        // The same drag with one finger is taken as a discard.
        DragTo(app, thrown, TableCards.discards.transform);
        Assert.True(app.Until(() => Sent("dropCard")?.Contains("\"cardIndex\":" + thrown.GetCardData().GetServerCardObject().cardIndex) == true));
        // The discard pile then shows the thrown card on top.
        Assert.True(app.Until(() => TableCards.discards.GetCardData()?.GetServerCardObject().cardIndex == thrown.GetCardData().GetServerCardObject().cardIndex));
        PickFromDeck(app);
        // A drag onto the show slot asks for the same confirmation as the Show button.
        DragTo(app, Me.GetPlayerData().cards[0], TableCards.show.transform);
        app.Sees("Are you sure you want to show?");
    }

    [Fact]
    public void ShowListsTheTableWithTheHandByFaceAndACardIsDraggedByThePrintedName()
    {
        // The first 12 cards of ValidHand (without its ace of clubs) plus a printed joker; with
        // twos wild, the hand reads as listed in the assertion below, 2♥ marked with a star.
        TableSettings.NextHand = ValidHand.Take(12).Append(new[] { 0, 4 }).ToArray(); TableSettings.NextWild = new[] { 2, 0 }; // a printed joker, twos wild
        TableSettings.TurnCount = 150; // the player's turn doesn't run out while the table reconnects (the server would play it, changing the hand)
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        app.Sees("Drop: [button]");
        // The discard pile must print as a single card face, with the star when it is wild.
        Assert.Matches(@"\n  Discards: (Joker|(A|[2-9]|10|J|Q|K)[♣♦♥♠]\*?)\r?\n", Program.Show());
        Assert.Equal("A♥ 2♥* 3♥ 4♥ 5♠ 6♠ 7♠ 9♦ 10♦ J♦ Q♣ K♣ Joker".Split(' ').Select(f => "Cards/" + f).OrderBy(f => f), Hand());
        PickFromDeck(app);
        Assert.True(app.Until(() => Me.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        // The command finds the card by its printed name "Cards/K♣".
        Assert.StartsWith("dragged", app.Do("drag Cards/K♣ Discards"));
        app.Sees("Discards: K♣");
        // The 13 cards after the discard are kept, to compare against the hand the table restores
        // after reconnecting.
        string[] hand = Hand();
        Assert.Equal(13, hand.Length);
        app.Do("pause 0"); // back at once: the table reconnects
        // The hand after the reconnect must match the saved one exactly.
        Assert.True(app.Until(() => Game._gameInstances.InGame.socketController.GetSocketState() == SocketState.Game_Running && Hand().SequenceEqual(hand), 20));
    }

    /// <summary>The hand as show prints it, sorted.</summary>
    static string[] Hand() => Program.Show().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Cards/")).Select(l => l.Replace(": [card]", "")).OrderBy(l => l).ToArray();

    [Fact]
    public void SelectedCardsAreGroupedUpToSixGroupsThenRearranged()
    {
        using var app = Seated();
        Dealt(app);
        // Counts groups as the distinct group ids in the hand.
        Func<int> groups = () => Me.GetPlayerData().cards.Select(c => c.GetGroupId()).Distinct().Count();
        // Each pass moves two cards of the largest group into a new group; with 13 cards in at
        // most 5 groups the largest holds at least 3, so the old group keeps a card and the count
        // grows by exactly one.
        while (groups() < 6)
        {
            int n = groups();
            Card[] two = Me.GetPlayerData().cards.GroupBy(c => c.GetGroupId()).OrderByDescending(g => g.Count()).First().Take(2).ToArray();
            Select(app, two);
            app.Tap("Group");
            Assert.True(app.Until(() => groups() == n + 1 && Me.NumberOfCardGroups() == n + 1));
            Assert.Equal(two[0].GetGroupId(), two[1].GetGroupId());
        }
        // A seventh group is refused with a message, and the count stays at 6.
        Select(app, Me.GetPlayerData().cards.Take(2).ToArray());
        app.Tap("Group");
        app.Sees("Sorry, you cannot have more than 6 groups");
        app.Tap("Ok");
        Assert.Equal(6, groups());

        // add here: a selected card joins the strip's group
        Card moved = Me.GetPlayerData().cards[0];
        // A strip of a group other than the moved card's own, so that joining it visibly changes
        // the card's group id.
        CardStripScript other = Object.FindObjectsOfType<CardStripScript>().First(x => x.GetGroupId() != moved.GetGroupId());
        Select(app, moved);
        Assert.True(PointerInput.Click(other.transform.Find("AddHere").gameObject));
        Assert.Equal(other.GetGroupId(), moved.GetGroupId());

        // move a group: the right arrow swaps it with the group on its right
        Assert.True(app.Until(() => Me.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        // The lowest group id and one card in it; after the right arrow that card must carry a
        // different id, which shows the group was swapped.
        int first = Me.GetPlayerData().cards.Min(c => c.GetGroupId());
        Card lead = Me.GetPlayerData().cards.First(c => c.GetGroupId() == first);
        CardStripScript strip = Object.FindObjectsOfType<CardStripScript>().First(x => x.GetGroupId() == first);
        Assert.True(PointerInput.Click(strip.transform.Find("RightArrow").gameObject));
        Assert.True(app.Until(() => lead.GetGroupId() != first));

        // drag a card onto another group's card: it joins that group
        Card dragged = Me.GetPlayerData().cards.First(), target = Me.GetPlayerData().cards.Last(c => c.GetGroupId() != dragged.GetGroupId());
        // The target is taken from another group, so after the drop the two ids must match.
        DragTo(app, dragged, target.transform);
        Assert.Equal(target.GetGroupId(), dragged.GetGroupId());

        // groups laid out with an empty one first (a result row's group sizes may start with 0): the cards are placed and the callback comes
        System.Collections.Generic.List<Card> hand = Me.GetPlayerData().cards;
        // Set only by the callback, so the wait below fails if the alignment never ends.
        bool aligned = false;
        // An empty group comes first, then the whole hand as one group; the change is applied
        // directly to positions rather than through an animation.
        CardAnimationController.instance.AlignCardGroups(new CardAlignmentParameters { cards = new() { new(), hand }, container = (RectTransform)hand[0].transform.parent,
            numberOfCards = hand.Count, canvas = Game._gameInstances.InGame.inGameUiManager.GetCanvas(), isDirectChangePos = true, OnAnimationEnded = _ => aligned = true });
        Assert.True(app.Until(() => aligned));
    }

    [Fact]
    public void ThePlayerDropsOnlyBeforePickingAndLosesTheFirstDropPoints()
    {
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        // Before any pick the Drop button is on screen.
        Assert.True(Program.FindActive("Drop") != null);
        app.Tap("Drop");
        app.Sees("Are you sure you want to drop this game?");
        app.Tap("Yes");
        Assert.True(app.Until(() => Sent("dropRound") != null));
        app.Sees("== Result(Clone)");
        app.Sees("FirstDrop");
        app.Sees("WinAmount: -₹10"); // 20 points of 0.50, drawn as the game is over
        // The result row shows the 20 points of a first drop.
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.name == "Point" && t.text == "20");
    }

    [Fact]
    public void ADropAfterAPlayedTurnIsAMiddleDropOfTheRoomsMiddlePoints()
    {
        using var app = Seated();
        Dealt(app);
        PickFromDeck(app);
        Select(app, Me.GetPlayerData().cards[0]);
        app.Tap("Discard");
        MyTurn(app);
        app.Tap("Drop");
        app.Tap("Yes");
        // A drop after a played turn costs 40 points, shown as "Dropped" over "40".
        See(app, "Dropped\n40");
        app.Sees("MiddleDrop");
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.name == "Point" && t.text == "40");
    }

    [Fact]
    public void AfterPickingTheDropButtonIsGone()
    {
        using var app = Seated();
        Dealt(app);
        PickFromDeck(app);
        // After a pick the Drop button is hidden.
        Assert.Null(Program.FindActive("Drop"));
        // Calling the drop handler directly must send nothing to the server either.
        Me.OnClickOnDropRound(false);
        Assert.Null(Sent("dropRound"));
    }

    /// <summary>Hearts A-4, spades 5-7, diamonds 9-J, clubs Q-K-A: four pure sequences in the default suit groups; wild 8 of clubs.</summary>
    static readonly int[][] ValidHand = { new[] { 1, 2 }, new[] { 2, 2 }, new[] { 3, 2 }, new[] { 4, 2 }, new[] { 5, 3 }, new[] { 6, 3 }, new[] { 7, 3 },
        new[] { 9, 1 }, new[] { 10, 1 }, new[] { 11, 1 }, new[] { 12, 0 }, new[] { 13, 0 }, new[] { 1, 0 } };

    [Fact]
    public void AValidShowWinsTheRoundWithZeroPoints()
    {
        // ValidHand dealt with eights of clubs wild, so the hand already scores 0 points before
        // any pick.
        TableSettings.NextHand = ValidHand; TableSettings.NextWild = new[] { 8, 0 };
        using var app = Seated();
        Dealt(app);
        Assert.True(app.Until(() => Program.Show().Contains("PointText: 0") || Object.FindObjectsOfType<Text>().Any(t => t.name == "PointText" && t.text == "0")));
        PickFromDeck(app);
        Select(app, Me.GetPlayerData().cards.Last());
        app.Tap("Show");
        app.Tap("Yes");
        // The show is sent as a declaration.
        Assert.True(app.Until(() => Sent("showCards")?.Contains("\"isDeclare\":true") == true));
        app.Sees("Arrange your cards in sequence");
        app.Tap("Submit");
        // The submitted groups score 0 points, and the result screen shows the win cup.
        Assert.True(app.Until(() => Sent("sendShowCards")?.Contains("\"userPoints\":0") == true));
        app.Sees("== Result(Clone)");
        Assert.True(app.Until(() => Object.FindObjectsOfType<Transform>().Any(t => t.name == "WinCup" && t.gameObject.activeInHierarchy)));
    }

    [Fact]
    public void WhenAnOpponentDeclaresThePlayerSubmitsTheirGroups()
    {
        // Sets the server's bot declare turns to 1; the player may wait up to 30 s for the submit
        // prompt.
        TableSettings.BotDeclareTurns = 1;
        using var app = Seated();
        Dealt(app);
        app.Sees("Arrange your cards in sequence", 30);
        app.Tap("Submit");
        Assert.True(app.Until(() => Sent("sendShowCards") != null));
        app.Sees("== Result(Clone)");
        // The player loses that round.
        app.Sees("Lost");
    }

    [Fact]
    public void TheTurnTimerCountsDownAndPassesTheTurnWhenItRunsOut()
    {
        // Sets the server's turn count to 12; the client is expected to show a countdown of at
        // most 9 and pass the turn when it reaches the end.
        TableSettings.TurnCount = 12;
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        Assert.True(app.Until(() => Game.GetGameData().countDown.currentCountDown is > 0 and < 9 && Game.GetGameData().countDown.maxCountDown == 9));
        Assert.True(app.Until(() => Game.GetCurrentPlayer() != null && !Game.GetCurrentPlayer().IsMe(), 20));
        // The player never picked, so the hand stays at 13 cards when the turn passes.
        Assert.Equal(13, Me.GetPlayerData().cards.Count);
    }

    [Fact]
    public void TheOpenDeckHistoryListsTheDiscards()
    {
        using var app = Seated();
        Dealt(app);
        PickFromDeck(app);
        Select(app, Me.GetPlayerData().cards[0]);
        app.Tap("Discard");
        // The history is opened only after the server has the discard, then the client asks for
        // its details.
        Assert.True(app.Until(() => Sent("dropCard") != null));
        app.Tap("DiscardHistory");
        app.Sees("== OpenDeckHistory(Clone)");
        Assert.True(app.Until(() => Sent("getDiscardDetails") != null));
        app.Sees("Asha");
    }

    [Fact]
    public void AChatPhraseAndAnEmojiAreSentAndTheOpponentsAnswerShows()
    {
        using var app = Seated();
        Dealt(app);
        app.Tap("Chat");
        app.Sees("== Chat(Clone)");
        app.Tap("Message1");
        Assert.True(app.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == "Thanks!")));
        // A chat phrase is sent as type 0 and an emoji as type 1.
        Assert.Contains("\"type\":0", Sent("sendMessage"));
        app.Tap("Chat");
        app.Tap("Smile");
        // Emoji images are found by their sprite name and the "Emoji" prefix on the object's name.
        Image[] smiles() => Object.FindObjectsOfType<Image>().Where(i => i.sprite != null && i.sprite.name == "Smile" && i.name.StartsWith("Emoji")).ToArray();
        // Just after the tap exactly one smile exists, so a second one can only be the opponent's
        // answer.
        Image mine = Assert.Single(smiles()); // the player's own, made by the tap
        Assert.True(app.Until(() => smiles().Any(i => i != mine))); // the opponent's answer, a new one
        Assert.Contains("\"type\":1", Sent("sendMessage"));
    }

    [Fact]
    public void SoundAndVibrationAreSwitchedInTheSettings()
    {
        using var app = Seated();
        Dealt(app);
        app.Tap("Settings");
        app.Sees("== Settings(Clone)");
        app.Tap("SFX");
        app.Tap("Vibrations");
        // The settings are read back from PlayerPrefs under "Settings" as JSON; both switches must
        // be off after one tap each.
        SettingsData saved = Newtonsoft.Json.JsonConvert.DeserializeObject<SettingsData>(PlayerPrefs.GetString("Settings"));
        Assert.False(saved.sfx || saved.vibrations);
    }

    [Fact]
    public void AfterTheResultBackStartsARematchAtANewTable()
    {
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        app.Tap("Drop");
        app.Tap("Yes");
        app.Sees("== Result(Clone)");
        See(app, "Next match starting in");
        // The id of the table just finished, which the rematch must not reuse.
        string table = Game.GetGameData().GetSocketTableId();
        app.Tap("Back");
        // Two joinRoom events from this user: the first seat and the rematch.
        Assert.True(app.Until(() => Sent("leftFromTable") != null && TestApp.Server.Received.Count(r => r.Event == "joinRoom" && r.Body.Contains(MyId)) == 2));
        Dealt(app);
        Assert.NotEqual(table, Game.GetGameData().GetSocketTableId());
    }

    [Fact]
    public void APointsGameRematchesByItselfWhenItsCountdownEnds()
    {
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        app.Tap("Drop");
        app.Tap("Yes");
        string table = Game.GetGameData().GetSocketTableId();
        // Nothing is tapped after the drop; the server gets the second joinRoom within 20 s on its
        // own.
        Assert.True(app.Until(() => TestApp.Server.Received.Count(r => r.Event == "joinRoom" && r.Body.Contains(MyId)) == 2, 20));
        Dealt(app);
        Assert.NotEqual(table, Game.GetGameData().GetSocketTableId());
    }

    [Fact]
    public void APoolTableGoesOnToTheNextRound()
    {
        // A pool row with a ₹10 fee, found under the Pool tab.
        using var app = Seated("₹10", tab: "Pool");
        Dealt(app);
        // 500 deposited minus the 10 entry fee is 490.
        Assert.Equal(490, TestApp.Server.FindUser(MyId).Deposit); // the entry, taken at the start
        MyTurn(app);
        app.Tap("Drop");
        app.Tap("Yes");
        app.Sees("== Result(Clone)");
        See(app, "Next round will start in");
        // Round 2 starts with a new hand of 13 cards on the same table.
        Assert.True(app.Until(() => Game.GetGameData().roundNo == 2 && Me != null && Me.GetPlayerData().cards.Count == 13, 30));
        // The second round takes no new entry fee.
        Assert.Equal(490, TestApp.Server.FindUser(MyId).Deposit); // and only once
    }

    [Fact]
    public void TheResultsLeaveTableButtonGoesToTheLobby()
    {
        using var app = Seated();
        Dealt(app);
        MyTurn(app);
        app.Tap("Drop");
        app.Tap("Yes");
        app.Sees("== Result(Clone)");
        app.Tap("LeaveTable");
        Assert.True(app.Until(() => Sent("leftFromTable") != null));
        app.Sees("== Lobby(Clone)", 20);
    }

    [Fact]
    public void ALostConnectionIsReconnectedToTheSameTable()
    {
        using var app = Seated();
        Dealt(app);
        string table = Game.GetGameData().GetSocketTableId();
        // This user's sockets on port 3002 are collected into a list, then each is aborted.
        foreach (SocketClient c in TestApp.Server.Sockets.OnPort(3002).Where(c => c.UserId == MyId).ToList()) c.Abort();
        Assert.True(app.Until(() => Sent("userReconnect")?.Contains(table) == true, 20));
        // The table must be running again with a full hand before the next pick is tried.
        Assert.True(app.Until(() => Game._gameInstances.InGame.socketController.GetSocketState() == SocketState.Game_Running && Me.GetPlayerData().cards.Count >= 13, 20));
        PickFromDeck(app);
    }

    [Fact]
    public void AfterARestartTheRunningTableIsRejoinedWithTheCardGroupsKeptInPlayerPrefs()
    {
        // No using here: the second TestApp below resets the engine itself, leaving this app
        // behind.
        TestApp app = Seated();
        Dealt(app);
        // The first card of each of the first two groups.
        Card[] two = Me.GetPlayerData().cards.GroupBy(c => c.GetGroupId()).Take(2).Select(g => g.First()).ToArray(); // two suits, apart by default
        // The cards are remembered by server cardIndex, since the card objects themselves do not
        // outlive the restart.
        long[] indexes = two.Select(c => c.GetCardData().GetServerCardObject().cardIndex).ToArray();
        Select(app, two);
        app.Tap("Group");
        Assert.True(app.Until(() => two[0].GetGroupId() == two[1].GetGroupId()));
        string folder = PlayerPrefs.Folder;
        // 50 idle ticks take 50 × 1 = 50 s now, against 50 × 0.2 = 10 s at the default tick.
        TableSettings.Tick = 1; // the table keeps the seat for 50 idle ticks
        using var again = new TestApp(boot: false); // the app closes (its sockets too) and starts again
        // The new app got a fresh PlayerPrefs folder; pointing it back at the old one makes the
        // saved card groups readable after boot.
        PlayerPrefs.Folder = folder;
        Program.Boot();
        Dealt(again);
        // The rejoin went through userReconnect rather than a new seat.
        Assert.NotNull(Sent("userReconnect"));
        Card[] back = Me.GetPlayerData().cards.Where(c => indexes.Contains(c.GetCardData().GetServerCardObject().cardIndex)).ToArray();
        Assert.Equal(2, back.Length);
        // The two remembered cards are still in one group.
        Assert.Equal(back[0].GetGroupId(), back[1].GetGroupId());
    }

    [Fact]
    public void AnotherTableIsAddedUpToThreeAndTheTablesAreSwitched()
    {
        using var app = Seated();
        Dealt(app);
        InGameManager first = Game;
        // Counts the tables open, starting from the first one.
        int n = 1;
        // Adds a points table with fee 1, then a pool table with fee ₹10, waiting each time until
        // the game manager lists one more game.
        foreach ((string mode, string fee) in new[] { ("Points", "1"), ("Pool", "₹10") })
        {
            app.Tap("AddGame");
            app.Sees("== AddGame(Clone)");
            app.Tap(mode);
            Assert.True(app.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.name == "EntryFee" && t.text == fee && t.gameObject.activeInHierarchy)));
            // The last matching row is taken, as fee texts from other screens may also be active.
            Text row = Object.FindObjectsOfType<Text>().Last(t => t.name == "EntryFee" && t.text == fee && t.gameObject.activeInHierarchy);
            Assert.True(PointerInput.Click(row.transform.parent.Find("Play").gameObject));
            n++;
            Assert.True(app.Until(() => GameManager.instance.GetAllGames().Count == n, 20));
        }
        app.Tap("AddGame");
        // A fourth table is refused.
        app.Sees("You cannot add more than 3 tables");
        app.Tap("Ok");
        Button tab = null; // the switcher shows the tables once it refreshes (once a second)
        // The first table's switcher buttons sit under an object named "Tabs".
        Assert.True(app.Until(() => (tab = first._gameInstances.InGame.inGameUiManager.GetComponentsInChildren<Button>().FirstOrDefault(b => b.transform.parent.name == "Tabs")) != null));
        Assert.True(PointerInput.Click(tab.gameObject));
        // Tapping a tab brings the first table back into view, seen as a scale above zero.
        Assert.True(app.Until(() => first.transform.localScale.x > 0));
    }

    [Fact]
    public void ThePlayerLeavesAfterOpeningTheTopDropDown()
    {
        using var app = Seated();
        Dealt(app);
        app.Tap("DropDownTopUI");
        // The Back button only appears once the top drop-down has opened.
        Assert.True(app.Until(() => Program.FindActive("Back") != null));
        app.Tap("Back");
        app.Sees("Are you sure you want to leave this table?");
        app.Tap("Yes");
        // Leaving is confirmed, reported to the server, and ends in the lobby within 20 s.
        Assert.True(app.Until(() => Sent("leftFromTable") != null));
        app.Sees("== Lobby(Clone)", 20);
    }
}
