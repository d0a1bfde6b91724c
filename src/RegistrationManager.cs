/*
 * A screen loader drives the registration scene. On start it checks that the app is up to date,
 * registers the registration screens from the prefab container and, if the scene was given a
 * parameter, opens the matching screen. Social login starts with a provider's own Login, and the
 * provider's token, social id and email are then posted to the server's password-login endpoint.
 * On success the player data is stored and saved, the main menu is refreshed and opened on the
 * lobby, and AppsFlyer and CleverTap receive a login event. Tab, enter and back presses are
 * forwarded to the top-layer screen by message name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;

public class RegistrationManager : ScreenLoader, NavigationClickListner
{
    /// <summary>
    /// Set in Awake, so the most recently woken instance is the one that other code reaches.
    /// </summary>
    public static RegistrationManager instance;

    #region -------------- REGISTER SCREEN PARAMETERS ----------
    public bool isApplyReferralCode;
    /// <summary>
    /// Overwritten by each social login response before the server request is sent.
    /// </summary>
    public RegistrationType USER_REGISTRATION_TYPE;
    public string referralCodeUsedToSignUp = "";
    #endregion

    #region ------------- FORGET PASSWORD PARAMETER -----------
    public string enteredPassword = "";
    #endregion

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        GameManager.instance.CheckIfAppIsUpToDate();
        // Screens must be registered before LoadScreen can spawn one by id.
        LoadScreenPrefabs(PrefabsContainer.Prefabs.registration.GetPrefabsAsScreen());
        var screenParams = (this.GetComponent<ParametersHolder>().GetParameters());
        // Only the first parameter is used, and it is cast to a registration screen enum. With no
        // parameters, no screen opens here.
        if (screenParams.parameters != null && screenParams.parameters.Length > 0)
            LoadScreen((GameConstants.ScreenName.Registration)screenParams.parameters[0]);
    }   // End of Start

    void Update()
    {

    }   // End of Update

    public void DestroyScreen(GameConstants.ScreenName.Registration screenName)
    {
        // The enum is cast to the int id that GetPrefabsAsScreen assigned to that screen.
        base.DestroyScreen((int)screenName);
    }

    public void LoadScreen(GameConstants.ScreenName.Registration screenName, params object[] parameters)
    {
        base.SpawnScreen((int)screenName, parameters);
    }

    #region SOCIAL LOGIN

    public void OnClickOnSocialLogin(RegistrationType registrationType)
    {
        // Each provider's Login is only started here, and nothing in this method waits for its
        // result. Any type other than Facebook, Google or Apple does nothing.
        if (registrationType == RegistrationType.facebook)
        {
            FacebookIntegration.instance.Login();//-- >WALKTHROUGH :-Initiate Facebook login
        }
        else if (registrationType == RegistrationType.google)
            GoogleSignInIntegration.instance.Login();
        else if (registrationType == RegistrationType.apple)
            SocialAuth.instance.Login();
    }   // End of OnClickOnSocialLogin

    public void OnSocialLoginResponseFound(RegistrationType registrationType, string accessToken, string socialId, string email)
    {
        USER_REGISTRATION_TYPE = registrationType;
        SocialLoginParameters loginParameters = new SocialLoginParameters();
        loginParameters.registrationType = registrationType;
        loginParameters.accessToken = accessToken;
        loginParameters.socialId = socialId;
        loginParameters.emailId = email;
        // The Google and Facebook sessions are ended as soon as their credentials arrive, before
        // the server login. Apple is not signed out here.
        if (registrationType == RegistrationType.google)
            GoogleSignInIntegration.instance.SignOut();
        else if (registrationType == RegistrationType.facebook)
            FacebookIntegration.instance.LogOut();

        TryToLoginUsingSocialCredentials(loginParameters);
    }

    public void TryToLoginUsingSocialCredentials(SocialLoginParameters loginParameters)
    {
        // The tuple serializes as Item1 to Item7 and Rest.Item1 in this order: registration type number, social
        // id, access token, email, captcha, device type, device id and app version.
        Tuple<string, string, string, string, string, string, string, Tuple<string>> tuple = new Tuple<string, string, string, string, string, string, string, Tuple<string>>(
            ((int)loginParameters.registrationType).ToString() ?? "", loginParameters.socialId, loginParameters.accessToken, loginParameters.emailId, UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.LoginViaPassword)), GameManager.instance.GetDeviceType(), SystemInfo.deviceUniqueIdentifier, Tuple.Create(Application.version));
        // The tuple is serialized to a JSON body and POSTed under the LoginViaPassword key, the
        // same key used to build the captcha. The callback runs when the response arrives.
        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.LoginViaPassword).SetRequestData(JsonConvert.SerializeObject(tuple)).SetMethodType(WebRequestMethod.Post).SetCallBack(
            (responseData) =>
            {
                ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                // ErrorType.Null marks success; any other value goes to the message branch.
                if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                {
                    PlayerPersonalData playerPersonalData = PlayerDataManager.GetPlayerData();
                    // Order matters: the server data is stored and the player is marked as logged
                    // in, then KYC is set and everything is saved, all before the login-success
                    // hook, the main menu field refresh and the lobby load.
                    playerPersonalData.StoreServerResponseData(serverResponseData.userData);
                    playerPersonalData.OnSuccessFullyLogedIn();
                    PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                    PlayerDataManager.Save();
                    PlayerDataManager.OnLoginSuccess();
                    MainMenuController.instance.GetPlayerFields().UpdateFields(playerPersonalData);
                    MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Lobby);
                    Dictionary<string, string> eventValue = new Dictionary<string, string>();
                    eventValue.Add("userId", playerPersonalData.userId);
                    eventValue.Add("userName", playerPersonalData.userName);
                    // The "+91" prefix is added unless the number already contains it or is empty.
                    // For example, "12345" becomes "+9112345", while "+9112345" and "" stay
                    // unchanged.
                    eventValue.Add("Phone Number", (playerPersonalData.mobileNo.Contains("+91") || string.IsNullOrEmpty(playerPersonalData.mobileNo)) ? playerPersonalData.mobileNo : "+91" + playerPersonalData.mobileNo);
                    eventValue.Add("Login Type", loginParameters.registrationType.ToString());
                    AppsFlyerIntegration.instance.LogEvent("Login", eventValue);

                    Dictionary<string, string> userProfileObj = new Dictionary<string, string>();
                    userProfileObj.Add("Identity", playerPersonalData.userId);
                    userProfileObj.Add("Name", playerPersonalData.userName);
                    userProfileObj.Add("Phone", (playerPersonalData.mobileNo.Contains("+91") || string.IsNullOrEmpty(playerPersonalData.mobileNo)) ? playerPersonalData.mobileNo : "+91" + playerPersonalData.mobileNo);
                    userProfileObj.Add("Email", playerPersonalData.email);
                    userProfileObj.Add("LoginType", loginParameters.registrationType.ToString());
                    // Uses local time, formatted by the current culture's default DateTime format.
                    userProfileObj.Add("Last_Login", DateTime.Now.ToString());
                    CleverTapUnity.SharedInstance.OnUserLogin(userProfileObj);
                    CleverTapUnity.SharedInstance.LogEvent("Login", userProfileObj);
                }
                else
                {
                    // Shows the server's message text through the main menu controller's message
                    // box.
                    MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                }
            }));
    }

    public void OnSocialLoginFalied(SocialLoginParameters loginParameters)
    {
    }

    #endregion  // End of SOCIAL LOGIN

    #region ------------ KEYBOARD EVENTS -------------
    public void OnTabKeyDown()
    {
        // The keyboard handlers forward by method name. With Unity's default SendMessage options,
        // a top screen that has no matching method logs an error instead of silently ignoring the
        // call.
        GameObject g = GetTopLayerScreen();
        if (g != null)
        {
            g.SendMessage("OnTabKeyDown");
        }
    }

    public void OnEnterKeyDown()
    {
        GameObject g = GetTopLayerScreen();
        if (g != null)
        {
            g.SendMessage("OnEnterKeyDown");
        }
    }

    public void OnClickOnBackButton()
    {
        GameObject g = GetTopLayerScreen();
        if (g != null)
        {
            g.SendMessage("OnClickOnBackButton");
        }
    }
    #endregion			//CLASS REGION :: KEYBOARD EVENTS <END>

}   // End of Class
