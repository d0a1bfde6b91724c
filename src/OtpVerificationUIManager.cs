/*
 * Drives the OTP entry screen for two flows: finishing an OTP login or finishing a registration.
 * Start reads the flow flag and optional RegistrationFields from ParametersHolder, falls back to
 * saved player data, and starts a countdown that locks the resend button. Submit or Enter calls
 * VerifyMobile, which posts either a login-by-phone request or a registration request carrying the
 * OTP; ResendOTP posts a resend request. OnServerResponseFound finishes either flow into the lobby
 * with the same steps, logs login or sign-up analytics depending on the flow, and restarts the
 * countdown after a successful resend.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OtpVerificationUIManager : ClickListner, NavigationClickListner
{
    [SerializeField] private NavigationController _navigationController;
    [SerializeField] private InputField otp;
    [SerializeField] private Text resendOtpText;
    [SerializeField] private Text titleText;
    [SerializeField] private ButtonScript resendOtpButton;
    [SerializeField] private Image bannerImage;


    /// <summary>
    /// True for the login flow and false for registration. It selects the request in VerifyMobile,
    /// the OTP type in ResendOTP, the ChangeNumber target and the analytics events.
    /// </summary>
    bool isVerifyLoginOTP;
    /// <summary>
    /// Holds the phone number and promo code for the registration request; Start makes sure it is
    /// never null.
    /// </summary>
    RegistrationFields registrationFields;
    /// <summary>
    /// Counts the banner polling retries, as on the login screen.
    /// </summary>
    private int fetchCount;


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
    void Start()
    {
        // Starting the countdown first hides the resend button right away, because the coroutine
        // runs up to its first wait at once.
        LockResendOTPButton();

        if (titleText != null)
        {
            // The title shows the saved mobile number, which the login and register screens save
            // without a prefix.
            titleText.text = "(OTP sent to your mobile number : " + PlayerDataManager.GetPlayerData().mobileNo + ")";
        }

        ParametersHolder holder;
        if (TryGetComponent<ParametersHolder>(out holder))
        {
            ScreenParameters screenParameters = holder.GetParameters();
            if (screenParameters != null && screenParameters.parameters != null && screenParameters.parameters.Length > 0)
            {
                // The first parameter must be a boxed bool; any other type throws on this cast.
                if ((bool)screenParameters.parameters[0])
                {
                    isVerifyLoginOTP = true;
                }
                else
                {
                    isVerifyLoginOTP = false;
                }
                // A second parameter, when present, must be a RegistrationFields, as
                // RegisterUIManager passes after a successful registration request.
                if (screenParameters.parameters.Length > 1)
                {
                    registrationFields = (RegistrationFields)screenParameters.parameters[1];
                }
            }
        }
        // When no fields were passed, the phone number comes from saved data and the promo code
        // from the referral code remembered at sign-up, so the registration request still has
        // both.
        if (registrationFields == null)
        {
            registrationFields = new RegistrationFields();
            registrationFields.phoneNumber = PlayerDataManager.GetPlayerData().mobileNo;
            registrationFields.promoCode = RegistrationManager.instance.referralCodeUsedToSignUp;
        }

        _navigationController.SelectDefault();
    }
    /// <summary>
    /// Uses the same polling as the login screen: at most six one-second waits, after which the
    /// sprite is assigned even if it is still null.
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
    public void OnClickOnBackButton()
    {
        MainMenuController.instance.ShowMessage(new MessageParameters("Are you sure you want to exit?", () =>
            {
                GameManager.instance.CloseApplication();
            }, () =>
            {
            }, "Yes", "No"));
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                // Asks the same exit confirmation as OnClickOnBackButton: Yes closes the
                // application, and No does nothing.
                MainMenuController.instance.ShowMessage(new MessageParameters("Are you sure you want to exit?", () =>
                {
                    GameManager.instance.CloseApplication();
                }, () =>
                {
                }, "Yes", "No"));
                break;
            case ClickEvents.Submit:
                VerifyMobile();
                break;
            case ClickEvents.ReSend:
                ResendOTP();
                break;
            case ClickEvents.ChangeNumber:
                // Returns to the screen this flow came from; loading Register with true makes that
                // screen refill the mobile number and referral code.
                if (isVerifyLoginOTP)
                {
                    RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaOTP);
                }
                else
                {
                    RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.Register, true);
                }
                break;
        }
    }



    private void LockResendOTPButton()
    {
        StartCoroutine(WaitAndShowCountDown());
    }

    /// <summary>
    /// Counts i from 20 down to 0, giving 21 one-second ticks, and hides the resend button and
    /// shows the timer on each tick. Single digits get a padding zero, so 20 shows 00:20 and 5
    /// shows 00:05.
    /// </summary>
    IEnumerator WaitAndShowCountDown()
    {
        for (int i = 20; i >= 0; i--)
        {
            resendOtpButton.gameObject.SetActive(false);
            resendOtpText.gameObject.SetActive(true);

            if (i > 9)
            {
                resendOtpText.text = "00:" + i.ToString();
            }
            else
            {
                resendOtpText.text = "00:0" + i.ToString();
            }

            yield return new WaitForSeconds(1.0f);
        }

        // Once 00:00 has shown for a second, the button comes back and the timer is hidden.
        resendOtpButton.gameObject.SetActive(true);
        resendOtpText.gameObject.SetActive(false);

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Sends otpType 5 for the login flow and 4 for registration, converted to a string, together
    /// with the saved mobile number prefixed by +91 and a captcha for the resend endpoint.
    /// </summary>
    void ResendOTP()
    {
        int otpType = 0;
        if (isVerifyLoginOTP)
        {
            otpType = 5;
        }
        else
        {
            otpType = 4;
        }
        ResendOTPRequestData resendOTPData = new ResendOTPRequestData("+91" + PlayerDataManager.GetPlayerData().mobileNo, "" + (otpType), UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.ResendOTP)));

        MainMenuController.instance.ShowLoadingScreen(true);

        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.ResendOTP).
SetRequestData(JsonConvert.SerializeObject(resendOTPData)).SetMethodType(WebRequestMethod.Post)
               .SetCallBack(OnServerResponseFound));
    }

    /// <summary>
    /// ValidateFields only checks that the OTP is not empty, so the failure message is chosen here.
    /// </summary>
    void VerifyMobile()
    {
        if (!ValidateFields())
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter OTP", null, "Ok"));
            return;
        }
        
        PlayerPersonalData personalData = PlayerDataManager.GetPlayerData();
        if (isVerifyLoginOTP)
        {
            // Login flow: sends the saved mobile number with +91, the typed OTP, the device type,
            // the device identifier and the app version.
            LoginWithPhoneRequestData phoneRequestData = new LoginWithPhoneRequestData("+91" + personalData.mobileNo, otp.text, UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.LoginViaOTP)), GameManager.instance.GetDeviceType(), SystemInfo.deviceUniqueIdentifier, Application.version);

            MainMenuController.instance.ShowLoadingScreen(true);

            WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.LoginViaOTP).
SetRequestData(JsonConvert.SerializeObject(phoneRequestData)).SetMethodType(WebRequestMethod.Post)
 .SetCallBack(OnServerResponseFound));
        }
        else
        {
            // Registration flow: sends the passed phone number with +91, the promo code, the
            // registration type set by the previous screen as its integer value in a string, and
            // the typed OTP.
            RegistrationRequestFormat formatData = new RegistrationRequestFormat("+91" + registrationFields.phoneNumber
                , registrationFields.promoCode, "0", ((int)RegistrationManager.instance.USER_REGISTRATION_TYPE) + "",
                UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.Registration)), otp.text, GameManager.instance.GetDeviceType(), SystemInfo.deviceUniqueIdentifier, Application.version);

            MainMenuController.instance.ShowLoadingScreen(true);

            WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.Registration).
SetRequestData(JsonConvert.SerializeObject(formatData)).SetMethodType(WebRequestMethod.Post)
               .SetCallBack(OnServerResponseFound));
        }
    }

    /// <summary>
    /// Registration and OTP login replies both produce a logged-in user, so they share one success
    /// path through ParseLoginData; resend replies are handled separately.
    /// </summary>
    void OnServerResponseFound(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            MainMenuController.instance.ShowLoadingScreen(false);
            return;
        }

        if (responseData.requestKey == WebRequestKey.Registration || responseData.requestKey == WebRequestKey.LoginViaOTP)
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
            if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
            {
                // Stores the user data, marks the player as logged in, sets the KYC details and
                // saves before the lobby loads, in the same order as the password login, except
                // that no password is kept.
                PlayerPersonalData personalData = PlayerDataManager.GetPlayerData();
                personalData.StoreServerResponseData(serverResponseData.userData);
                personalData.OnSuccessFullyLogedIn();
                PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                PlayerDataManager.Save();
                PlayerDataManager.OnLoginSuccess(false);
                MainMenuController.instance.GetPlayerFields().UpdateFields(personalData);
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Lobby);

                // Only the analytics differ by flow: login sends Login events tagged with_OTP,
                // while registration sends a Registration event and a SignUp event carrying the
                // registration type.
                if (isVerifyLoginOTP)
                {

                    Dictionary<string, string> eventValue = new Dictionary<string, string> {
                                { "userId",personalData.userId },
                                { "userName",personalData.userName },
                                { "Phone Number", personalData.mobileNo.Contains("+91") || String.IsNullOrEmpty(personalData.mobileNo)
                                        ? personalData.mobileNo : ("+91" + personalData.mobileNo) },
                                 {"Login Type", "with_OTP" },

                                };

                    AppsFlyerIntegration.instance.LogEvent("Login", eventValue);


                    Dictionary<string, string> cleverTapEventValue = new Dictionary<string, string>
                {
                    { "Identity",personalData.userId },
                    { "Name",personalData.userName },
                    {"Phone", personalData.mobileNo.Contains("+91") || String.IsNullOrEmpty(personalData.mobileNo)
                                        ? personalData.mobileNo : ("+91" + personalData.mobileNo) },
                    { "Email",personalData.email },
                                 {"LoginType", "with_OTP" },
                    {"Last_Login",DateTime.Now.ToString() }

                                };

                    CleverTapUnity.SharedInstance.OnUserLogin(cleverTapEventValue);
                    CleverTapUnity.SharedInstance.LogEvent("Login", cleverTapEventValue);
                }
                else
                {
                    Dictionary<string, string> eventValue = new Dictionary<string, string> {
                                { "userId",personalData.userId },
                                { "userName",personalData.userName },
                                { "Phone Number", personalData.mobileNo.Contains("+91") || String.IsNullOrEmpty(personalData.mobileNo)
                                        ? personalData.mobileNo : ("+91" + personalData.mobileNo) },
                                 {"type", RegistrationManager.instance.USER_REGISTRATION_TYPE+"" },
                    };

                    AppsFlyerIntegration.instance.LogEvent("Registration", eventValue);

                    Dictionary<string, string> cleverTapEventValue = new Dictionary<string, string>
                {
                    { "Identity",personalData.userId },
                    { "Name",personalData.userName },
                    {"Phone", personalData.mobileNo.Contains("+91") || String.IsNullOrEmpty(personalData.mobileNo)
                                        ? personalData.mobileNo : ("+91" + personalData.mobileNo) },
                    { "Email",personalData.email },
                                 {"RegistrationType", RegistrationManager.instance.USER_REGISTRATION_TYPE+"" },
                    {"Last_Login",DateTime.Now.ToString() }

                                };

                    CleverTapUnity.SharedInstance.OnUserLogin(cleverTapEventValue);
                    CleverTapUnity.SharedInstance.LogEvent("SignUp", cleverTapEventValue);
                }
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText, null, "Ok"));
            }
        }
        else if (responseData.requestKey == WebRequestKey.ResendOTP)
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            JsonData data = JsonMapper.ToObject(responseData.response);
            // Restarts the countdown only when data is present and code is the string 0, but shows
            // the server message in either case.
            if (data["data"] != null && data["code"].ToString() == "0")
            {
                LockResendOTPButton();
            }
            MainMenuController.instance.ShowMessage(new MessageParameters(data["message"].ToString(), null, "Ok"));
        }
    }

    /// <summary>
    /// Treats any non-empty text as a valid OTP; length and digits are left for the server to
    /// check.
    /// </summary>
    bool ValidateFields()
    {
        if (string.IsNullOrEmpty(otp.text))
        {
            return false;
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
        // Enter submits the OTP without the click sound.
        VerifyMobile();
    }
}
