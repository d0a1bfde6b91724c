/*
 * Drives the Facebook SDK for login and event logging. Awake publishes the component as instance
 * and initialises the SDK, activating the app once it is ready. Login either reuses an existing
 * session or asks for public_profile and email. Both paths end in a Graph request for id, name and
 * email, whose result goes to RegistrationManager along with the stored access token. LogEvent
 * forwards app events to the SDK.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;


public class FacebookIntegration : MonoBehaviour
{
    public static FacebookIntegration instance;
    public string ACCESS_TOKEN = "";

    void Awake()
    {
        instance = this;
        Init();
    }

    void Init()
    {
        // FB.Init completes asynchronously, so activation happens in OnInitialisationComplete
        // instead of here.
        if (FB.IsInitialized == false)
        {
            FB.Init(OnInitialisationComplete, null);
            return;
        }

        FB.ActivateApp();
    }

    void OnInitialisationComplete()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    public void Login()
    {
        if (FB.IsLoggedIn)
        {
            ACCESS_TOKEN = AccessToken.CurrentAccessToken.TokenString;
            FB.API("/me?fields=id,name,email", HttpMethod.GET, OnQueryResponseFound, new Dictionary<string, string>());
            return;
        }
        else
        {
            // When the SDK isn't ready, this only starts initialisation and returns. Login has to
            // be called again to show the login prompt.
            if (FB.IsInitialized == false)
            {
                Init();
                return;
            }
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, OnLoginResponseFound);
        }
    }

    /// <summary>
    /// Logout Facebook account
    /// </summary>
    public void LogOut()
    {
        ACCESS_TOKEN = "";
        if (FB.IsLoggedIn)
            FB.LogOut();

    }
    /// <summary>
    /// Handle Login response
    /// check for AccessToken and get user info
    /// </summary>
    void OnLoginResponseFound(IResult result)
    {
        // A cancelled or failed login leaves FB.IsLoggedIn false, so nothing is sent on to
        // registration.
        if (FB.IsLoggedIn)
        {
            Debug.Log("login success");
            ACCESS_TOKEN = result.ResultDictionary["access_token"].ToString();
            //run with graph request to get user info
            FB.API("/me?fields=id,name,email", HttpMethod.GET, OnQueryResponseFound, new Dictionary<string, string>());
            // The SDK is initialised by this point, so Init only calls ActivateApp again.
            Init();
        }
    }

    void OnQueryResponseFound(IGraphResult result)
    {
        Debug.Log("AccessToken received: " + !string.IsNullOrEmpty(ACCESS_TOKEN));
        Debug.Log("id =   " + result.ResultDictionary["id"]);

        // Without a RegistrationManager in the scene the profile is dropped. A result with no
        // email key is passed on with an empty string for the email.
        if (RegistrationManager.instance != null)
        {
            if (result.ResultDictionary.ContainsKey("email"))
            {
                Debug.Log("email =   " + result.ResultDictionary["email"]);
                RegistrationManager.instance.OnSocialLoginResponseFound(RegistrationType.facebook, ACCESS_TOKEN, result.ResultDictionary["id"].ToString(), result.ResultDictionary["email"].ToString());
            }
            else
            {
                RegistrationManager.instance.OnSocialLoginResponseFound(RegistrationType.facebook, ACCESS_TOKEN, result.ResultDictionary["id"].ToString(), "");
            }
        }
    }


    public void LogEvent(string eventName, Dictionary<string, string> eventValues)
    {
        // Copies the values into an object-valued dictionary because FB.LogAppEvent takes
        // Dictionary<string, object>. The keys come from a dictionary, so Add never meets a
        // duplicate.
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        foreach (KeyValuePair<string, string> valuePair in eventValues)
        {
            dictionary.Add(valuePair.Key, valuePair.Value);
        }

        LogEvent(eventName, dictionary);
    }


    public void LogEvent(string eventName, Dictionary<string, object> eventValues)
    {
        FB.LogAppEvent(eventName, valueToSum: null, parameters: eventValues);
    }
}
