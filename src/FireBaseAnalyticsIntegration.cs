/*
 * Prepares Firebase messaging and holds analytics event names. Start checks the SDK's dependencies
 * asynchronously; when they are available, it sets isReady, subscribes to a topic, listens for
 * registration tokens and asks for notification permission. LogTaskCompletion reports how each of
 * those async steps ended, and the LogEvent overloads test isReady. SharedInstance finds the
 * component in the scene on first use and caches it.
 */
using System.Threading.Tasks;
using Firebase;
using Firebase.Messaging;
using UnityEngine;
using System;

public class FireBaseAnalyticsIntegration : MonoBehaviour
{
    public const string gameLaunch = "gameLaunch";
    public const string Login = "Login";
    public const string Register = "Register";
    public const string Main_Menu = "Main_Menu";
    public const string Comp_play_start = "PlayPracticeMode";
    public const string Comp_play_End = "PracticeModeEnd";
    public const string Online_Multiplayer_Start = "OnlineMultiplayer_Start";
    public const string Online_Multiplayer_End = "OnlineMultiplayer_End";
    public const string Share = "Share";
    public const string With_Friends_Start = "PlayWithFriends_Start";
    public const string With_Friends_End = "PlayWithFriends_End";
    public const string Privacy_Policy = "Privacy_Policy";
    public const string TC = "Terms&Conditions";
    public const string FB_Login = "FB_Login";
    public const string Settings = "Settings";
    public const string Leaderboard = "Leaderboard";
    public const string Store = "Store";
    public const string Play_With_Friends = "Play_With_Friends";
    public const string Online_Multiplayer = "Online_Multiplayer";
    public const string PracticeMode = "PracticeMode";
    public const string Profile = "PlayerProfile";

    private static FireBaseAnalyticsIntegration _instance = null;
    public static FireBaseAnalyticsIntegration SharedInstance
    {
        get
        {
            // The scene is searched only while nothing is cached. If no such component exists,
            // this returns null and searches again on the next call.
            if (_instance == null)
            {
                _instance =
                    FindObjectOfType(typeof(FireBaseAnalyticsIntegration)) as FireBaseAnalyticsIntegration;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Written from the dependency-check continuation. It stays false until that check finishes and
    /// remains false when dependencies are unavailable.
    /// </summary>
    private bool isReady;

    void Start()
    {
        // ContinueWith without a scheduler may run the callback off Unity's main thread, and
        // InitializeFirebase then runs there too.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            if (task.Result == DependencyStatus.Available)
            {
                isReady = true;
                InitializeFirebase();
            }
            else isReady = false;
        });
    }

    public static string TOKEN = "";

    private string topic = "TestTopic";

    private string finaltoken;

    void InitializeFirebase()
    {
        // Set before the subscribe call and the TokenReceived hook, so it applies from the first
        // messaging call made here.
        FirebaseMessaging.TokenRegistrationOnInitEnabled = false;

        FirebaseMessaging.SubscribeAsync(topic).ContinueWith(task =>
        {
            LogTaskCompletion(task, "SubscribeAsync");
        });

        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.RequestPermissionAsync().ContinueWith(task =>
        {
            LogTaskCompletion(task, "RequestPermissionAsync");
        });
    }

    protected bool LogTaskCompletion(Task task, string operation)
    {
        bool complete = false;

        // Canceled and faulted tasks also report IsCompleted, so those two cases are checked
        // first. A canceled task returns false without logging; only a task that finished normally
        // yields true.
        if (task.IsCanceled)
        {
        }
        else if (task.IsFaulted)
        {
            foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
            {
                string errorCode = "";
                // Non-Firebase exceptions are logged with an empty error code. Firebase ones get
                // their numeric code cast to the Messaging Error enum name.
                FirebaseException firebaseEx = exception as FirebaseException;
                if (firebaseEx != null)
                {
                    errorCode = String.Format("Error.{0}: ",
                      ((Firebase.Messaging.Error)firebaseEx.ErrorCode).ToString());
                }
                Debug.LogError(operation + " failed: " + errorCode + exception.Message);
            }
        }
        else if (task.IsCompleted)
        {
            complete = true;
        }

        return complete;
    }

    public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Stores the token with a text prefix in front of it. The handler is virtual, so a
        // subclass override is what the TokenReceived subscription ends up calling.
        finaltoken = "Received Registration Token: " + token.Token;
    }

    public void LogEvent()
    {
        if (isReady)
        {
        }
    }

    public void LogEvent(float value)
    {
        if (isReady)
        {
        }
    }

    public void LogEvent(int value)
    {
        if (isReady)
        {
        }
    }

    public void LogEvent(string eventname, string parametername, string value)
    {
        if (isReady)
        {
        }
    }

    /// <summary>
    /// A call with three strings binds to the three-string overload above, and a call with no
    /// arguments binds to the parameterless one, because C# prefers overloads that need no default
    /// values.
    /// </summary>
    public void LogEvent(string Event = "", string Parameter = "", string Param_1 = "", string Param_2 = "", string Param_3 = "", string Param_4 = "", string Param_5 = "", string Param_6 = "", string Param_7 = "", string Param_8 = "", string Param_9 = "", string Param_10 = "", int Currency_Id = 1, int Currency_Value = 0, int Account_Balance = 0)
    {
        if (isReady)
        {
        }
    }
}
