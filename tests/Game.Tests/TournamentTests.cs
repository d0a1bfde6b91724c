/*
 * End-to-end UI tests for tournaments, private tables and the tournament table, driving the real
 * screens through TestApp taps, typed text and polling waits against the in-process
 * TestApp.Server. Server data such as tournaments, registrations, room codes and held requests is
 * shared by every test, so each change to it is made under a lock on State, and each test uses a
 * different mobile number so that its user, balance and registrations stay apart. Lobby logs a
 * user in, waits until the bearer token that WebServices will send is mapped to that user, and
 * opens the tournament panel. Seated builds a just-started tournament the user is registered for,
 * then taps Take Seat, and TournamentTableTests plays the deal from there. TableSettings and the
 * TZ variable are process-wide, and the final-round theory and the time-zone test put them back in
 * finally blocks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Tournaments (JOBS.md §3 G) through the lobby's tournament panel, each with its own user.
public class TournamentTests : LoggedInTests
{
    /// <summary>
    /// Logs the user in and opens the tournament panel, returning the app on the tournament list.
    /// </summary>
    static TestApp Lobby(string mobile, double deposit = 0)
    {
        // The deposit is set only when this call creates the user, so a later call with the same
        // mobile keeps whatever Deposit the user already has.
        if (TestApp.Server.FindUser(mobile) == null) TestApp.Server.AddUser(mobile, mobile + "@mail.example", "Password@123").Deposit = deposit;
        TestApp app = LoggedIn(mobile);
        // The list is asked with WebServices' bearer token, which is renewed for this user after its details come.
        string id = TestApp.Server.FindUser(mobile).Id;
        // Polls the server's token table under its lock until the token WebServices now holds maps
        // to this user's Id; tapping Tournament earlier could request the list with a token the
        // server maps to another user.
        Assert.True(app.Until(() => { lock (TestApp.Server.State) return TestApp.Server.State.BearerTokens.TryGetValue(WebServices.instance.BEARER_TOKEN, out string user) && user == id; }));
        app.Do("tap Tournament");
        return app;
    }

    /// <summary>Taps a button (Join or Details) on the card of that tournament.</summary>
    static void TapOn(TestApp app, string tournament, string button)
    {
        // Searches by the text of each card's tournamentName child on every call, so a card
        // rebuilt after a list refresh is still found; if two cards share a name, the first one
        // found wins.
        Func<Tournament> card = () => UnityEngine.Object.FindObjectsOfType<Tournament>().FirstOrDefault(t => t.transform.Find("tournamentName").GetComponent<Text>().text == tournament);
        // Waits for the card to be listed before clicking, and the failure message names the
        // tournament.
        Assert.True(app.Until(() => card() != null), tournament + " not listed");
        // Fails the test if the click on that card's named child does not go through.
        Assert.True(PointerInput.Click(card().transform.Find(button).gameObject));
    }

    /// <summary>
    /// Reads the count badge of a tab (ComingSoon, RegistrationOpen or Registered) from its active
    /// ImageCount/Counttxt text.
    /// </summary>
    static string Counter(string tab) => Program.FindActive(tab + "/ImageCount/Counttxt").GetComponent<Text>().text;

    [Fact]
    public void AListThatComesAfterTheUserChoseAnotherTabIsNotShownUnderIt()
    {
        var late = new TaskCompletionSource();
        // Holds the server's answer to every /api/tournaments request with type 1 until late
        // completes; for any other request the hook returns null and the answer goes out at once.
        TestApp.Server.State.Hold = c => c.Path == "/api/tournaments" && c.Json.Value<int>("type") == 1 ? late.Task : null;
        using var app = Lobby("9100000011");
        app.Sees("Mega Sunday");
        app.Do("tap RegistrationOpen"); // its list comes late
        app.Do("tap ComingSoon");
        Assert.True(app.Until(() => TestApp.Waiting() == 1)); // the ComingSoon list is shown again, the RegistrationOpen one is still on its way
        // Releases the held list only after ComingSoon is on screen again, so it arrives while
        // another tab is the active one.
        late.SetResult();
        Assert.True(app.Until(() => TestApp.Waiting() == 0));
        // Mega Sunday is still shown and no RegistrationOpen card is, so the late answer is not
        // drawn under the ComingSoon tab.
        app.Sees("Mega Sunday");
        Assert.DoesNotContain("Weekend Cash Cup", Program.Show());
    }

    [Fact]
    public void TheListShowsItsThreeTabsWithTheirCounters()
    {
        using var app = Lobby("9100000001");
        app.Sees("Mega Sunday");
        // The counts for a fresh user on the seeded server: one tournament coming soon, three open
        // for registration, none registered.
        Assert.Equal(new[] { "1", "3", "0" }, new[] { Counter("ComingSoon"), Counter("RegistrationOpen"), Counter("Registered") });
        app.Do("tap RegistrationOpen");
        app.Sees("Weekend Cash Cup");
        // One of the open tournaments is full, so its card offers the wait list instead of Join.
        app.Sees("WAITLIST");
        app.Do("tap Registered");
        // An empty tab shows the NoTournament placeholder.
        app.Sees("NoTournament: No tournament found!");
    }

    [Fact]
    public void TheFilterKeepsItsChoiceInPlayerPrefs()
    {
        using var app = Lobby("9100000002");
        app.Do("tap RegistrationOpen");
        app.Sees("Weekend Cash Cup");
        app.Do("tap FilterButton");
        app.Tap("Free");
        app.Do("tap Apply");
        // Apply reloads the list with only free-entry tournaments, so the paid Weekend Cash Cup
        // goes and the RegistrationOpen counter drops from 3 to 1.
        Assert.True(app.Until(() => !Program.Show().Contains("Weekend Cash Cup")));
        app.Sees("Daily Freeroll");
        Assert.Equal("1", Counter("RegistrationOpen"));
        // The choice is saved as the EntryFeeFilterType value under the EntryFeeFilter key.
        Assert.Equal((int)EntryFeeFilterType.Free, PlayerPrefs.GetInt("EntryFeeFilter"));
        app.Do("tap Close");
        app.Do("tap Registered");
        app.Sees("No tournament found!");
        app.Do("tap RegistrationOpen"); // the saved filter applies as the list loads
        app.Sees("Daily Freeroll");
        Assert.DoesNotContain("Weekend Cash Cup", Program.Show());
        app.Do("tap FilterButton");
        app.Sees("Free: [on]");
        // Tells whether a fee toggle is on from its [on] marker in the shown tree.
        Func<string, bool> on = fee => Program.Show().Contains(fee + ": [on]");
        app.Tap("Medium"); // the group switches Free off
        // Only one fee toggle is on at a time: with Medium on, Free, Small and High are all off.
        Assert.Equal(new[] { false, true, false, false }, new[] { "Free", "Medium", "Small", "High" }.Select(on));
        app.Tap("Reset");
        // Reset switches every toggle off.
        Assert.DoesNotContain(true, new[] { "Free", "Medium", "Small", "High" }.Select(on));
        app.Tap("Apply");
        app.Sees("Weekend Cash Cup");
        // Applying with no toggle on lists all three open tournaments again.
        Assert.Equal("3", Counter("RegistrationOpen"));
    }

    [Fact]
    public void AnEntryFeeOf20IsMedium()
    {
        // Reuses the user if an earlier test in this process already created it.
        User u = TestApp.Server.FindUser("9100000013") ?? TestApp.Server.AddUser("9100000013", null, "Password@123");
        lock (TestApp.Server.State)
        {
            // Clones the first seeded tournament so that its other fields stay valid, then gives
            // it its own id, name and a fee of 20.
            var t = (JObject)TestApp.Server.State.Tournaments[0].DeepClone();
            t.Remove("startsInMinutes"); // closed for others, listed under Registered for this user
            t["tournamentId"] = 95; t["name"] = "Twenty Cup"; t["entryFee"] = 20;
            // Start and registration close are both a minute in the past, written as UTC with a Z
            // suffix.
            t["tournamentStartDate"] = t["registerationCloseDate"] = DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ssZ");
            TestApp.Server.State.Tournaments.Add(t);
            // A registration is keyed by tournamentId:userId, here 95 and this user's Id.
            TestApp.Server.State.Registrations["95:" + u.Id] = "REG95";
        }
        using var app = Lobby("9100000013");
        app.Do("tap Registered");
        app.Sees("Twenty Cup");
        app.Do("tap FilterButton");
        app.Tap("Medium");
        app.Do("tap Apply");
        // With the Medium filter applied, the fee-20 tournament is still counted, so 20 falls in
        // the Medium band.
        Assert.Equal("1", Counter("Registered"));
        Assert.Contains("Twenty Cup", Program.Show());
    }

    [Fact]
    public void DetailsShowThePrizesAndStructureTheRounds()
    {
        using var app = Lobby("9100000003");
        app.Do("tap RegistrationOpen");
        TapOn(app, "Weekend Cash Cup", "Details");
        // Details opens on the prize view, with its rounds and prize amounts.
        app.Sees("Round - 2");
        app.Sees("prizeAmount: ₹1500");
        app.Do("tap Structure");
        // The Structure view shows the seating per round and how many players qualify.
        app.Sees("10 tables / 6 players");
        app.Sees("Top 3");
        app.Sees("JOIN NOW");
    }

    [Fact]
    public void JoinThenWithdrawMovesTheEntryFee()
    {
        // A fresh user with 100 in deposit, which covers the Weekend Cash Cup fee of 50.
        using var app = Lobby("9100000004", 100);
        app.Do("tap RegistrationOpen");
        TapOn(app, "Weekend Cash Cup", "Join");
        // The confirm popup shows the 50 cash fee before anything is taken.
        app.Sees("CASH: 50");
        app.Do("tap Yes");
        app.Sees("You have successfully joined the tournament");
        // The server took the fee: 100 - 50 = 50.
        Assert.Equal(50, TestApp.Server.FindUser("9100000004").Deposit);
        app.Do("tap Ok");
        // After a join, the card's Join button reads WITHDRAW, and tapping it asks to withdraw.
        app.Sees("WITHDRAW");
        TapOn(app, "Weekend Cash Cup", "Join");
        app.Sees("Are you sure you want to Withdraw this Tournament?");
        app.Do("tap Yes");
        app.Sees("You have withdrawn from the tournament");
        // Withdrawing refunds the fee: 50 + 50 = 100.
        Assert.Equal(100, TestApp.Server.FindUser("9100000004").Deposit);
        app.Do("tap Ok");
        app.Sees("JOIN NOW");
    }

    [Fact]
    public void JoinErrorsOfferAddCashTheWaitListToWithdrawFromOrNothingBeforeRegistrationOpens()
    {
        // Only 20 in deposit, which is less than the Weekend Cash Cup fee of 50, so that join
        // below ends in Insufficient Fund.
        using var app = Lobby("9100000005", 20);
        // Mega Sunday is still in the ComingSoon tab, so its registration has not opened yet.
        TapOn(app, "Mega Sunday", "Join");
        Assert.DoesNotContain("TournamentMessage", Program.Show()); // a tap that works opens it at once
        app.Do("tap RegistrationOpen");
        TapOn(app, "Full House Special", "Join");
        // Full House Special is full, so Join offers the wait list.
        app.Sees("You are in WaitList. Do you want to join?");
        app.Do("tap Yes");
        app.Sees("You have joined the WaitList.");
        app.Do("tap Ok");
        Assert.True(app.Until(() => Counter("Registered") == "1")); // the Registered tab lists the wait list's tournament
        app.Sees("WITHDRAW");
        TapOn(app, "Full House Special", "Join");
        app.Sees("Are you sure you want to Withdraw this Tournament?");
        app.Do("tap Yes");
        app.Sees("You have withdrawn from the WaitList.");
        Assert.Equal(20, TestApp.Server.FindUser("9100000005").Deposit); // no fee was taken, none refunded
        app.Do("tap Ok");
        Assert.True(app.Until(() => Counter("Registered") == "0"));
        app.Sees("WAITLIST"); // back on RegistrationOpen
        TapOn(app, "Weekend Cash Cup", "Join");
        app.Sees("Insufficient Fund");
        app.Do("tap Yes");
        // Yes on the Insufficient Fund message opens the AddCash screen.
        app.Sees("== AddCash(Clone)");
        // The wait-list request's body names this user as Player followed by the Id.
        Assert.Contains(TestApp.Server.Received, r => r.Path == "/api/tournament/waitlist" && r.Body.Contains("Player" + TestApp.Server.FindUser("9100000005").Id));
    }

    [Fact]
    public void OnADeviceEastOfUtcTheUtcTimesWithoutAZoneCountFromUtc()
    {
        // Saves TZ so that finally can restore it; ClearCachedData makes .NET read the local zone
        // again after the change.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // This zone is UTC+5:30, so a UTC time read as local time would be 5.5 hours off.
        Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
        TimeZoneInfo.ClearCachedData();
        try
        {
            User u = TestApp.Server.FindUser("9100000012") ?? TestApp.Server.AddUser("9100000012", null, "Password@123");
            lock (TestApp.Server.State)
            {
                // For each tournament dated relative to now (those with startsInMinutes), strips
                // the Z from its three dates, leaving UTC times with no zone marker.
                foreach (JObject t in TestApp.Server.State.Tournaments.Where(t => t["startsInMinutes"] != null))
                    foreach (string date in new[] { "tournamentStartDate", "registerationStartDate", "registerationCloseDate" }) t[date] = t.Value<string>(date).TrimEnd('Z');
                TestApp.Server.State.Registrations["2:" + u.Id] = "REG2"; // Weekend Cash Cup, starting in 4 hours
            }
            // Returns null while no active object has that path, so the waits below keep polling
            // until the screen appears.
            Func<string, string> text = path => Program.FindActive(path)?.GetComponent<Text>().text;
            using var app = Lobby("9100000012");
            app.Do("tap RegistrationOpen");
            TapOn(app, "Daily Freeroll", "Details"); // registration closes in 2 hours
            // An hours countdown is shown: read as UTC, registration closes in about 2 hours,
            // while read as local time it would have closed about 3.5 hours ago.
            Assert.True(app.Until(() => text("TournamentDetail(Clone)/registrationStatus")?.Contains("H : ") == true));
            app.Do("tap Structure");
            // About 2 hours left, counted down from UTC, gives a timer that starts at 01H.
            Assert.True(app.Until(() => text("TournamentStructure(Clone)/registrationTimer")?.StartsWith("01H") == true));
            app.Do("tap TournamentStructure(Clone)/Close");
            app.Do("tap TournamentDetail(Clone)/Close");
            app.Do("tap Registered");
            app.Sees("WITHDRAW");
            TapOn(app, "Weekend Cash Cup", "Details");
            app.Tap("Structure");
            // For a registered tournament, the Structure view labels JoinNow as WITHDRAW, and
            // tapping it asks to withdraw rather than join.
            Assert.True(app.Until(() => text("TournamentStructure(Clone)/JoinNow/Text") == "WITHDRAW"));
            app.Do("tap JoinNow");
            app.Sees("Are you sure you want to Withdraw this Tournament?");
        }
        finally
        {
            // Restores the saved TZ (null removes the variable if none was set) and clears the
            // zone cache again.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    /// <summary>A started tournament the user is registered for (structure: the first tournament's, or one final round of one deal), seated from the Registered tab.</summary>
    internal static TestApp Seated(string mobile, int id, string name, bool oneDeal = false, bool registered = true)
    {
        // Reuses the user if it already exists on the server.
        User u = TestApp.Server.FindUser(mobile) ?? TestApp.Server.AddUser(mobile, null, "Password@123");
        lock (TestApp.Server.State)
        {
            // Uses the first tournament as the template; oneDeal replaces its structure with a
            // single Final round of 1 deal in which the winner qualifies.
            var t = (JObject)TestApp.Server.State.Tournaments[0].DeepClone();
            t.Remove("startsInMinutes"); // dated here, not with the listed ones
            t["tournamentId"] = id; t["name"] = name;
            // Started and closed a minute ago, so the Registered tab offers TAKE SEAT for it.
            t["tournamentStartDate"] = t["registerationCloseDate"] = DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ssZ");
            if (oneDeal) t["structure"] = new JArray(new JObject { ["roundName"] = "Final", ["qualifiers"] = "Winner", ["deals"] = "1" });
            TestApp.Server.State.Tournaments.Add(t);
            // Same tournamentId:userId key as the other tests, so the Registered tab lists this
            // tournament for this user.
            TestApp.Server.State.Registrations[id + ":" + u.Id] = "REG" + id;
        }
        TestApp app = Lobby(mobile);
        app.Do("tap Registered");
        app.Sees("TAKE SEAT");
        // With registered false, the registration is removed only after TAKE SEAT is shown, so the
        // card is listed but the seat request finds no registration.
        if (!registered) lock (TestApp.Server.State) TestApp.Server.State.Registrations.Remove(id + ":" + u.Id);
        // On a started tournament's card, the Join button is the one that reads TAKE SEAT.
        TapOn(app, name, "Join");
        return app;
    }

    [Fact]
    public void TakeSeatAtStartShowsTheTimerAndPositionsAndLeavingReturnsToTheTab()
    {
        using var app = Seated("9100000006", 90, "Started Cup");
        app.Sees("== TournamentStartScreen(Clone)");
        app.Sees("roundNametxt: Round 1");
        app.Sees("Game will start in ~2 seconds.");
        // takeSeat goes to the tournament table socket on port 3008 with the tournament id as a
        // string.
        Assert.Contains(TestApp.Server.Received, r => r.Event == "takeSeat" && r.Port == 3008 && r.Body.Contains("\"tournamentId\":\"90\""));
        // The text of the third seat position in the top game UI.
        Func<Text> third = () => InGameManager.Instance._gameInstances.InGame.inGameUiManager.GetTopUI().posArray[2].Find("Players/Players").GetComponent<Text>();
        Assert.True(app.Until(() => third().text == "₹50"));
        // Back during a started tournament asks before leaving; Yes sends leftFromTable on 3008
        // and returns to the tournament tab.
        app.Do("tap Back");
        app.Sees("The tournament has already started.");
        app.Do("tap Yes");
        app.Sees("Counttxt");
        app.Sees("Mega Sunday");
        Assert.Contains(TestApp.Server.Received, r => r.Event == "leftFromTable" && r.Port == 3008);
    }
}

// Private tables (JOBS.md §3 H): the lobby's private-table screen and its :3004 lobby socket.
public class PrivateTableTests : LoggedInTests
{
    public PrivateTableTests() => _ = TestApp.Server; // with its settings for tests, before a test changes them

    /// <summary>
    /// Unlike Lobby, this sets the deposit on every call, including for a user that already exists.
    /// </summary>
    static TestApp PrivateTables(string mobile, double deposit)
    {
        User u = TestApp.Server.FindUser(mobile) ?? TestApp.Server.AddUser(mobile, null, "Password@123");
        u.Deposit = deposit;
        u.PanName = "Private Player"; u.PanNumber = "ABCDE1234F"; u.PanState = "Maharashtra"; // no quick-KYC state screen before play
        TestApp app = LoggedIn(mobile);
        app.Do("tap PrivateTable");
        app.Sees("CreateRoom: [button]");
        return app;
    }

    [Fact]
    public void ARoomRowCreatesACodeToShareJoinAndPlayOnItsSocket()
    {
        TableSettings.Opponents = 1;
        using var app = PrivateTables("9200000001", 500);
        app.Tap("CreateRoom"); // once its Start has shown Create/Join
        app.Do("tap MessageOk");
        app.Sees("Create Now");
        app.Do("tap Play");
        app.Sees("roomCode: ");
        string code = Program.FindActive("roomCode").GetComponent<Text>().text;
        // A new room code is exactly six digits.
        Assert.Matches("^[0-9]{6}$", code);
        app.Do("tap Share");
        // The shared message ends with the room code, read back through
        // NativeFunctionalityIntegration.LastSharedText.
        Assert.EndsWith("room code is " + code, NativeFunctionalityIntegration.LastSharedText);
        app.Do("tap Back");
        app.Do("tap JoinRoom");
        app.Do("type roomCodeInputField " + code);
        app.Do("tap Submit");
        // The first Submit looks the code up and shows the room, with 6 players; the second Submit
        // joins it.
        app.Sees("playersCount: 6");
        app.Do("tap Submit");
        // joinRoom is sent on the private-table socket, port 3004, with the code as loginTableId.
        Assert.True(app.Until(() => TestApp.Server.Received.Any(r => r.Port == 3004 && r.Event == "joinRoom" && r.Body.Contains("\"loginTableId\":\"" + code + "\""))));
        // Waits up to 20 for the player's turn, with Drop on screen.
        Assert.True(app.Until(() => InGameManager.Instance?.MyPlayer?.IsTimeAvailableToPlayTurn() == true && Program.FindActive("Drop") != null, 20), "no turn");
        app.Do("tap Drop");
        app.Sees("Are you sure you want to drop this game?");
        app.Do("tap Yes");
        app.Sees("== Result(Clone)");
        app.Sees("FirstDrop");
        Assert.True(TestApp.Server.FindUser("9200000001").Deposit < 500); // the drop's points are paid
    }

    [Fact]
    public void JoinNeedsACodeAKnownCodeAndTheEntryAmount()
    {
        // Makes 135790 a known code on the server; 000000 below is not one, so it gets Invalid
        // room code.
        lock (TestApp.Server.State) PrivateRooms.Codes["135790"] = "401";
        // A deposit of 0 cannot pay the known room's entry amount, which is why the last Submit
        // asks for a recharge.
        using var app = PrivateTables("9200000002", 0);
        app.Tap("JoinRoom");
        app.Do("tap Submit");
        app.Sees("Please enter room code");
        app.Do("tap Ok");
        app.Do("type roomCodeInputField 000000");
        app.Do("tap Submit");
        app.Sees("Invalid room code");
        app.Do("tap Ok");
        app.Do("type roomCodeInputField 135790");
        app.Do("tap Submit");
        app.Sees("roomCode: 135790");
        app.Do("tap Submit");
        app.Sees("Recharge your wallet now to play.");
    }
}

// The tournament table (JOBS.md §3 G, take a seat): after the start timer the :3008 table deals, plays and ends with the tournament result.
public class TournamentTableTests : LoggedInTests
{
    static InGameManager Game => InGameManager.Instance;
    /// <summary>
    /// The deal label of the top game UI, for example &lt;b&gt;Deal: &lt;/b&gt; 1/1.
    /// </summary>
    static string Deal => Game._gameInstances.InGame.inGameUiManager.GetTopUI().dealtxt.text;

    /// <summary>Deals the player four pure sequences (wild 8 of clubs) and makes a valid show on their turn.</summary>
    static void WinTheDeal(TestApp app)
    {
        // NextHand and NextWild set the cards of the next deal the server deals.
        TableSettings.NextHand = new[] { new[] { 1, 2 }, new[] { 2, 2 }, new[] { 3, 2 }, new[] { 4, 2 }, new[] { 5, 3 }, new[] { 6, 3 }, new[] { 7, 3 },
            new[] { 9, 1 }, new[] { 10, 1 }, new[] { 11, 1 }, new[] { 12, 0 }, new[] { 13, 0 }, new[] { 1, 0 } };
        TableSettings.NextWild = new[] { 8, 0 };
        // Waits up to 30 until it is the player's own turn and the turn timer is running.
        Assert.True(app.Until(() => Game?.MyPlayer?.IsTimeAvailableToPlayTurn() == true && Game.GetCurrentPlayer() == Game.MyPlayer, 30), "no turn");
        app.Do("tap Deck");
        // Waits until the drawn card is in hand (14 cards) and no card is still moving, because a
        // click on a card that is still tweening may miss it.
        Assert.True(app.Until(() => Game.MyPlayer.GetPlayerData().cards.Count == 14 && Game.MyPlayer.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        // Selects the hand's last card before Show.
        Assert.True(PointerInput.Click(Game.MyPlayer.GetPlayerData().cards.Last().gameObject));
        app.Do("tap Show");
        app.Sees("Are you sure you want to show?");
        app.Do("tap Yes");
        app.Sees("Arrange your cards in sequence");
        // Submits the hand as it is arranged.
        app.Do("tap Submit");
    }

    [Theory]
    [InlineData("9100000007", 91, true, 250, "Congratulations! You have won ₹250 and finished on Rank 1")]
    [InlineData("9100000010", 94, false, 150, "Well played! You have won ₹150 and finished on Rank 2")]
    public void AValidShowWinsTheOneDealFinalADropIsRunnerUpAndTheTabShowsTheResult(string mobile, int id, bool win, int prize, string message)
    {
        // Saves Opponents so that finally restores it whichever case runs.
        int opponents = TableSettings.Opponents;
        TableSettings.Opponents = 1; // a drop leaves the deal to the one opponent
        try
        {
            // oneDeal gives a final of one deal, so the label reads 1/1 and the end of that deal
            // ends the tournament.
            using var app = TournamentTests.Seated(mobile, id, "Final Cup " + id, true);
            if (win) WinTheDeal(app);
            else
            {
                Assert.True(app.Until(() => Game?.MyPlayer?.IsTimeAvailableToPlayTurn() == true && Game.GetCurrentPlayer() == Game.MyPlayer && Program.FindActive("Drop") != null, 30), "no turn");
                // Do's answer starts with tapped when the tap landed.
                Assert.StartsWith("tapped", app.Do("tap Drop"));
                app.Tap("Image/Buttons/Yes"); // the tournament's drop panel
            }
            // Winner and runner-up both finish the single deal: rank 1 is paid 250 and rank 2 is
            // paid 150.
            Assert.Equal("<b>Deal: </b> 1/1", Deal);
            app.Sees("WinAmount: +₹" + prize);
            app.Sees(message, 20);
            // Counttxt shows again once the tournament tab is back on screen.
            app.Sees("Counttxt");
            // The prize is credited to Withdrawable, not to Deposit.
            Assert.Equal(prize, TestApp.Server.FindUser(mobile).Withdrawable);
        }
        finally { TableSettings.Opponents = opponents; }
    }

    [Fact]
    public void AfterADealOfARoundTheNextDealIsDealt()
    {
        // Without oneDeal, the template's structure is used, and its first round has two deals.
        using var app = TournamentTests.Seated("9100000008", 92, "Two Deal Cup");
        WinTheDeal(app);
        app.Sees("Next deal will start in");
        // After the next-deal timer, the label reads 2/2 and a fresh 13-card hand is dealt.
        Assert.True(app.Until(() => Deal == "<b>Deal: </b> 2/2" && Game.MyPlayer.GetPlayerData().cards.Count == 13, 20));
    }

    [Fact]
    public void ASeatWithoutRegistrationIsRefused()
    {
        // registered false removes the registration once TAKE SEAT shows, so the server refuses
        // the seat.
        using var app = TournamentTests.Seated("9100000009", 93, "Closed Cup", registered: false);
        app.Sees("You are not registered for this tournament");
        app.Do("tap Ok");
        // Ok returns to the tournament tab.
        app.Sees("Counttxt");
    }
}
