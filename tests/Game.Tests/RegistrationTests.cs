/*
 * Walks start-up, registration, login, update prompts and session handling through the app's real
 * screens, with the shared TestApp.Server answering and recording each request. NewMobile hands
 * out numbers that differ within the run, NewPlayer adds a user ready for cash play, LogIn goes
 * from the register screen to a submitted password login, and Otp enters the code the server last
 * sent. The server is shared, so tests take a mark of Server.Received before acting and look only
 * at later requests through Since. Tests that restart the app copy PlayerPrefs.Folder into a
 * second TestApp, so the saved state survives across both boots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Start, update, registration and login (JOBS.md §3 A and B) through the real screens against the stand-in server.
public class RegistrationTests
{
    /// <summary>
    /// counter only grows, so every number from NewMobile differs from the ones before it.
    /// </summary>
    static int counter;
    static StandInHandle Server => TestApp.Server;
    /// <summary>
    /// The result is 95123 followed by the counter padded to five digits, so the third call gives
    /// 9512300003, which is ten digits as the mobile check requires.
    /// </summary>
    static string NewMobile() => "95123" + (++counter).ToString("D5");

    /// <summary>A new user who may sit at a cash table: balance and the PAN details the lobby asks for.</summary>
    static string NewPlayer()
    {
        string mobile = NewMobile();
        User u = Server.AddUser(mobile, null, "Password@123");
        // The deposit and PAN fields are filled so the lobby's details and balance gates let this
        // user through.
        u.Deposit = 5000; u.PanState = "Goa"; u.PanName = "A Player"; u.PanNumber = "ABCDE1234F";
        return mobile;
    }

    /// <summary>
    /// Returns the requests recorded after a count taken earlier, which leaves out those from other
    /// tests and from earlier steps.
    /// </summary>
    static List<ReceivedRequest> Since(int mark) => Server.Received.Skip(mark).ToList();

    /// <summary>
    /// Expects to start on the register screen and leaves the test right after the login tap, so
    /// the caller checks where it lands.
    /// </summary>
    static void LogIn(TestApp app, string id, string password = "Password@123")
    {
        app.Sees("== Register(Clone)");
        app.Tap("Login");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("LoginViaPassword");
        app.Sees("password: [input]");
        app.Tap("emailOrMobile", id);
        app.Tap("password", password);
        app.Tap("Login");
    }

    static void Otp(TestApp app, string mobile)
    {
        app.Sees("OTP sent to your mobile number : " + mobile);
        // The code typed is the last one the server generated for this mobile.
        app.Tap("otp", Server.LastOtp(mobile));
        app.Tap("Submit");
    }

    [Fact]
    public void ANewUserRegistersWithTheSignUpOtpAndTheSavedSessionReopensTheLobby()
    {
        // folder keeps the first app's PlayerPrefs location for the restart.
        string mobile = NewMobile(), folder;
        using (var app = new TestApp())
        {
            app.Sees("== Register(Clone)");
            app.Tap("MobileNo", mobile);
            app.Tap("Register");
            Otp(app, mobile);
            app.Sees("== Lobby(Clone)");
            // The phone counts as verified only after the OTP step.
            Assert.True(Server.FindUser(mobile).PhoneVerified);
            folder = PlayerPrefs.Folder;
        }
        int mark = Server.Received.Count;
        using (var app = new TestApp(boot: false))
        {
            PlayerPrefs.Folder = folder;
            Program.Boot();
            app.Sees("== Lobby(Clone)");
            // Reopening with the saved session must fetch these four endpoints again.
            string[] paths = { "/api/users/details", "/api/config/search", "/api/users/refer/friend", "/api/login" };
            // The message argument prints every request since the mark when the wait fails.
            Assert.True(app.Until(() => paths.All(p => Since(mark).Any(r => r.Path == p))), string.Join("\n", Since(mark)));
        }
    }

    [Fact]
    public void EnterCodeFromLoginRegistersWithTheReferralCode()
    {
        string mobile = NewMobile();
        using var app = new TestApp();
        app.Tap("Login");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("EnterCode");
        app.Sees("ReferralCode: [input]");
        app.Tap("MobileNo", mobile);
        app.Tap("ReferralCode", "REF1001");
        app.Tap("Register");
        Otp(app, mobile);
        app.Sees("== Lobby(Clone)");
        // The signup request must carry both the mobile and the referral code.
        Assert.Contains(Server.Received, r => r.Path == "/api/v1/user/otp/signup" && r.Body.Contains(mobile) && r.Body.Contains("REF1001"));
    }

    [Fact]
    public void LogInWithMobileAndPasswordThenLogOutAndLogInWithEmailAndShownPassword()
    {
        string mobile = NewMobile();
        Server.AddUser(mobile, mobile + "@mail.example", "Secret@123");
        using var app = new TestApp();
        LogIn(app, mobile, "Secret@123");
        app.Sees("== Lobby(Clone)");
        app.Tap("Profile");
        app.Tap("Logout");
        app.Sees("Are you sure you want to logout?");
        app.Tap("Yes");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("LoginViaPassword");
        InputField password = Program.FindActive("password").GetComponent<InputField>();
        // The password starts masked, and ShowPassword switches it to plain text.
        Assert.Equal(InputField.ContentType.Password, password.contentType);
        app.Tap("ShowPassword");
        Assert.Equal(InputField.ContentType.Standard, password.contentType);
        app.Tap("emailOrMobile", mobile + "@mail.example");
        app.Tap("password", "Secret@123");
        app.Tap("Login");
        app.Sees("== Lobby(Clone)");
    }

    [Fact]
    public void LogInWithOtpResendsAfterTheTwentySecondLockAndChangesTheNumber()
    {
        using var app = new TestApp();
        app.Tap("Login");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("emailOrMobile", "9876543210");
        app.Tap("Login");
        // Matches the countdown while it reads 00:10 to 00:19, and during that time the ReSend
        // button is absent.
        app.Sees("resendOtpText: 00:1");
        Assert.Null(Program.FindActive("ReSend"));
        // Moving 20 seconds past the lock should bring ReSend up.
        app.Skip(20);
        Assert.True(app.Until(() => Program.FindActive("ReSend") != null));
        string first = Server.LastOtp("9876543210");
        app.Tap("ReSend");
        app.Sees("OTP resent successfully");
        // A resend must issue a new code rather than repeat the old one.
        Assert.NotEqual(first, Server.LastOtp("9876543210"));
        app.Tap("Ok");
        // ChangeNumber returns to the login screen to enter the number again.
        app.Tap("ChangeNumber");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("emailOrMobile", "9876543210");
        app.Tap("Login");
        Otp(app, "9876543210");
        app.Sees("== Lobby(Clone)");
    }

    [Fact]
    public void ForgotPasswordShowsTheServerStatusAndItsLoginButtonOpensLoginViaPassword()
    {
        using var app = new TestApp();
        app.Tap("Login");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("ForgotPassword");
        app.Tap("email", "player@mail.example");
        app.Tap("Submit");
        // The status shown names the address from the form.
        app.Sees("A password reset link has been sent to player@mail.example");
        // Yes on the reset message opens the password login.
        app.Tap("Yes");
        app.Sees("password: [input]");
    }

    [Theory]
    [InlineData("LoginWithFacebook", "1")]
    [InlineData("LoginWithGoogle", "2")]
    [InlineData("AppleLogin", "3")]
    public void SocialSignInLogsInThroughTheSignInStandIn(string button, string regType)
    {
        // The mark is taken before the app exists, so its boot requests are counted too.
        int mark = Server.Received.Count;
        using var app = new TestApp();
        app.Sees("== Register(Clone)");
        app.Tap(button);
        app.Sees("== Lobby(Clone)");
        // The auth body holds a serialized tuple, so the key is Item1, and its value is the
        // regType for that button: 1, 2 or 3.
        Assert.Contains(Since(mark), r => r.Path == "/api/v3/user/auth" && r.Body.Contains("\"Item1\":\"" + regType + "\""));
    }

    [Fact]
    public void AFacebookLoginKeptOnTheDeviceSignsInWithItsToken()
    {
        string folder;
        using (var app = new TestApp(boot: false)) // an earlier run signed in to Facebook and stopped before the game's login
        {
            // The SDK login runs with no game boot, so its token is all that remains in the saved
            // folder.
            Facebook.Unity.FB.LogInWithReadPermissions();
            Assert.True(app.Until(() => Facebook.Unity.FB.IsLoggedIn));
            folder = PlayerPrefs.Folder;
        }
        using (var app = new TestApp(boot: false))
        {
            // Reusing the folder lets the second app find the kept token, and LoginWithFacebook
            // signs in with it.
            PlayerPrefs.Folder = folder;
            Program.Boot();
            app.Sees("== Register(Clone)");
            app.Tap("LoginWithFacebook");
            app.Sees("== Lobby(Clone)");
        }
    }

    [Fact]
    public void TheExitPromptQuitsOnYes()
    {
        using var app = new TestApp();
        app.Sees("== Register(Clone)");
        // "back" is the device back key, which asks before exiting.
        app.Do("back");
        app.Sees("Are you sure you want to exit?");
        app.Tap("Yes");
        Assert.True(app.Until(() => Application.HasQuit));
    }

    [Fact]
    public void AnOlderAppShowsTheUpdateScreenAndMaintenanceItsMessage()
    {
        // s is shared with every later test, so the finally block puts all three settings back.
        ServerState s = Server.State;
        string mobile = NewPlayer();
        try
        {
            // The server now reports version 1.2, and the update screen names it.
            s.AppVersion = "1.2";
            using (var app = new TestApp())
            {
                app.Sees("New version found (Version : 1.2)");
                // Cancel dismisses an optional update, and the same prompt comes back when Play is
                // tapped.
                app.Tap("Cancel");
                Assert.True(app.Until(() => Program.FindActive("ForceUpdate") == null));
                LogIn(app, mobile);
                app.Sees("Play Now");
                app.Tap("Play");
                app.Sees("New version found (Version : 1.2)");
                app.Do("back");
                Assert.True(app.Until(() => Program.FindActive("ForceUpdate") == null));
            }
            // A forced update has no Cancel, and its button opens the download link and quits.
            s.ForceUpdate = true;
            using (var app = new TestApp())
            {
                app.Sees("New version found (Version : 1.2)");
                Assert.Null(Program.FindActive("Cancel"));
                app.Tap("ForceUpdate");
                Assert.True(app.Until(() => Application.HasQuit));
                Assert.Equal("https://gamesite.example/download/app.apk", Application.LastOpenedURL);
            }
            // Maintenance shows its message at start and again on Play.
            s.AppVersion = "1.0"; s.ForceUpdate = false; s.Maintenance = true;
            using (var app = new TestApp())
            {
                app.Sees("The game is under maintenance. Please try again later.");
                app.Tap("Ok");
                LogIn(app, mobile);
                app.Sees("Play Now");
                int mark = Server.Received.Count;
                app.Tap("Play");
                app.Sees("The game is under maintenance. Please try again later.");
                // Play asks /api/getSettings again, so the maintenance check is redone when the
                // user tries to play.
                Assert.Contains(Since(mark), r => r.Path == "/api/getSettings");
            }
        }
        finally { s.AppVersion = "1.0"; s.ForceUpdate = false; s.Maintenance = false; }
    }

    [Fact]
    public void AnExpiredSessionLogsOutWithItsMessage()
    {
        string mobile = NewPlayer();
        using var app = new TestApp();
        LogIn(app, mobile);
        app.Sees("== Lobby(Clone)");
        // Dropping the token under the lock makes the server forget this session.
        lock (Server.State) Server.State.AuthTokens.Remove(PlayerDataManager.GetPlayerData().authToken);
        app.Skip(30); // the session is checked every 30 s
        app.Sees("Your session has expired. Please login again");
        app.Tap("Ok");
        app.Sees("== LoginViaOTP(Clone)");
        // The cached profile must be marked signed out as well.
        Assert.False(PlayerDataManager.GetPlayerData().IsLogedIn());
    }

    [Fact]
    public void AfterLoginTheResumeCheckRejoinsARunningGame()
    {
        // The running game is tied to the first room and to a table id built from the mobile.
        string mobile = NewMobile(), room = (string)Server.State.Rooms[0]["roomId"];
        User user = Server.AddUser(mobile, null, "Password@123");
        Server.SetRunningGame(user.Id, room, "T-" + mobile);
        using var app = new TestApp();
        LogIn(app, mobile);
        // The reconnect request must name that table id.
        Assert.True(app.Until(() => Server.Received.Any(r => r.Event == "userReconnect" && r.Body.Contains("T-" + mobile))));
        // An InGameManager appearing shows that the game screen opened.
        Assert.True(app.Until(() => UnityEngine.Object.FindObjectOfType<InGameManager>() != null));
    }

    [Fact]
    public void HarmlessMistakesShowTheirMessages()
    {
        using var app = new TestApp();
        // Check waits for the message, taps Ok, then waits for it to close, so the next step
        // starts with no dialog open.
        void Check(string message) { app.Sees("Desc: " + message); app.Tap("Ok"); Assert.True(app.Until(() => !Program.Show().Contains("Desc: " + message))); }
        app.Sees("== Register(Clone)");
        app.Tap("Register");
        Check("All fields are required");
        app.Tap("MobileNo", "12345");
        app.Tap("Register");
        Check("Please enter valid mobile no");
        app.Tap("MobileNo", "9876543210");
        app.Tap("Register");
        // The seeded number already exists, so the server refuses to register it again.
        Check("This mobile number is already registered, please login");
        app.Tap("Login");
        app.Sees("== LoginViaOTP(Clone)");
        app.Tap("LoginViaPassword");
        app.Sees("password: [input]");
        app.Tap("Login");
        Check("All fields are required");
        app.Tap("emailOrMobile", "player@mail");
        app.Tap("password", "x");
        app.Tap("Login");
        // "player@mail" has no dot after the @, so it fails the email check before the password is
        // looked at.
        Check("Please enter valid email");
        app.Tap("emailOrMobile", "player@mail.example");
        app.Tap("password", "Wrong@123");
        app.Tap("Login");
        Check("Invalid password");
        app.Tap("LoginViaOTP");
        Assert.True(app.Until(() => Program.FindActive("password") == null));
        app.Tap("emailOrMobile", "9876543210");
        app.Tap("Login");
        app.Sees("== OTPVerification(Clone)");
        app.Tap("Submit");
        Check("Please enter OTP");
        // An all-zero code is expected not to match the code that was sent.
        app.Tap("otp", "000000");
        app.Tap("Submit");
        Check("Invalid OTP");
    }
}
