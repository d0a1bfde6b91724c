/*
 * Drives the login screen in one of two modes, chosen by screenType: password login or OTP login.
 * A click or the Enter key runs Login, which validates the inputs, builds a request with a captcha
 * for the endpoint, the device type, the device identifier and the app version, shows the loading
 * screen and posts the request. OnServerResponseFound then hides the loading screen and either
 * finishes a password login into the lobby or moves on to OTP verification. Other buttons hand off
 * to RegistrationManager for screen changes and social login. While either input has focus, the
 * social login block is hidden; it returns shortly after focus leaves.
 */
using DG.Tweening;
using Facebook.Unity;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static GameConstants;
using Status = Facebook.Unity.Status;

public class LoginUiManager : ClickListner, NavigationClickListner
{
    /// <summary>
    /// Moves focus between the inputs: Start selects the default one and Tab advances to the next.
    /// </summary>
    [SerializeField] private NavigationController _navigationController;
    [SerializeField] private Image bannerImage;

    [SerializeField] private GameObject socialPart;

    /// <summary>
    /// Selects the mode: LoginViaPassword uses both inputs, while any other value treats
    /// emailOrMobile as a mobile number for OTP login.
    /// </summary>
    public GameConstants.ScreenName.Registration screenType;
    public InputField emailOrMobile;
    public InputField password;

    /// <summary>
    /// Counts the retries FetchImageBanner has made; nothing resets it, so the retry limit applies
    /// over the whole life of this component.
    /// </summary>
    private int fetchCount;
    /// <summary>
    /// True while socialPart has been hidden because an input has focus, so LateUpdate hides it
    /// only once and schedules a restore only while it is hidden.
    /// </summary>
    private bool isSocialPartHidden;


    /// <summary>
    /// Uses the banner sprite at once if GameManager already holds it; otherwise it polls for the
    /// sprite.
    /// </summary>
    void Awake()
    {
        if (GameManager.instance.loginBannerSprite != null)
        {
            bannerImage.sprite = GameManager.instance.loginBannerSprite;
        }
        else
        {
            StartCoroutine(FetchImageBanner());
        }
    }
    private void Start()
    {
        // Clears both inputs on every start; each is null-checked because either one can be left
        // unassigned.
        if (emailOrMobile != null)
        {
            emailOrMobile.text = "";
        }
        if (password != null)
        {
            password.text = "";
        }

        _navigationController.SelectDefault();
    }

    /// <summary>
    /// Polls once a second for the sprite. With fetchCount starting at 0, the checks see 0, 1, 2, 3
    /// and 4 and restart each time, then see 5 and stop, so there are at most six one-second waits.
    /// The final assignment runs even if the sprite is still null.
    /// </summary>
    private IEnumerator FetchImageBanner()
    {
        yield return new WaitForSeconds(1.0f);

        if (GameManager.instance.loginBannerSprite == null && fetchCount <= 4)
        {
            fetchCount++;
            StartCoroutine(FetchImageBanner());
        }
        else
        {
            bannerImage.sprite = GameManager.instance.loginBannerSprite;
        }
    }
    /// <summary>
    /// Asks for confirmation: Yes closes the application, and No does nothing.
    /// </summary>
    public void OnClickOnBackButton()
    {
        MainMenuController.instance.ShowMessage(new MessageParameters("Are you sure you want to exit?", () =>
                {
                    GameManager.instance.CloseApplication();
                }, () =>
                {
                }, "Yes", "No"));
    }

    /// <summary>
    /// Plays the click sound before any action, then maps the event to its handler; events not
    /// listed here only play the sound.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnBackButton();
                break;
            case ClickEvents.Login:
                Login();
                break;

            case ClickEvents.EnterCode:
                // Sets the flag before loading Register, so that screen's Start shows the
                // invitation code field and then clears the flag.
                RegistrationManager.instance.isApplyReferralCode = true;
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.Register);
                break;

            case ClickEvents.Register:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.Register);
                break;

            case ClickEvents.LoginViaOTP:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaOTP);
                break;

            case ClickEvents.LoginViaPassword:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaPassword);
                break;

            case ClickEvents.ForgotPassword:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.ForgotPassword);
                break;

            case ClickEvents.LoginWithFacebook:
                {
                    RegistrationManager.instance.OnClickOnSocialLogin(RegistrationType.facebook);
                } break;

            case ClickEvents.LoginWithGoogle:
                {
                    RegistrationManager.instance.OnClickOnSocialLogin(RegistrationType.google);
                }
                break;

            case ClickEvents.AppleLogin:
                RegistrationManager.instance.OnClickOnSocialLogin(RegistrationType.apple);
                break;
        }
    }


    /// <summary>
    /// Stops at the first failed validation, which has already shown its own message. The player
    /// data is marked as a standard registration before either request is built.
    /// </summary>
    public void Login()
    {
        if (!ValidateFields())
        {
            return;
        }
        PlayerDataManager.GetPlayerData().SetRegistrationType(RegistrationType.standard);
        if (screenType == GameConstants.ScreenName.Registration.LoginViaPassword)
        {
            string MobileEmailID = emailOrMobile.text;
            // A digits-only entry is treated as a mobile number and gets the +91 prefix, so
            // 9876543210 becomes +919876543210; anything else is sent unchanged as an email.
            if (UtilityScript.IsContainsDigitOnly(MobileEmailID))
            {
                MobileEmailID = "+91" + MobileEmailID;
            }
            // The password is RSA-encrypted before it is sent, and the captcha is derived from the
            // endpoint of this request key.
            LoginWithPasswordRequestData loginWithPassword = new LoginWithPasswordRequestData(MobileEmailID,
                RSAEncryptionHandller.Encrypt(password.text), UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.LoginViaPassword)),
                GameManager.instance.GetDeviceType(), SystemInfo.deviceUniqueIdentifier, Application.version);
            RegistrationManager.instance.USER_REGISTRATION_TYPE = RegistrationType.standard;
            // OnServerResponseFound hides this loading screen on every path.
            MainMenuController.instance.ShowLoadingScreen(true);

            WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.LoginViaPassword).
                SetRequestData(JsonConvert.SerializeObject(loginWithPassword)).SetMethodType(WebRequestMethod.Post)
                              .SetCallBack(OnServerResponseFound));
        }
        else
        {
            // OTP mode always adds +91, because in this mode ValidateFields accepts only a valid
            // mobile number.
            LoginWithOTPRequestData otpRequestData = new LoginWithOTPRequestData("+91" + emailOrMobile.text, UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.LoginViaOTP)), GameManager.instance.GetDeviceType(), SystemInfo.deviceUniqueIdentifier, Application.version);

            MainMenuController.instance.ShowLoadingScreen(true);

            WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.LoginViaOTP).
SetRequestData(JsonConvert.SerializeObject(otpRequestData)).SetMethodType(WebRequestMethod.Post)
               .SetCallBack(OnServerResponseFound));
        }

    }

    /// <summary>
    /// Handles the replies to both requests that Login sends and tells them apart by requestKey. A
    /// non-empty transport error message shows a dialog and returns before any parsing.
    /// </summary>
    void OnServerResponseFound(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            return;
        }

        if (responseData.requestKey == WebRequestKey.LoginViaPassword)
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            // ParseLoginData reports failure through errorType; only ErrorType.Null counts as
            // success.
            ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
            if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
            {
                // Success order: store the user data, mark the player as logged in, keep the typed
                // password, set the KYC details, then save, so the saved state includes all of
                // them before the lobby loads.
                PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                PlayerDataManager.GetPlayerData().OnSuccessFullyLogedIn();
                RegistrationManager.instance.enteredPassword = password.text;
                PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                PlayerDataManager.Save();
                PlayerDataManager.OnLoginSuccess(false);
                MainMenuController.instance.GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Lobby);


                var playerData = PlayerDataManager.GetPlayerData();



                // The phone value is kept as it is if it already contains +91 or is empty;
                // otherwise +91 is added, so 9876543210 is sent as +919876543210.
                Dictionary<string, string> eventValue = new Dictionary<string, string> {
                                { "userId",playerData.userId },
                                { "userName",playerData.userName },
                                { "Phone Number", playerData.mobileNo.Contains("+91") || String.IsNullOrEmpty(playerData.mobileNo)
                                        ? playerData.mobileNo : ("+91" + playerData.mobileNo) },
                                 {"Login Type", "with_password" },
                };

                AppsFlyerIntegration.instance.LogEvent("Login", eventValue);

                // The same player fields, plus email and the current local time, go to CleverTap
                // both as the profile login and as a Login event.
                Dictionary<string, string> cleverTapEventValue = new Dictionary<string, string>
                {
                    { "Identity",playerData.userId },
                    { "Name",playerData.userName },
                    {"Phone", playerData.mobileNo.Contains("+91") || String.IsNullOrEmpty(playerData.mobileNo)
                                        ? playerData.mobileNo : ("+91" + playerData.mobileNo) },
                    { "Email",playerData.email },
                                 {"LoginType", "with_password" },
                    {"Last_Login",DateTime.Now.ToString() }

                                };

                CleverTapUnity.SharedInstance.OnUserLogin(cleverTapEventValue);
                CleverTapUnity.SharedInstance.LogEvent("Login", cleverTapEventValue);
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText, null, "Ok"));
            }
        }
        else if (responseData.requestKey == WebRequestKey.LoginViaOTP)
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            JsonData data = JsonMapper.ToObject(responseData.response);
            // The OTP request counts as successful only when code is the string 0 and data is
            // present; otherwise the server's message is shown.
            if (data["code"].ToString() == "0" && data["data"] != null)
            {
                // Saves the mobile number without the +91 prefix, because the OTP screen adds +91
                // itself when it sends its requests.
                PlayerDataManager.GetPlayerData().mobileNo = emailOrMobile.text;
                PlayerDataManager.Save();
                // Passes true, the flag the OTP screen's Start expects as its first screen
                // parameter to choose the login path.
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.OTPVerification, true);
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(data["message"].ToString(), null, "Ok"));
            }
        }
    }

    /// <summary>
    /// Shows the first failing message and returns false. Password mode checks that both inputs are
    /// filled and then checks the mobile or email format; OTP mode checks only the mobile number.
    /// </summary>
    bool ValidateFields()
    {
        if (screenType == GameConstants.ScreenName.Registration.LoginViaPassword)
        {
            if (string.IsNullOrEmpty(emailOrMobile.text) || string.IsNullOrEmpty(password.text))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("All fields are required", null, "Ok"));
                return false;
            }

            // Uses the same digits-only test as Login to tell a mobile number from an email, so
            // validation and the +91 prefixing always agree.
            if (UtilityScript.IsContainsDigitOnly(emailOrMobile.text))
            {
                //this is mobile - check for mobile
                if (!ValidationsScript.IsValidMobileNo(emailOrMobile.text))
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid mobile no", null, "Ok"));
                    return false;
                }
            }
            else
            {
                //this is email - check for email
                if (!ValidationsScript.IsValidEmail(emailOrMobile.text))
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid email", null, "Ok"));
                    return false;
                }
            }
        }
        else
        {
            if (!ValidationsScript.IsValidMobileNo(emailOrMobile.text))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid mobile no", null, "Ok"));
                return false;
            }
        }

        return true;
    }

    public void OnTabKeyDown()
    {
        // Tab advances focus through the navigation controller's order.
        _navigationController.SelectNext();
    }

    public void OnEnterKeyDown()
    {
        // Enter submits just as the Login button does, but without the click sound.
        Login();
    }


    #region SocialLogin
    /// <summary>
    /// Hides the social login block while an input has focus, for example while the on-screen
    /// keyboard is open. isSocialPartHidden makes the hide run only once per focus.
    /// </summary>
    public void LateUpdate()
    {
        if (emailOrMobile != null && password != null)
        {
            if (emailOrMobile.isFocused || password.isFocused)
            {
                if (!isSocialPartHidden)
                {
                    if (socialPart != null)
                    {
                        socialPart.SetActive(false);
                    }
                    isSocialPartHidden = true;
                }
            }
            else
            {
                if (isSocialPartHidden)
                {
                    // Invoke looks up the method by name, so renaming Delay breaks this call
                    // without any compiler error. After the 0.1 second delay, Delay checks focus
                    // again, so moving straight from one input to the other keeps the block
                    // hidden.
                    Invoke("Delay", 0.1f);
                }
            }
        }

    }

    /// <summary>
    /// Restores the social block only if neither input has regained focus during the delay;
    /// otherwise the block stays hidden and isSocialPartHidden stays true.
    /// </summary>
    void Delay()
    {
        if (emailOrMobile.isFocused || password.isFocused)
        {
            return;
        }
        if (socialPart != null)
        {
            socialPart.SetActive(true);
        }
        isSocialPartHidden = false;
    }
    #endregion
}
