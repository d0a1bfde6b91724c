using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helper: one stand-in server for the run, then per test a fresh engine and PlayerPrefs folder, the boot object
// from its view, and the start's own input lines (tap, type, back, show).
public sealed class TestApp : IDisposable
{
    static StandInHandle server;
    public static StandInHandle Server => server ??= ForTests(StandInServer.Start(0));

    public TestApp(bool boot = true)
    {
        Environment.SetEnvironmentVariable("STANDIN_SERVER", Server.Url);
        Reset();
        PlayerPrefs.Folder = Path.Combine(Path.GetTempPath(), "rummy-tests-" + Guid.NewGuid().ToString("N"));
        if (boot) Program.Boot();
    }

    public string Do(string line) => Program.Command(line);
    public bool Until(Func<bool> condition, float seconds = 10) => EngineLoop.RunUntil(condition, seconds);
    /// <summary>Runs frames until the open screens show the text; fails with what they show instead.</summary>
    public void Sees(string text, float seconds = 10)
    {
        if (!Until(() => Program.Show().Contains(text), seconds)) Assert.Fail("'" + text + "' not shown in:\n" + Program.Show());
    }

    /// <summary>How many web requests of the game wait for their answer or its callback (WebServices runs each in a coroutine of its own).</summary>
    public static int Waiting() => ((System.Collections.IEnumerable)typeof(EngineLoop).GetField("coroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
        .Cast<object>().Count(c => c.GetType().GetField("owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c) == (object)WebServices.instance);

    /// <summary>Game seconds pass at once, for a wait of the game's own that no server takes part in.</summary>
    public void Skip(int seconds) { for (int i = 0; i < seconds; i++) EngineLoop.Frame(1); }

    /// <summary>Taps (or types into) NAME once it is on screen and its screen has started (a frame later).</summary>
    public void Tap(string name, string text = null)
    {
        Assert.True(Until(() => Program.FindActive(name) != null), "no " + name + " in:\n" + Program.Show());
        int frame = Time.frameCount;
        Until(() => Time.frameCount > frame);
        Do(text == null ? "tap " + name : "type " + name + " " + text);
    }

    public void Dispose()
    {
        Reset();
        ForTests(Server);
    }

    /// <summary>A fresh engine, and no player profile left in PlayerDataManager's statics (the engine reset keeps them).</summary>
    static void Reset()
    {
        EngineLoop.Reset();
        foreach (var f in typeof(PlayerDataManager).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)) f.SetValue(null, null);
    }

    /// <summary>The server's settings for the next test (a test may change them before its app): fast table timings, no private-room
    /// codes, the payment window, answers at once and no socket refused, the online-players answer and room indicators, the tournaments dated from now.</summary>
    static StandInHandle ForTests(StandInHandle s)
    {
        lock (s.State)
        {
            TableSettings.Tick = 0.2; TableSettings.Opponents = -1; TableSettings.TurnCount = 33; TableSettings.WaitCount = 30; TableSettings.JoinAfter = 2; TableSettings.TossCount = 0;
            TableSettings.TossSteps = 1; TableSettings.DealSteps = 4; TableSettings.BotSteps = 1; TableSettings.ShowCount = 25; TableSettings.ResultSteps = 2; TableSettings.OverCount = 10;
            TableSettings.BotDeclareTurns = 0; TableSettings.NextHand = null; TableSettings.NextWild = null;
            PrivateRooms.Codes.Clear();
            s.State.PayWindow = TimeSpan.FromSeconds(3);
            s.State.Hold = null; s.State.Refuse.Clear(); s.State.RandomCount = 0; s.State.ShowActivePlayersOnRooms = true;
            s.State.ScheduleTournaments(DateTime.UtcNow);
        }
        return s;
    }
}
