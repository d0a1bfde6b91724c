// Stand-in for the Google and Apple sign-in SDKs (no SDK here): sign-in succeeds for the user in env STANDIN_GOOGLE_USER / STANDIN_APPLE_USER.
using System;
using UnityEngine;

public static class GoogleSignInSdk
{
    /// <summary>Answers on the main thread with (idToken, email, name) of the user in STANDIN_GOOGLE_USER ("Name &lt;email&gt;").</summary>
    public static void SignIn(Action<string, string, string> onDone, Action<string> onError) => StandInSignIn.SignIn("Google", "STANDIN_GOOGLE_USER", onDone);
    public static void SignOut() => Debug.Log("[stand-in] Google SignOut");
}

public static class AppleSignInSdk
{
    /// <summary>Answers on the main thread with (idToken, email, name) of the user in STANDIN_APPLE_USER ("Name &lt;email&gt;").</summary>
    public static void SignIn(Action<string, string, string> onDone, Action<string> onError) => StandInSignIn.SignIn("Apple", "STANDIN_APPLE_USER", onDone);
    public static void SignOut() => Debug.Log("[stand-in] Apple SignOut");
}

static class StandInSignIn
{
    public static void SignIn(string provider, string variable, Action<string, string, string> onDone)
    {
        var user = StandInUser.From(variable);
        Debug.Log("[stand-in] " + provider + " SignIn as " + user.email);
        EngineLoop.Post(() => onDone?.Invoke(provider.ToLowerInvariant() + "-standin-token-" + user.id, user.email, user.name));
    }
}
