// Stand-in helper for the sign-in stand-ins (no accounts here): the user named in a setting, "Name <email>"; also built into the stand-in server, which checks the sign-in token by Id.
using System;

internal class StandInUser
{
    public string name, email, id;

    /// <summary>Reads env variable `variable` ("Name &lt;email&gt;", default "Test User &lt;test.user@mail.example&gt;"); id is a number derived from the email.</summary>
    public static StandInUser From(string variable)
    {
        string text = Environment.GetEnvironmentVariable(variable);
        if (string.IsNullOrWhiteSpace(text)) text = "Test User <test.user@mail.example>";
        int lt = text.IndexOf('<'), gt = text.IndexOf('>');
        var user = lt >= 0 && gt > lt
            ? new StandInUser { name = text.Substring(0, lt).Trim(), email = text.Substring(lt + 1, gt - lt - 1).Trim() }
            : new StandInUser { name = text.Trim(), email = "" };
        user.id = Id(user.email.Length > 0 ? user.email : user.name);
        return user;
    }

    /// <summary>The account's number: the sign-in tokens end with it, so the server checks a token from the account alone.</summary>
    public static string Id(string account)
    {
        ulong hash = 14695981039346656037;
        foreach (char c in account.ToLowerInvariant()) hash = (hash ^ c) * 1099511628211;
        return (hash % 9000000000000000UL + 1000000000000000UL).ToString();
    }
}
