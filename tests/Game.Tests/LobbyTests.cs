/*
 * Drives the main menu and lobby end to end. Each test boots the app through TestApp and
 * Program.Boot, taps controls by name, and waits either on the screen text from Program.Show or on
 * requests that the shared TestApp.Server has recorded. Session.Open writes a saved session into
 * PlayerPrefs before booting, so most tests start signed in at the lobby without going through the
 * login screens. The same server answers every test, so changes to its state are made under a lock
 * on TestApp.Server.State. Dispose clears the cached profile after each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;

// Main menu and lobby (JOBS.md §3 C): browse, switch, filter, the join gates, the header's screens and links.
public static class Session
{
    /// <summary>Boots with a saved session for the user, the way PlayerDataManager.Save stores it (PlayerPrefs PlayerPersonalDetails), and waits for the lobby's rooms.</summary>
    public static TestApp Open(User u)
    {
        // boot: false holds back startup, so the saved session is already in PlayerPrefs when
        // Program.Boot below reads it.
        var app = new TestApp(boot: false);
        string token;
        // The token is created under the same lock that the other tests take when they change the
        // server's state, and the client presents it as if it came from an earlier login.
        lock (TestApp.Server.State) token = TestApp.Server.State.NewAuthToken(u);
        // The keys, including the spelling isLogedIn, must match the fields the game reads this
        // entry back into.
        PlayerPrefs.SetString("PlayerPersonalDetails", JsonConvert.SerializeObject(new { userId = u.Id, isLogedIn = true, authToken = token }));
        Program.Boot();
        // Waiting for "Play Now" means the lobby has its rooms before the caller taps anything.
        app.Sees("Play Now");
        return app;
    }

    /// <summary>Taps the message's button and lets it close.</summary>
    public static void Ok(this TestApp app, string button = "Ok")
    {
        app.Do("tap " + button);
        // The wait ends only when no Message(Clone) screen is listed, so the next tap cannot land
        // on the closing dialog.
        Assert.True(app.Until(() => !Program.Show().Contains("== Message(Clone)")));
    }

    /// <summary>
    /// The seeded account is looked up by mobile on every read rather than kept, so callers see the
    /// server's current record.
    /// </summary>
    public static User Seeded => TestApp.Server.FindUser("9876543210");
    /// <summary>
    /// Adds a user with an empty email and a known password, and each caller passes its own mobile
    /// number.
    /// </summary>
    public static User New(string mobile) => TestApp.Server.AddUser(mobile, "", "Password@123");
}

/// <summary>
/// Each test opens its own TestApp in a using statement, so the app is torn down when the test
/// ends.
/// </summary>
public class LobbyTests : System.IDisposable
{
    public void Dispose() => PlayerDataManager.SetPlayerData(null); // leaves no signed-in profile cached for the next test

    [Fact]
    public void LobbyBrowsesModesSwitchesToPracticeFiltersAndCountsOnlinePlayers()
    {
        using var app = Session.Open(Session.Seeded);
        app.Do("tap Pool");
        app.Sees("Name: Pool 201");
        app.Do("tap Deal");
        app.Sees("Name: Deal 3");
        app.Do("tap Practice");
        app.Sees("EntryFee: Free");
        // Practice marks its own Active object and clears the CashGame one, while the Deal tab
        // keeps its ActiveIcon, so the game-type tab stays apart from the cash/practice toggle.
        Assert.True(Program.FindActive("Practice/Active") != null && Program.FindActive("CashGame/Active") == null && Program.FindActive("Deal/ActiveIcon") != null);
        app.Do("tap CashGame");
        // Going back to cash must remove every free entry fee from the list.
        Assert.True(app.Until(() => !Program.Show().Contains("EntryFee: Free")));
        app.Do("tap Points");
        app.Do("tap Filter");
        app.Do("tap player6");
        app.Do("tap Apply");
        // The player6 filter on Points drops the 25 fee table, and the newline in the next check
        // makes it match a fee of exactly 1, not 10 or 100.
        Assert.True(app.Until(() => !Program.Show().Contains("EntryFee: 25")));
        app.Sees("EntryFee: 1\n");
        // The count is asked for on the socket at port 3002, and the label is read only after the
        // server has recorded that event.
        Assert.True(app.Until(() => TestApp.Server.Received.Any(r => r.Port == 3002 && r.Event == "onlinePlayers")));
        app.Sees("OnlinePlayers: ");
        app.Do("tap Deal");
        app.Sees("Name: Deal 2");
        app.Do("tap Filter");
        // mediumBet is expected to hide Deal 2 and keep Deal 3.
        app.Do("tap mediumBet");
        app.Do("tap Apply");
        Assert.True(app.Until(() => !Program.Show().Contains("Name: Deal 2")));
        app.Sees("Name: Deal 3"); // its ₹100 is a medium bet
    }

    [Fact]
    public void TheMenuSocketsConnectAgainAfterTheServerClosesOneOrRefusesItsFirstTry()
    {
        // Set before boot, so the very first connection on port 3004 is the one refused; code
        // 246802 is mapped to room 401 for the lookup at the end.
        lock (TestApp.Server.State) { TestApp.Server.State.Refuse[3004] = 1; PrivateRooms.Codes["246802"] = "401"; }
        using var app = Session.Open(Session.Seeded);
        // menu lists the session ids of the sockets connected on port 3002.
        Func<string[]> menu = () => TestApp.Server.Sockets.OnPort(3002).Select(c => c.Sid).ToArray();
        Assert.True(app.Until(() => menu().Length > 0, 20)); // the online-players socket
        string[] first = menu();
        // Aborting every socket on the port closes them from the server side, and the next wait
        // passes only when an id that was not in first appears, meaning the client connected
        // again.
        foreach (var c in TestApp.Server.Sockets.OnPort(3002)) c.Abort();
        Assert.True(app.Until(() => menu().Except(first).Any(), 20));
        app.Do("tap PrivateTable");
        app.Tap("JoinRoom");
        app.Do("type roomCodeInputField 246802");
        app.Do("tap Submit");
        app.Sees("roomCode: 246802", 20); // looked up on the private-table socket
    }

    [Fact]
    public void OnlinePlayersCountWithoutRandomCountAndInTheTablesLobbyWithRoomIndicatorsOff()
    {
        // With RandomCount off and room indicators hidden, the online count must still reach both
        // the Lobby label and the AddGame label.
        lock (TestApp.Server.State) { TestApp.Server.State.RandomCount = null; TestApp.Server.State.ShowActivePlayersOnRooms = false; }
        using var app = Session.Open(Session.New("9000000602"));
        // Reads the OnlinePlayers text inside the named screen's clone, or null when that screen
        // is not open.
        Func<string, string> count = screen => Program.FindActive(screen + "(Clone)/OnlinePlayers")?.GetComponent<UnityEngine.UI.Text>().text;
        Assert.True(app.Until(() => count("Lobby") != "0")); // 0: none saved yet
        app.Do("tap Practice");
        app.Sees("Prize: Free");
        app.Do("tap Play");
        app.Tap("AddGame");
        app.Sees("== AddGame(Clone)");
        // Changed mid-test under the lock, and the AddGame label is expected to pick up the new
        // count and begin with 100.
        lock (TestApp.Server.State) TestApp.Server.State.RandomCount = 1000;
        Assert.True(app.Until(() => count("AddGame")?.StartsWith("100") == true, 20));
    }

    [Fact]
    public void JoiningACashTableAsksForMiniKycThenForCash()
    {
        // A new user has no state or PAN saved, so Play opens the details form before any cash
        // check.
        using var app = Session.Open(Session.New("9000000601"));
        app.Do("tap Play");
        app.Sees("Please select your state to continue");
        app.Do("type FirstName Asha");
        // An address without @ is accepted by the field and rejected only on Submit.
        app.Do("type EmailAddress asha-at-mail");
        app.Do("tap State");
        app.Sees("Text: Bihar");
        app.Do("tap Options/1");
        app.Sees("Caption: Bihar");
        // Submit is tapped only after it turns interactable, which the test waits for once a state
        // is picked.
        Assert.True(app.Until(() => Program.FindActive("Panel/Submit").GetComponent<UnityEngine.UI.Button>().interactable));
        app.Do("tap Submit");
        app.Sees("Please enter valid email");
        app.Ok();
        app.Do("type EmailAddress asha@mail.example");
        app.Do("type PanNumber ABC12");
        app.Do("tap Submit");
        app.Sees("Please enter valid pan details");
        app.Ok();
        // A lower-case PAN is accepted, and the last assert shows that the server stored it in
        // upper case.
        app.Do("type PanNumber abcde1234f");
        app.Do("tap Submit");
        app.Sees("Details updated successfully");
        app.Ok(); // goes on to play, whose low-balance message cannot open while this one closes: tap Play again
        Assert.True(app.Until(() => !Program.Show().Contains("== SelectYourState")));
        app.Do("tap Play");
        // With the details saved, the next gate is the low balance, and its Ok leads to AddCash.
        app.Sees("Recharge your wallet now to play.");
        app.Ok();
        app.Sees("== AddCash(Clone)");
        Assert.Equal("ABCDE1234F", TestApp.Server.FindUser("9000000601").PanNumber);
    }

    [Fact]
    public void HeaderOpensProfileMenuNotificationsReferralAndLinks()
    {
        using var app = Session.Open(Session.Seeded);
        app.Do("tap Profile");
        app.Sees("== Profile(Clone)");
        app.Do("tap Back");
        app.Do("tap Notification");
        app.Sees("== Notifications(Clone)");
        app.Do("tap Back");
        app.Do("tap RightSideMenu");
        app.Sees("Version");
        app.Do("tap ConnectWhatsapp");
        // The contact link only has to open some URL.
        Assert.NotNull(Application.LastOpenedURL);
        app.Do("tap ReferAFriend");
        // The referral screen shows the code, Copy shows CodeCopied, and the shared invite text
        // must carry the same code.
        app.Sees("inviteCode: REF1001");
        app.Do("tap CopyCodeBtn");
        Assert.NotNull(Program.FindActive("CodeCopied"));
        app.Do("tap InviteYourFriendsbtn");
        Assert.Contains("REF1001", NativeFunctionalityIntegration.LastSharedText);
    }

    [Fact]
    public void ThePartnerAppsLinkSignsInTheAppOpenedWithIt()
    {
        string link;
        // The first app is disposed before the second one boots, so only the captured link is
        // carried over.
        using (var app = Session.Open(Session.Seeded))
        {
            app.Do("tap PartnerApp");
            Assert.True(app.Until(() => Application.LastOpenedURL != null));
            link = Application.LastOpenedURL;
        }
        using var linked = new TestApp(boot: false); // no saved session
        Application.absoluteURL = link;
        // With no saved session, the lobby can appear signed in as the same user only through the
        // link, so the link carries a usable sign-in.
        Program.Boot();
        linked.Sees("== Lobby(Clone)");
        Assert.Equal(Session.Seeded.Id, PlayerDataManager.GetPlayerData().userId);
    }

    [Fact]
    public void ThePromoPopupClosesOnATapAfterTheSettingsDroppedIt()
    {
        // Promotions.Popup is shared with later tests, so its value is kept here and restored in
        // the finally block.
        string popup = Promotions.Popup;
        using var app = Session.Open(Session.New("9000002901"));
        Assert.True(app.Until(() => Program.FindActive("PopupPromo") != null));
        try
        {
            Promotions.Popup = null;
            app.Do("tap RightSideMenu"); // asks for the settings again
            // popupDetails.url turning null shows that the refreshed settings dropped the popup
            // while it is still on screen.
            Assert.True(app.Until(() => GameManager.instance.popupDetails.url == null));
        }
        finally { Promotions.Popup = popup; }
        // The popup left on screen must still close on a tap.
        app.Do("tap PopupPromo");
        Assert.True(app.Until(() => Program.FindActive("PopupPromo") == null));
    }

    [Fact]
    public void AnImageTheServerDoesNotHaveIsNeitherCachedNorHandedOn()
    {
        using var app = new TestApp();
        // A new Guid in the type gives this test its own cache path, so no earlier download can
        // make the file exist.
        string url = "https://cdn.gamesite.example/images/missing.png", type = "missing-" + Guid.NewGuid().ToString("N");
        Sprite loaded = null;
        bool done = false;
        // Load wraps the coroutine so that done is set only after LoadURLs finishes, whatever it
        // hands to the callback.
        IEnumerator Load() { yield return UtilityScript.LoadURLs(url, type, s => loaded = s); done = true; }
        GameManager.instance.StartCoroutine(Load());
        Assert.True(app.Until(() => done));
        string path = UtilityScript.GetCacheFilePath(url, type);
        bool cached = File.Exists(path);
        // The folder is deleted before the asserts run, so it is removed even when they fail.
        Directory.Delete(Path.GetDirectoryName(path), true);
        Assert.Null(loaded);
        Assert.False(cached);
    }

    [Fact]
    public void AfterALinkWithAnUnknownTokenTheUserSignsInAndTheMenuStillOpensTheLobby()
    {
        using var app = new TestApp(boot: false);
        Application.absoluteURL = "https://www.gamesite.example/app?token=unknown";
        Program.Boot();
        // Either the register screen or the OTP login screen may come up, so both are accepted,
        // and from register the test moves on to login.
        Assert.True(app.Until(() => Program.Show().Contains("== Register(Clone)") || Program.Show().Contains("== LoginViaOTP(Clone)")));
        if (Program.Show().Contains("== Register(Clone)")) app.Do("tap Login");
        app.Do("tap LoginViaPassword");
        app.Sees("password: [input]");
        app.Do("type emailOrMobile 9876543210");
        app.Do("type password Password@123");
        app.Do("tap Login");
        app.Sees("Play Now");
        app.Do("tap HowToPlay"); // the tutorial's Skip starts the main menu again
        app.Tap("Info/Next");
        app.Tap("Skip");
        app.Sees("== Lobby(Clone)");
    }

    [Fact]
    public void CarouselBannerTurnsAndOpensItsTargetsAndThePromoPopupOpensItsScreen()
    {
        using var app = Session.Open(Session.Seeded);
        var banner = Program.FindActive("Header/Banner").GetComponent<UnityEngine.UI.Image>();
        // The banner image must finish loading before the first tap.
        Assert.True(app.Until(() => banner.overrideSprite != null));
        app.Do("tap Banner"); // the first banner: an in-app screen
        app.Sees("== AddCash(Clone)");
        app.Do("tap Back");
        Assert.True(app.Until(() => Program.FindActive("PopupPromo") != null));
        app.Do("tap PopupPromo");
        app.Sees("== ReferAFriend(Clone)");
        Assert.True(app.Until(() => Program.FindActive("PopupPromo") == null)); // and closes
        app.Do("tap Back");
        // a banner download still under way when the user's banners clear the list adds to it, so the list may hold more than 3
        Func<int> shown = () => (int)typeof(MainMenuController).GetField("bannerIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainMenuController.instance);
        // The test waits for both the index and the displayed sprite to match, so a tap cannot
        // land while the image still shows the previous banner.
        Assert.True(app.Until(() => shown() == 1 && banner.overrideSprite == GameManager.instance.carouselSprites[1], 20));
        app.Do("tap Banner"); // the carousel has turned to the second: a link
        // The second banner opens an external link instead of a screen.
        Assert.Equal("https://www.gamesite.example/offers", Application.LastOpenedURL);
        Assert.True(app.Until(() => shown() == 2 && banner.overrideSprite == GameManager.instance.carouselSprites[2], 20));
        app.Do("tap Banner"); // the third: MyTransactions
        app.Sees("== MyTransactions(Clone)");
    }
}
