/*
 * Drives the KYC and profile screens end to end through a TestApp. Each test opens a session for a
 * mobile number, sends text commands such as "tap X", "type field value" or "pick date", and waits
 * with Until or Sees. It then checks both what the screen shows and what the test server stored
 * for that user. OpenKyc and UploadImage bundle the repeated steps of reaching the KYC Details
 * page and finishing a gallery upload. Every test uses a different mobile number, so no two tests
 * share a server user.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// KYC (resend OTP, PAN, bank) and profile (avatar, referral share/copy), JOBS.md §3 E, F, through the real screens.
public class KycProfileTests : IDisposable
{
    public void Dispose() => PlayerDataManager.SetPlayerData(null); // leaves no signed-in profile cached for the next test

    /// <summary>Opens KYC from Profile for a new user (no PAN or bank details yet).</summary>
    static TestApp OpenKyc(string mobile)
    {
        TestApp app = Session.Open(Session.New(mobile));
        app.Do("tap Profile");
        app.Do("tap KYC");
        // The heading check makes each caller start from the KYC page, so a failed navigation
        // fails here rather than at a later tap.
        app.Sees("Heading: KYC Details");
        return app;
    }

    /// <summary>Picks an image in the gallery stand-in and waits for its upload to complete.</summary>
    static void UploadImage(TestApp app, string screen)
    {
        app.Do("tap ChooseImageFromGallary");
        app.Tap("Gallery");
        // The wait ends when an active UploadComplete object appears under the given screen, for
        // example "Pan/UploadComplete", so the caller's Submit goes out only after the upload
        // finished.
        Assert.True(app.Until(() => Program.FindActive(screen + "/UploadComplete") != null));
    }

    [Fact]
    public void KycResendsTheEmailOtp()
    {
        using var app = OpenKyc("9000000651");
        app.Do("tap Email");
        app.Do("type mailId kyc651@mail.example");
        app.Do("tap Submit");
        app.Sees("resendCountDown");
        // The first OTP is kept so the later wait can tell the resent one apart from it.
        string first = TestApp.Server.LastOtp("kyc651@mail.example");
        app.Skip(202); // the OTP countdown runs 200 s
        app.Do("tap ReSend");
        // Until polls until the server holds a different OTP for the address, which shows that
        // ReSend requested a new one.
        Assert.True(app.Until(() => TestApp.Server.LastOtp("kyc651@mail.example") != first));
        app.Sees("resendCountDown: (");
        // The newest OTP from the server is typed, so verification passes only with the resent
        // code.
        app.Do("type OTP " + TestApp.Server.LastOtp("kyc651@mail.example"));
        app.Do("tap Submit");
        app.Sees("mailStatus: Verified");
    }

    [Fact]
    public void KycSubmitsPanWithStateDobAndImage()
    {
        using var app = OpenKyc("9000000652");
        app.Do("tap Pan");
        Transform first = null;
        // The state list fills in later, so Until keeps polling and captures the first option's
        // Transform once it is active; its parent holds all the options.
        Assert.True(app.Until(() => (first = Program.FindActive("Options/0")?.transform) != null));
        Transform options = first.parent;
        // The number of options after the first opening must match after going back and opening
        // Pan again.
        int states = options.childCount;
        app.Do("back");
        app.Tap("Pan");
        Assert.True(app.Until(() => first == null && options.childCount == states)); // listed again, once
        // The lower-case input is expected to reach the server upper-cased as ABCDE1234F, as the
        // final assertion checks.
        app.Do("type panNo abcde1234f");
        app.Do("type name Ravi Kumar");
        // Options/3 is the fourth state in the list, which the caption then shows as Goa.
        app.Tap("Options/3");
        app.Sees("Caption: Goa");
        app.Do("tap DOB");
        app.Do("pick 05-03-2001");
        app.Sees("Text: 05-03-2001");
        UploadImage(app, "Pan");
        app.Do("tap Submit");
        app.Sees("PAN details submitted successfully");
        app.Ok();
        // The profile masks the ten-character PAN as six Xs followed by its last four characters,
        // 234F.
        app.Sees("pan: XXXXXX234F");
        User u = TestApp.Server.FindUser("9000000652");
        Assert.Equal(("ABCDE1234F", "Goa", "05-03-2001"), (u.PanNumber, u.PanState, u.PanDob));
        Assert.True(u.Docs.ContainsKey("pan"));
    }

    [Fact]
    public void KycSubmitsBankWithDocumentImage()
    {
        using var app = OpenKyc("9000000653");
        app.Do("tap Bank");
        app.Do("type accoNo 112233445566");
        app.Do("type confirmAccNo 112233445566");
        app.Do("type name Ravi Kumar");
        app.Do("type ifscCode hdfc0000001");
        app.Do("tap documentType");
        app.Do("tap Cheque");
        UploadImage(app, "Bank");
        app.Do("tap Submit");
        app.Sees("Bank details submitted successfully");
        app.Ok();
        // The twelve-digit account number shows as eight Xs followed by its last four digits,
        // 5566.
        app.Sees("bank: XXXXXXXX5566");
        User u = TestApp.Server.FindUser("9000000653");
        // The IFSC typed in lower case is expected to be stored upper-cased.
        Assert.Equal(("112233445566", "HDFC0000001"), (u.BankAcc, u.BankIfsc));
        // The uploaded document is stored under the chosen document type, Cheque.
        Assert.True(u.Docs.ContainsKey("Cheque"));
    }

    [Fact]
    public void KycBankSendsAnAccentedNameAsTyped()
    {
        using var app = OpenKyc("9000002902");
        app.Do("tap Bank");
        // Unlike the previous test, the document type and image come before the text fields; the
        // test checks that the accented name reaches the server unchanged.
        app.Do("tap documentType");
        app.Do("tap Cheque");
        UploadImage(app, "Bank");
        app.Do("type name José Núñez");
        app.Do("type accoNo 112233445577");
        app.Do("type confirmAccNo 112233445577");
        app.Do("type ifscCode hdfc0000001");
        app.Do("tap Submit");
        app.Sees("Bank details submitted successfully");
        Assert.Equal("José Núñez", TestApp.Server.FindUser("9000002902").BankName);
    }

    [Fact]
    public void KycPanImageTheServerRejectsIsNotTakenAsUploaded()
    {
        using var app = OpenKyc("9000000657");
        app.Do("tap Pan");
        app.Do("type panNo ABCDE1234F");
        Assert.True(app.Until(() => TestApp.Waiting() == 0)); // the Profile tap's session check has its answer
        lock (TestApp.Server.State) // the session ends on the server, which then refuses the upload
            foreach (string token in TestApp.Server.State.AuthTokens.Where(t => t.Value == TestApp.Server.State.FindUser("9000000657").Id).Select(t => t.Key).ToList())
                TestApp.Server.State.AuthTokens.Remove(token);
        app.Do("tap ChooseImageFromGallary");
        app.Tap("Gallery");
        // The server's refusal of the upload surfaces as this session-expired message.
        app.Sees("Session expired, please login again");
        app.Skip(1); // the upload bar's own 0.1 s polls
        Assert.Null(Program.FindActive("Pan/UploadComplete"));
        // An absent UploadComplete marker and an empty stored PAN number show that the refused
        // upload left no state behind.
        Assert.Equal("", PlayerPrefs.GetString("UserPanNumber"));
    }

    [Fact]
    public void MiniKycKeepsTheStateAlreadyStored()
    {
        User u = Session.New("9000000658");
        // The state and email are set on the server user, under the state lock, before the app
        // opens, so the session starts with both already stored.
        lock (TestApp.Server.State) { u.PanState = "Goa"; u.Email = "kyc658@mail.example"; }
        using var app = Session.Open(u);
        app.Do("tap AddCash");
        app.Sees("Please select your state to continue");
        Assert.Null(Program.FindActive("Fields/State")); // already stored: not asked
        app.Do("type FirstName Ravi Kumar");
        app.Do("type PanNumber abcde1234f");
        // The test waits until Submit becomes interactable before tapping it.
        Assert.True(app.Until(() => Program.FindActive("Panel/Submit").GetComponent<UnityEngine.UI.Button>().interactable));
        app.Do("tap Submit");
        app.Sees("Details updated successfully");
        app.Ok();
        app.Sees("== AddCash(Clone)");
        // Both the server and the client's cached KYC details must still hold Goa.
        Assert.Equal(("Goa", "Goa"), (TestApp.Server.FindUser("9000000658").PanState, PlayerDataManager.GetKYCDetails().panDetails.stateOnPan));
    }

    [Fact]
    public void KycPanAndBankFormsRejectWhatTheyCheck()
    {
        using var app = OpenKyc("9000000656");
        // Rejects taps Submit, expects the message and dismisses it. The sequence runs: empty form
        // gives "All fields are required", ABC12 gives invalid PAN, name Ra gives invalid name,
        // and Ravi gives the missing-image message.
        void Rejects(string text) { app.Do("tap Submit"); app.Sees(text); app.Ok(); }
        app.Do("tap Pan");
        Rejects("All fields are required");
        app.Do("type panNo ABC12");
        app.Do("type name Ra");
        app.Tap("Options/0");
        app.Do("tap DOB");
        app.Do("pick 01-01-2000");
        Rejects("Please enter valid pan details");
        app.Do("type panNo ABCDE1234F");
        Rejects("Please enter valid name");
        app.Do("type name Ravi");
        Rejects("Please upload pan card image");
        app.Do("tap Back");
        app.Do("tap Bank");
        app.Do("type accoNo 998877665544");
        app.Do("type confirmAccNo 112234");
        app.Do("type name Ravi");
        app.Do("type ifscCode HDFC0000001");
        // The account numbers 998877665544 and 112234 differ, so the mismatch message is expected
        // before the image check.
        Rejects("Account no does not matched");
        app.Do("type confirmAccNo 998877665544");
        Rejects("Please upload document image");
        app.Do("tap ChooseImageFromGallary");
        // Without a document type chosen, the gallery tap is answered with this prompt instead of
        // opening an upload.
        app.Sees("Please select document type");
    }

    [Fact]
    public void ProfileChangesTheAvatarFromPresetAndGallery()
    {
        using var app = Session.Open(Session.New("9000000654"));
        app.Do("tap Profile");
        app.Tap("ChangeProfilePicture");
        app.Do("tap Avatar2");
        app.Sees("Profile picture updated successfully");
        app.Ok();
        string preset = TestApp.Server.FindUser("9000000654").ImageUrl;
        // A preset avatar is stored as a URL containing /images/.
        Assert.Contains("/images/", preset);
        app.Do("tap ChangeProfilePicture");
        app.Do("tap ChooseFromGallery");
        app.Tap("Gallery");
        // The gallery upload is detected by the stored ImageUrl moving away from the preset one.
        Assert.True(app.Until(() => TestApp.Server.FindUser("9000000654").ImageUrl != preset));
        app.Sees("Profile picture updated successfully");
    }

    [Fact]
    public void ReferralCodeIsSharedAndCopied()
    {
        using var app = Session.Open(Session.New("9000000655"));
        string code = TestApp.Server.FindUser("9000000655").ReferralCode;
        app.Do("tap Profile");
        app.Sees("referralCode: " + code);
        app.Do("tap ShareReferralCode");
        // The shared text needs only to contain the code, but the copy buffer must equal it
        // exactly.
        Assert.Contains(code, NativeFunctionalityIntegration.LastSharedText);
        app.Do("tap Back");
        app.Do("tap RightSideMenu");
        app.Do("tap ReferAFriend");
        app.Sees("inviteCode: " + code);
        app.Do("tap CopyCodeBtn");
        Assert.Equal(code, GUIUtility.systemCopyBuffer);
        app.Sees("Text: Copied");
    }
}
