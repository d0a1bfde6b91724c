// Stand-in for the Firebase SDK (Firebase, Firebase.Messaging; no SDK here): dependencies available, push calls logged, one registration token.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public class FirebaseApp
    {
        /// <summary>
        /// This always completes at once with Available; the SDK can also report a missing or
        /// outdated dependency.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Messaging
{
    public enum Error { }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        static bool tokenSent;
        static FirebaseMessaging() => EngineLoop.Resetting += () => { tokenReceived = null; tokenSent = false; };

        public static bool TokenRegistrationOnInitEnabled { get; set; }

        /// <summary>The first handler added gets one token, on the main thread.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                if (tokenSent) return;
                tokenSent = true;
                EngineLoop.Post(() => tokenReceived?.Invoke(null, new TokenReceivedEventArgs("standin-push-token-" + SystemInfo.deviceUniqueIdentifier)));
            }
            remove { tokenReceived -= value; }
        }

        public static Task RequestPermissionAsync() { Debug.Log("[stand-in] FirebaseMessaging.RequestPermissionAsync"); return Task.CompletedTask; }

        public static Task SubscribeAsync(string topic) { Debug.Log("[stand-in] FirebaseMessaging.SubscribeAsync " + topic); return Task.CompletedTask; }
    }
}
