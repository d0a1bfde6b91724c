using Xunit;

// The start (JOBS.md §1, §3 A): boot to the first screen through the real classes and views.
public class StartTests
{
    [Fact]
    public void ANewUserBootsToRegisterAndItsLinksOpenTheLoginScreens()
    {
        using var app = new TestApp();
        app.Sees("== Register(Clone)");
        app.Sees("MobileNo: [input]");
        Assert.StartsWith("tapped", app.Do("tap Login"));
        app.Sees("== LoginViaOTP(Clone)");
        app.Do("tap LoginViaPassword");
        app.Sees("password: [input]");
        app.Do("tap ForgotPassword");
        app.Sees("== ForgotPassword(Clone)");
        app.Do("tap Register");
        app.Sees("== Register(Clone)");
        app.Do("back");
        app.Sees("Are you sure you want to exit?");
    }
}
