using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Game tables (JOBS.md §3 I, J, K): a fresh user logs in, plays a lobby row and plays against the stand-in opponents.
public class TableTests : IDisposable
{
    static int users;

    static TableTests()
    {
        TableSettings.Tick = 0.2; TableSettings.JoinAfter = 2; TableSettings.TossCount = 0; TableSettings.TossSteps = 1; TableSettings.DealSteps = 4;
        TableSettings.BotSteps = 1; TableSettings.ShowCount = 25; TableSettings.OverCount = 6; TableSettings.BotDeclareTurns = 0;
    }

    /// <summary>The logged-in profile is cached in statics that outlive the engine reset; cleared so the next test boots as a new user.</summary>
    public void Dispose()
    {
        foreach (string f in new[] { "_playerData", "_kycDetails" })
            typeof(PlayerDataManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, null);
    }

    static InGameManager Game => InGameManager.Instance;
    static PlayerScript Me => Game.MyPlayer;
    static string MyId => PlayerDataManager.GetPlayerData().userId;

    /// <summary>A fresh user (KYC done, 500 deposited) logs in through the Login screen and taps Play on the lobby row with that entry fee.</summary>
    static TestApp Seated(string fee = "0.50", bool practice = false)
    {
        string mobile = "97" + (Environment.ProcessId % 10000).ToString("D4") + (++users).ToString("D4");
        User u = TestApp.Server.AddUser(mobile, "t" + mobile + "@mail.example", TestApp.Server.State.Password);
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
        Assert.True(app.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.name == "EntryFee" && t.text == fee && t.gameObject.activeInHierarchy)));
        Text row = Object.FindObjectsOfType<Text>().First(t => t.name == "EntryFee" && t.text == fee && t.gameObject.activeInHierarchy);
        Assert.True(PointerInput.Click(row.transform.parent.Find("Play").gameObject));
        return app;
    }

    static void Dealt(TestApp app) => Assert.True(app.Until(() => Game != null && Me != null && Game.Flags().IsCardDistributionAnimationEnded && Me.GetPlayerData().cards.Count == 13, 20), "not dealt");

    static void MyTurn(TestApp app) => Assert.True(app.Until(() => Game.GetCurrentPlayer() == Me && Me.GetPlayerAction() == PlayerAction.PickCard && Me.IsTimeAvailableToPlayTurn(), 20), "no turn");

    static void Tap(TestApp app, string name) => Assert.StartsWith("tapped", app.Do("tap " + name));

    /// <summary>The body of the last event of that name the server received from this user.</summary>
    static string Sent(string ev) => TestApp.Server.Received.LastOrDefault(r => r.Event == ev && r.Body.Contains("\"" + MyId + "\""))?.Body;

    /// <summary>Taps the cards once they have stopped moving (a tap on a moving card is ignored).</summary>
    static void Select(TestApp app, params Card[] cards)
    {
        Assert.True(app.Until(() => Me.GetPlayerData().cards.All(c => !DG.Tweening.DOTween.IsTweening(c.transform))));
        foreach (Card c in cards) Assert.True(PointerInput.Click(c.gameObject));
        Assert.True(cards.All(c => c.IsSelected()));
    }

    static void PickFromDeck(TestApp app)
    {
        MyTurn(app);
        Tap(app, "Deck");
        Assert.True(app.Until(() => Me.GetPlayerData().cards.Count == 14 && Sent("getCard")?.Contains("nextcard") == true));
    }

    [Fact]
    public void ACashRoundIsPlayedFromJoinToItsResult()
    {
        using var app = Seated();
        Dealt(app);
        Assert.NotNull(Game.GetWildJoker().GetServerCardObject());
        PickFromDeck(app);
        Card thrown = Me.GetPlayerData().cards[0];
        Select(app, thrown);
        Tap(app, "Discard");
        Assert.True(app.Until(() => Sent("dropCard")?.Contains("\"cardIndex\":" + thrown.GetCardData().GetServerCardObject().cardIndex) == true));
        Assert.Equal(13, Me.GetPlayerData().cards.Count);
        PickFromDeck(app);
        Select(app, Me.GetPlayerData().cards[0]);
        Tap(app, "Show");
        app.Sees("Are you sure you want to show?");
        Tap(app, "Yes");
        app.Sees("Arrange your cards in sequence");
        Tap(app, "Submit");
        app.Sees("== Result(Clone)");
        app.Sees("Wrong Show");
        app.Sees("Next match starting in");
    }
}
