using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tests that log in through the real Login screen.</summary>
public abstract class LoggedInTests
{
    /// <summary>Logs in through the real Login screen and waits for the lobby's rooms.</summary>
    public static TestApp LoggedIn(string mobile = "9876543210")
    {
        var app = new TestApp();
        // A fresh start shows Register; after another test's login in this process (static profile) it may show Login via OTP.
        Assert.True(app.Until(() => Program.Show().Contains("== Register(Clone)") || Program.Show().Contains("== LoginViaOTP(Clone)")));
        if (Program.Show().Contains("== Register(Clone)")) app.Do("tap Login");
        app.Do("tap LoginViaPassword");
        app.Sees("password: [input]");
        app.Do("type emailOrMobile " + mobile);
        app.Do("type password Password@123");
        app.Do("tap Login");
        app.Sees("Play Now");
        return app;
    }
}

// The tutorial (JOBS.md §3 L): How to play replays its recorded messages (no socket); each step waits for the player's move.
public class TutorialTests : LoggedInTests
{
    static void Tap(TestApp app, string name)
    {
        Assert.True(app.Until(() => Program.FindActive(name) != null, 15), name + " not shown");
        app.Tap(name);
    }

    static void Finish(TestApp app)
    {
        app.Do("tap HowToPlay");
        foreach (string step in new[] { "Info/Next", "Discard/Next", "Grouping/Card_1", "Grouping/Card_2", "Grouping/Card_3", "Grouping/Group", "Pickup/Deck",
            "Grouping2/Card_3", "Grouping2/Card_1", "Grouping2/Card_2", "Grouping2/Group", "Discard2/Card", "Discard2/Discard", "Show/OpenDeck",
            "Grouping3/Card_1", "Grouping3/Card_2", "Grouping3/Card_3", "Grouping3/Group", "Show2/Card_3", "Show2/Show", "Declare/Declare" })
        {
            InGameManager game = InGameManager.Instance;
            // The open deck once Adam's discard has landed on it and the turn is the player's (a tap before picks nothing or the card under it).
            Assert.True(step != "Show/OpenDeck" || app.Until(() => game._gameInstances.InGame.inGameUiManager.GetTableCards().discards.GetCardData()?.GetServerCardObject().cardIndex == 123456
                && game.GetCurrentPlayer() == game.MyPlayer && game.MyPlayer.GetPlayerAction() == PlayerAction.PickCard && game.MyPlayer.IsTimeAvailableToPlayTurn()));
            Tap(app, step);
        }
        app.Sees("Congrats, You have finished Rummy tutorial");
    }

    [Fact]
    public void HowToPlayStepsThroughPickGroupDiscardShowAndDeclare()
    {
        using var app = LoggedIn();
        int joins = TestApp.Server.Received.Count(r => r.Event == "joinRoom");
        Finish(app);
        var hand = InGameManager.Instance.MyPlayer.GetPlayerData().cards;
        Assert.Equal(13, hand.Count);
        Assert.Contains(hand, c => c.GetCardData().GetServerCardObject().cardIndex == 123456);
        Assert.DoesNotContain(hand, c => c.GetCardData().GetServerCardObject().cardIndex == 18);
        Assert.Equal(joins, TestApp.Server.Received.Count(r => r.Event == "joinRoom"));
        app.Do("tap No");
        app.Sees("== Lobby(Clone)");
    }

    [Fact]
    public void SkipReturnsToTheMenu()
    {
        using var app = LoggedIn();
        app.Do("tap HowToPlay");
        Tap(app, "Info/Next");
        Tap(app, "Skip");
        app.Sees("== Lobby(Clone)");
        Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialScript>());
    }

    [Fact]
    public void PracticeNowAfterTheTutorialJoinsAPracticeTable()
    {
        if (TestApp.Server.FindUser("9300000001") == null) TestApp.Server.AddUser("9300000001", null, "Password@123"); // its running practice game stays with it
        using var app = LoggedIn("9300000001");
        Func<int> joins = () => TestApp.Server.Received.Count(r => r.Event == "joinRoom" && r.Port == 3003);
        int before = joins();
        Finish(app);
        app.Do("tap Yes");
        Assert.True(app.Until(() => joins() > before));
        Assert.True(app.Until(() => InGameManager.Instance?.MyPlayer?.GetPlayerData().cards.Count == 13 && UnityEngine.Object.FindObjectOfType<TutorialScript>() == null, 20));
    }
}
