/*
 * Drives the mobile-number registration screen, whose inputs are set up as a list of FieldData
 * entries looked up by role. Start shows the optional invitation code field when the login screen
 * asked for it, and refills the inputs from saved data when the screen is reopened to change the
 * number. RegisterUser validates the inputs, posts a registration request with the mobile number
 * and, if it is visible, the referral code, and records the registration type and code in
 * RegistrationManager. A successful reply saves the player's number, id and name and loads OTP
 * verification with the entered fields.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static GameConstants;

public class RegisterUIManager : ClickListner, NavigationClickListner
{
    [SerializeField] private NavigationController _navigationController;
    /// <summary>
    /// Pairs each input with its role. GetField returns the first entry of a given role, and
    /// callers expect both MobileNo and ReferralCode to be present.
    /// </summary>
    [SerializeField] private List<FieldData> fieldData;
    /// <summary>
    /// Controls whether the invitation code block is shown; nothing here sets it back to false.
    /// </summary>
    bool isShowInvitationCode;
    [SerializeField] private Image bannerImage;

    [SerializeField] private GameObject invitationCode;
    private int fetchCount;

    public enum RegisterFields
    {
        MobileNo = 1, ReferralCode = 2
    }

    [Serializable]
    public class FieldData
    {
        public InputField field;
        public RegisterFields type;
    }

    void Awake()
    {
        if (GameManager.instance.registrationBannerSprite != null)
        {
            bannerImage.sprite = GameManager.instance.registrationBannerSprite;
        }
        else
        {

            StartCoroutine(FetchImageBanner());
        }
    }
    
    private void Start()
    {
        _navigationController.SelectDefault();
        // Consumes the one-shot flag set by the login screen's EnterCode button, so the field is
        // shown only on this load.
        if (RegistrationManager.instance.isApplyReferralCode)
        {
            isShowInvitationCode = true;
            RegistrationManager.instance.isApplyReferralCode = false;
        }
        ParametersHolder holder;
        if (TryGetComponent<ParametersHolder>(out holder))
        {
            ScreenParameters screenParameters = holder.GetParameters();

            // A true first parameter, as the OTP screen passes for ChangeNumber, refills the
            // number and the remembered referral code.
            if (screenParameters != null && screenParameters.parameters != null && screenParameters.parameters.Length > 0 && (bool)screenParameters.parameters[0])
            {
                PlayerPersonalData personalData = PlayerDataManager.GetPlayerData();
                GetField(RegisterFields.MobileNo).field.text = personalData.mobileNo;
                GetField(RegisterFields.ReferralCode).field.text = RegistrationManager.instance.referralCodeUsedToSignUp;
            }
        }
        
        invitationCode.SetActive(isShowInvitationCode);
    }

    /// <summary>
    /// Uses the same polling as the login screen, but for the registration banner sprite.
    /// </summary>
    private IEnumerator FetchImageBanner()
    {
        yield return new WaitForSeconds(1.0f);

        if (GameManager.instance.registrationBannerSprite == null && fetchCount <= 4)
        {
            fetchCount++;
            StartCoroutine(FetchImageBanner());
        }
        else
        {
            bannerImage.sprite = GameManager.instance.registrationBannerSprite;
        }
    }

    public void ToggleInvitationCode()
    {
        isShowInvitationCode = true;
        invitationCode.SetActive(isShowInvitationCode);
        
    }
    /// <summary>
    /// Removing at i and then decrementing i rechecks the entry that shifted into position i; for
    /// [A, null, null, B], both nulls are removed and A and B remain.
    /// </summary>
    public void RemoveEmptyEntries()
    {
        if (fieldData != null && fieldData.Count > 0)
        {
            for (int i = 0; i < fieldData.Count; i++)
            {
                if (fieldData[i] == null || fieldData[i].field == null)
                {
                    fieldData.RemoveAt(i);
                    i--;
                }
            }
        }
    }
   
    void OnClickOnBackButton()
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
                OnClickOnBackButton();
                break;
            case ClickEvents.Login:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaOTP);
                break;

            case ClickEvents.Register:
                RegisterUser();
                break;

            case ClickEvents.LoginWithFacebook:
                {
                    RegistrationManager.instance.OnClickOnSocialLogin(RegistrationType.facebook);
                    
                } break;

            case ClickEvents.LoginWithGoogle:
                {
                    RegistrationManager.instance.OnClickOnSocialLogin(RegistrationType.google);
                 
                } break;

            case ClickEvents.AppleLogin:
                RegistrationManager.instance.OnClickOnSocialLogin(RegistrationType.apple);
                break;

            case ClickEvents.PrivacyPolicy:
                UtilityScript.OpenURL("https://www.telmenexrummy.com/");
                break;

        }
    }

    void RegisterUser()
    {
        if (!ValidateFields())
        {
            return;
        }
        string referalCode = "";
        // Sends the referral code only when its input is visible in the hierarchy; otherwise it
        // sends an empty string.
        if (GetField(RegisterFields.ReferralCode).field.gameObject.activeInHierarchy)
        {
            referalCode = GetField(RegisterFields.ReferralCode).field.text;
        }
        RegistrationRequestFormat formatData = new RegistrationRequestFormat("+91" + GetField(RegisterFields.MobileNo).field.text, referalCode,
            "0", UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.Registration)), GameManager.instance.GetDeviceType(), SystemInfo.deviceUniqueIdentifier, Application.version);

        RegistrationManager.instance.USER_REGISTRATION_TYPE = RegistrationType.standard;
        // Remembered so the OTP screen can fall back to it when no fields are passed.
        RegistrationManager.instance.referralCodeUsedToSignUp = formatData.promoCode;
        MainMenuController.instance.ShowLoadingScreen(true);

        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.Registration).
            SetRequestData(JsonConvert.SerializeObject(formatData)).SetMethodType(WebRequestMethod.Post)
           .SetCallBack(OnServerResponseFound));
    }

    void OnServerResponseFound(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            MainMenuController.instance.ShowLoadingScreen(false);
            return;
        }
        if (responseData.requestKey == WebRequestKey.Registration)
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            JsonData data = JsonMapper.ToObject(responseData.response);
            // Success requires code to be the string 0 and data to be present; data must then hold
            // id and userName.
            if (data["code"].ToString() == "0" && data["data"] != null)
            {
                // These fields, rather than the saved player data, give the OTP screen the number
                // and code for the final registration request.
                RegistrationFields fields = new RegistrationFields();
                fields.phoneNumber = GetField(RegisterFields.MobileNo).field.text;
                fields.promoCode = GetField(RegisterFields.ReferralCode).field.text;

                PlayerPersonalData personalData = PlayerDataManager.GetPlayerData();
                personalData.mobileNo = GetField(RegisterFields.MobileNo).field.text;
                personalData.userId = data["data"]["id"].ToString();
                personalData.userName = data["data"]["userName"].ToString();
                PlayerDataManager.Save();

                MainMenuController.instance.GetPlayerFields().UpdateFields(personalData);
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.OTPVerification, false, fields);
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(data["message"].ToString(), null, "Ok"));
            }
        }      
    }

    

    /// <summary>
    /// An empty referral code is allowed, but any other empty input stops with one message. After
    /// that, the mobile number must pass the format check.
    /// </summary>
    bool ValidateFields()
    {
        for (int i = 0; i < fieldData.Count; i++)
        {
            if (string.IsNullOrEmpty(fieldData[i].field.text))
            {
                if (fieldData[i].type != RegisterFields.ReferralCode)
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters("All fields are required", null, "Ok"));
                    return false;
                }
            }
        }

        if (!ValidationsScript.IsValidMobileNo(GetField(RegisterFields.MobileNo).field.text))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid mobile no", null, "Ok"));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null when no entry has the role, so callers that read .field need every role set up.
    /// </summary>
    FieldData GetField(RegisterFields registerField)
    {
        List<FieldData> fieldDatas = fieldData.Where(o => o.type == registerField).ToList();
        if (fieldDatas.Count > 0)
        {
            return fieldDatas[0];
        }
        else
        {
            return null;
        }
    }

    public void OnTabKeyDown()
    {
        _navigationController.SelectNext();
    }

    public void OnEnterKeyDown()
    {
        // Enter registers without the click sound.
        RegisterUser();
    }
}
