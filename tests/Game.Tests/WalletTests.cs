/*
 * UI tests for adding cash with coupons and payment pages, the wallet and withdrawals, KYC
 * verification, password change and the transactions list, each driven through the real screens.
 * Session.New creates a server user and Session.Open signs that user in. WithMiniKyc also fills
 * the PAN details, email and balances under the State lock. Orders are read from TestApp.Server
 * and marked paid there while State.PayWindow keeps the payment page waiting. Dispose clears the
 * cached player profile after each test so the next one starts signed out.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Wallet and payments, KYC, profile and transactions (JOBS.md §3 D, E, F) through the real screens.
public class WalletTests : System.IDisposable
{
    public void Dispose() => PlayerDataManager.SetPlayerData(null); // leaves no signed-in profile cached for the next test

    static User WithMiniKyc(string mobile, double deposit = 0, double winnings = 0)
    {
        User u = Session.New(mobile);
        // Written under the State lock because the server reads users while requests are handled;
        // deposit and winnings default to 0.
        lock (TestApp.Server.State) { u.PanName = "Ravi Kumar"; u.PanNumber = "PQRSX6789K"; u.PanState = "Goa"; u.Email = mobile + "@mail.example"; u.Deposit = deposit; u.Withdrawable = winnings; }
        return u;
    }

    [Fact]
    public void AddCashAppliesAndDropsCouponsThenAnUnpaidPaymentFails()
    {
        using var app = Session.Open(WithMiniKyc("9000000611"));
        app.Do("tap AddCash");
        app.Sees("Desc: Get 25 bonus"); // the coupons have come
        app.Do("tap ViewCoupons");
        app.Sees("CountTxt: (2)");
        app.Do("tap Coupon(Clone)"); // FLAT25: the amount becomes its minimum, the server validates
        app.Sees("couponCode: FLAT25");
        // Choosing FLAT25 sets the amount to that coupon's minimum deposit, 200.
        app.Sees("amountField: [input] 200");
        app.Do("type amountField 6000"); // out of its range: dropped
        Assert.True(app.Until(() => !Program.Show().Contains("couponCode: FLAT25")));
        app.Do("tap ViewCoupons");
        app.Do("tap Coupon(Clone)");
        app.Sees("couponCode: FLAT25");
        app.Do("tap Cross");
        Assert.True(app.Until(() => !Program.Show().Contains("couponCode: FLAT25")));
        app.Do("type amountField 10");
        app.Do("tap AddCash");
        // 10 is under the 25 minimum, so AddCash warns and does not go on to payment.
        app.Sees("Amount to deposit(Min ₹25)");
        app.Ok();
        app.Do("type amountField 100");
        app.Do("tap ViewCoupons");
        app.Do("tap WELCOME50"); // the first coupon: its box is set up again
        app.Sees("couponCode: WELCOME50");
        app.Do("type amountField 300");
        app.Do("tap AddCash");
        // The payment screen shows the typed 300.
        app.Sees("AmountText: ₹300");
        app.Do("tap PayTM");
        // The order is not paid, so the attempt ends as failed.
        app.Sees("Your transaction failed.");
        app.Ok();
        app.Do("tap AddCash");
        app.Do("tap CashFree");
        app.Sees("Your transaction failed.");
        // Both attempts left an unpaid order with WELCOME50, one per payment option.
        Assert.Equal(2, TestApp.Server.Orders.Count(o => o.UserId == TestApp.Server.FindUser("9000000611").Id && o.Paid == null && o.Coupon == "WELCOME50"));
    }

    [Fact]
    public void AddCashPaysTheAmountTypedWhileTheCouponWasChecked()
    {
        using var app = Session.Open(WithMiniKyc("9000000614"));
        app.Do("tap AddCash");
        app.Sees("Desc: Get 25 bonus");
        app.Do("tap ViewCoupons");
        app.Do("tap Coupon(Clone)"); // FLAT25: the amount becomes its minimum, 200, and the server checks it
        app.Do("type amountField 500"); // before the check answers
        app.Sees("couponCode: FLAT25");
        app.Do("tap AddCash"); // the coupon is checked again, for 500
        app.Sees("Text: Google Pay");
        // The payment screen uses 500, the amount typed last, not the 200 that the coupon set.
        Assert.Equal("₹500", Program.FindActive("PaymentGateways/Panel/AmountText").GetComponent<Text>().text);
        app.Sees("amountField: [input] 500");
    }

    [Fact]
    public void AddCashListsAndAppliesACouponWithoutAMinimumDeposit()
    {
        // A coupon with a maximum deposit but no minimum, put first in the server's list and
        // removed in finally so that later tests see the usual coupons.
        JObject anyAmount = JObject.Parse("{code:'ANYAMOUNT',title:'Any amount',subTitle:'On any deposit',rangeTitle:'up to 5000',maxDepositAmount:5000,autoApplied:false,"
            + "usage:'Once',endTime:'31/12/2099 23:59:59',sortOrder:0,rummyDescription:'Get 10 bonus',activePercent:false,fixedAmount:10,maxOfferAmount:10,walletType:1,dealType:0,showTime:false}");
        lock (TestApp.Server.State) TestApp.Server.State.Coupons.Insert(0, anyAmount);
        try
        {
            using var app = Session.Open(WithMiniKyc("9000000616"));
            app.Do("tap AddCash");
            app.Sees("Desc: Get 25 bonus"); // the coupons listed after it
            app.Do("type amountField 300");
            app.Do("tap ViewCoupons");
            // The row joins the coupon's subTitle and rangeTitle.
            app.Sees("Amount: On any deposit up to 5000");
            app.Do("tap ANYAMOUNT");
            app.Sees("couponCode: ANYAMOUNT");
            // With no minimum to enforce, applying the coupon leaves the typed 300 as it is.
            app.Sees("amountField: [input] 300");
        }
        finally { lock (TestApp.Server.State) TestApp.Server.State.Coupons.Remove(anyAmount); }
    }

    [Fact]
    public void AddCashShowsWhyAnOrderRequestFailed()
    {
        using var app = Session.Open(WithMiniKyc("9000000615"));
        app.Do("tap AddCash");
        app.Sees("Desc: Get 25 bonus");
        app.Do("type amountField 300");
        app.Do("tap AddCash");
        app.Sees("Text: Google Pay");
        Application.internetReachability = NetworkReachability.NotReachable; // the connection drops
        try
        {
            app.Do("tap UpiApp(Clone)");
            app.Sees("Internet connection not found");
            app.Ok();
            // A payment option on the gateway screen reports the lost connection in the same way
            // as the UPI app.
            app.Do("tap PayTM");
            app.Sees("Internet connection not found");
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    [Fact]
    public void APaymentMarkedPaidRefreshesTheBalanceAndShowsTransactions()
    {
        User u = WithMiniKyc("9000000612");
        TestApp.Server.State.PayWindow = TimeSpan.MaxValue; // the page waits for the payment the test marks
        using var app = Session.Open(u);
        app.Do("tap AddCash");
        app.Sees("Desc: Get 25 bonus");
        // Typing nothing clears the field, so the quick amounts add from 0: 100 + 500 = 600.
        app.Do("type amountField");
        app.Do("tap Add100");
        app.Do("tap Add500"); // the quick amounts add up
        app.Do("tap AddCash");
        app.Do("tap PayTM");
        Order order = null;
        // Polls until the payment page has created this user's first order.
        Assert.True(app.Until(() => (order = TestApp.Server.Orders.FirstOrDefault(o => o.UserId == u.Id)) != null));
        // Marking the order paid is what lets the waiting page report success.
        TestApp.Server.MarkPaid(order.OrderId);
        app.Sees("Your transaction was successful.");
        app.Ok();
        app.Sees("== MyTransactions(Clone)");
        app.Sees("Amount: ₹600");
        // The refreshed profile balance equals the 600 that was paid.
        Assert.Equal(600, PlayerDataManager.GetPlayerData().availableTotalBalance);
    }

    [Fact]
    public void WalletShowsBalancesAndWithdrawChecksKycAmountThenConfirmsWithTds()
    {
        // A user with only a deposit and no KYC approval: Withdraw sends them to the KYC screen.
        using (var app = Session.Open(WithMiniKyc("9000000621", deposit: 40)))
        {
            app.Do("tap AddCash");
            app.Do("tap Wallet");
            app.Sees("== Wallet(Clone)");
            app.Sees("₹40");
            app.Do("tap Withdraw");
            app.Sees("You need KYC approval to initiate withdrawals.");
            app.Ok("Ok");
            app.Sees("== KYC(Clone)");
        }
        User u = WithMiniKyc("9000000622", winnings: 300);
        // Email, PAN and bank are all verified and the bank details are filled, so the withdraw
        // form opens with 300 in winnings.
        lock (TestApp.Server.State) { u.EmailVerified = u.PanVerified = u.BankVerified = true; u.BankName = "Ravi Kumar"; u.BankAcc = "998877665544"; u.BankIfsc = "HDFC0000001"; }
        using var app2 = Session.Open(u);
        app2.Do("tap RightSideMenu");
        app2.Do("tap Withdraw");
        app2.Sees("winningAmtText: ₹300.00");
        app2.Do("tap Submit");
        app2.Sees("Please enter amount for withdrawal");
        app2.Ok();
        app2.Do("type amountField 50");
        app2.Do("tap Submit");
        // 50 is under the 100 minimum.
        app2.Sees("Minimum withdrawal amount is ₹100");
        app2.Ok();
        app2.Do("type amountField 150");
        app2.Do("tap Submit");
        // The quote for 150 has no TDS deducted.
        app2.Sees("tdsDeductedTxt: ₹0");
        app2.Do("type amountField 250"); // an edit while the quote is open: the quoted 150 is withdrawn
        app2.Do("tap Request/Withdraw");
        Assert.True(app2.Until(() => Program.FindActive("Popup/Confirmation") != null));
        // 300 - 150 = 150 is left in Withdrawable.
        Assert.Equal(150, TestApp.Server.FindUser("9000000622").Withdrawable);
    }

    [Fact]
    public void KycVerifiesEmailAndPhoneWithOtps()
    {
        using var app = Session.Open(Session.New("9000000631"));
        app.Do("tap Profile");
        app.Do("tap KYC");
        app.Sees("Heading: KYC Details");
        app.Do("tap Email");
        app.Do("type mailId not-an-email");
        app.Do("tap Submit");
        app.Sees("Please enter valid email");
        app.Ok();
        app.Do("type mailId kyc631@mail.example");
        app.Do("tap Submit");
        app.Sees("resendCountDown");
        // LastOtp reads the code the server sent to that email address.
        app.Do("type OTP " + TestApp.Server.LastOtp("kyc631@mail.example"));
        app.Do("tap Submit");
        Assert.True(app.Until(() => TestApp.Server.FindUser("9000000631").EmailVerified));
        app.Sees("email: kyc631@mail.example");
        app.Do("tap Phone");
        app.Do("type mobileNo 9000000632");
        app.Do("tap Submit");
        app.Sees("resendCountDown");
        app.Do("type OTP 000000");
        app.Do("tap Submit");
        // A wrong code is refused, and the number stays unverified.
        app.Sees("Invalid OTP");
        app.Ok();
        Assert.NotNull(TestApp.Server.FindUser("9000000631")); // the old number logs in until the new one is verified
        app.Do("type OTP " + TestApp.Server.LastOtp("9000000632"));
        app.Do("tap Submit");
        // Once the code is accepted, the user is found under the new number, with it marked
        // verified.
        Assert.True(app.Until(() => TestApp.Server.FindUser("9000000632")?.PhoneVerified == true));
    }

    [Fact]
    public void ProfileChangesThePasswordAfterItsChecksAndTransactionsAreListed()
    {
        using var app = Session.Open(WithMiniKyc("9000000641", deposit: 75));
        // A 75 deposit transaction, which the transactions list shows at the end of the test.
        lock (TestApp.Server.State) TestApp.Server.State.AddTxn(TestApp.Server.FindUser("9000000641"), "DEPOSIT", 75, 0);
        app.Do("tap Profile");
        app.Sees("depositBalance: 75.00");
        app.Do("tap ChnagePassword");
        app.Do("tap Submit");
        app.Sees("All fields are required");
        app.Ok();
        app.Do("type oldPassword Password@123");
        app.Do("type newPassword short");
        app.Do("type confirmPassword short");
        app.Do("tap Submit");
        // short has 5 characters, under the 8 required.
        app.Sees("Password must contains atleast 8 characters");
        app.Ok();
        app.Do("type newPassword NewSecret@1");
        app.Do("type confirmPassword NewSecret@2");
        app.Do("tap Submit");
        // The confirmation differs from the new password.
        app.Sees("Password does not matched");
        app.Ok();
        app.Do("type confirmPassword NewSecret@1");
        app.Do("tap Submit");
        // The server stores the new password only after all the checks pass.
        Assert.True(app.Until(() => TestApp.Server.FindUser("9000000641").Password == "NewSecret@1"));
        app.Do("tap Back");
        app.Do("tap RightSideMenu");
        app.Do("tap MyTransactions");
        app.Sees("Amount: ₹75");
    }

    [Fact]
    public void AUpiAppPaymentIsPendingUntilMarkedPaidThenSucceeds()
    {
        User u = WithMiniKyc("9000000613");
        using var app = Session.Open(u);
        app.Do("tap AddCash");
        app.Sees("Desc: Get 25 bonus");
        app.Do("type amountField 300");
        app.Do("tap AddCash");
        app.Sees("Text: Google Pay"); // the stand-in device's UPI apps
        app.Do("tap UpiApp(Clone)");
        // Without a long PayWindow, the UPI payment ends pending.
        app.Sees("Your transaction is pending.");
        app.Ok();
        TestApp.Server.State.PayWindow = TimeSpan.MaxValue; // the app waits for the payment the test marks
        app.Do("tap UpiApp(Clone)");
        Order order = null;
        // The retry is the second order of this user, after the pending one.
        Assert.True(app.Until(() => (order = TestApp.Server.Orders.Where(o => o.UserId == u.Id).Skip(1).FirstOrDefault()) != null));
        TestApp.Server.MarkPaid(order.OrderId);
        app.Sees("Your transaction was successful.");
        app.Ok();
        app.Sees("== MyTransactions(Clone)");
        // Balance is 300 after the order is paid.
        Assert.Equal(300, PlayerDataManager.GetPlayerData().availableTotalBalance);
    }

    [Fact]
    public void TransactionsLoadPagesOnScrollAndFilterByTypeDateAndAmount()
    {
        User u = Session.New("9000000661");
        lock (TestApp.Server.State)
        {
            // One 600 WIN dated 12 days back, then 24 amounts of 10 to 33 where every third (i =
            // 0, 3 … 21) is a WIN, which makes 8 recent WINs.
            TestApp.Server.State.AddTxn(u, "WIN", 600, 0).CreatedOn = DateTime.UtcNow.AddDays(-12);
            for (int i = 0; i < 24; i++) TestApp.Server.State.AddTxn(u, i % 3 == 0 ? "WIN" : "DEPOSIT", 10 + i, 0);
        }
        using var app = Session.Open(u);
        app.Do("tap RightSideMenu");
        app.Do("tap MyTransactions");
        Transform rows = Program.FindActive("List/Content").transform;
        ScrollRect list = Program.FindActive("List").GetComponent<ScrollRect>();
        // The first page holds 20 rows.
        Assert.True(app.Until(() => rows.childCount == 20));
        app.Do("scroll List"); // the next page
        // Scrolling to the end loads the next page, which brings the list to 24 rows.
        Assert.True(app.Until(() => rows.childCount == 24));
        list.verticalNormalizedPosition = 1;
        app.Do("tap Filter");
        app.Do("tap WIN");
        app.Do("tap Amount/Descending");
        app.Do("tap FromDate");
        // A from-date 14 days back, so the 12-day-old WIN is inside the range.
        app.Do("pick " + DateTime.Now.AddDays(-14).ToString("dd-MM-yyyy"));
        app.Do("tap Apply");
        // WINs in descending order: the largest recent one is 31 (i = 21).
        Assert.True(app.Until(() => rows.childCount == 6 && rows.GetChild(0).Find("Amount").GetComponent<Text>().text == "₹31.00")); // the first page's WINs
        app.Do("scroll List");
        // 9 rows = 8 recent WINs + the 600 one, which as the largest heads the list.
        Assert.True(app.Until(() => rows.childCount == 9 && rows.GetChild(0).Find("Amount").GetComponent<Text>().text == "₹600.00")); // and the 12 days old one
    }

    [Fact]
    public void TransactionsIgnoreTheOldFiltersPageThatAnswersAfterANewFilter()
    {
        User u = Session.New("9000000662");
        // 30 transactions: 10 WINs and 20 deposits.
        lock (TestApp.Server.State) for (int i = 0; i < 30; i++) TestApp.Server.State.AddTxn(u, i % 3 == 0 ? "WIN" : "DEPOSIT", 10 + i, 0);
        using var app = Session.Open(u);
        app.Do("tap RightSideMenu");
        app.Do("tap MyTransactions");
        Transform rows = Program.FindActive("List/Content").transform;
        ScrollRect list = Program.FindActive("List").GetComponent<ScrollRect>();
        // The first page is loaded and no request is outstanding.
        Assert.True(app.Until(() => rows.childCount == 20 && TestApp.Waiting() == 0));
        app.Do("tap Filter");
        app.Do("tap WIN");
        lock (TestApp.Server.State) // the next page's answer waits
        {
            // Scrolling to the bottom asks for the old filter's page at offset 20, whose answer
            // waits while this lock is held.
            list.verticalNormalizedPosition = 0;
            Assert.True(app.Until(() => TestApp.Server.Received.Any(r => r.Path.EndsWith("/transaction/search") && r.Query.Contains("offset=20"))));
            Application.internetReachability = NetworkReachability.NotReachable; // the new filter's request finds no connection
            try { app.Do("tap Apply"); app.Sees("Internet connection not found"); }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        // Once the lock is released, the old page's answer arrives and nothing is left waiting.
        Assert.True(app.Until(() => TestApp.Waiting() == 0));
        Assert.Equal(0, rows.childCount); // no rows of the old filter's page
    }
}
