// Stand-in for the Facebook SDK (Facebook.Unity; no SDK here): logs what it is asked; login succeeds for the user in env STANDIN_FACEBOOK_USER.
// As the SDK, it keeps the login on the device (a file beside the PlayerPrefs) until LogOut, and Init brings it back.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET exists here, and API merely logs the method it is given.
    /// </summary>
    public enum HttpMethod { GET }

    public enum Status { }

    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        string Error { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string Error { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        static FB() => EngineLoop.Resetting += () => { IsInitialized = IsLoggedIn = false; AccessToken.CurrentAccessToken = null; };
        static string Kept => Path.Combine(PlayerPrefs.Folder, "facebook-login");

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[stand-in] FB.Init");
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                if (File.Exists(Kept)) { AccessToken.CurrentAccessToken = new AccessToken { TokenString = File.ReadAllText(Kept) }; IsLoggedIn = true; }
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() => Debug.Log("[stand-in] FB.ActivateApp");

        /// <summary>
        /// Permissions are only logged and never checked: the login always succeeds, unlike the
        /// SDK, where the user can cancel or decline.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var user = StandInUser.From("STANDIN_FACEBOOK_USER");
            Debug.Log("[stand-in] FB.LogInWithReadPermissions(" + string.Join(",", permissions ?? new string[0]) + ") as " + user.email);
            EngineLoop.Post(() =>
            {
                IsLoggedIn = true;
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fb-standin-token-" + user.id };
                Directory.CreateDirectory(PlayerPrefs.Folder);
                File.WriteAllText(Kept, AccessToken.CurrentAccessToken.TokenString);
                callback?.Invoke(new Result { ResultDictionary = { { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", user.id } } });
            });
        }

        /// <summary>Answers "/me..." with id, name and email of the signed-in user; any other query gets an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("[stand-in] FB.API " + method + " " + query);
            var user = StandInUser.From("STANDIN_FACEBOOK_USER");
            var result = new Result();
            if (IsLoggedIn && query.StartsWith("/me"))
            {
                result.ResultDictionary["id"] = user.id;
                result.ResultDictionary["name"] = user.name;
                if (user.email.Length > 0) result.ResultDictionary["email"] = user.email;
            }
            else result.Error = IsLoggedIn ? "Unsupported query" : "Not logged in";
            EngineLoop.Post(() => callback?.Invoke(result));
        }

        public static void LogOut() { Debug.Log("[stand-in] FB.LogOut"); IsLoggedIn = false; AccessToken.CurrentAccessToken = null; File.Delete(Kept); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log("[stand-in] FB.LogAppEvent " + logEvent + " " + BestHTTP.JSON.Json.Encode(parameters));
    }
}
