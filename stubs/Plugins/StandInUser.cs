// Stand-in helper for the sign-in stand-ins (no accounts here): the user named in a setting, "Name <email>".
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
        ulong hash = 14695981039346656037;
        foreach (char c in (user.email.Length > 0 ? user.email : user.name).ToLowerInvariant()) hash = (hash ^ c) * 1099511628211;
        user.id = (hash % 9000000000000000UL + 1000000000000000UL).ToString();
        return user;
    }
}
