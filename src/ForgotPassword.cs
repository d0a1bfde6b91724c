/*
 * Drives a forgot-password screen. It shows a login banner and routes navigation clicks to other
 * registration screens. On submit, from the button or the Enter key, it validates the email and
 * posts it with a captcha to the server. The response callback shows either the server's status,
 * with a route back to password login, or its error message. The banner is a sprite held on the
 * game manager, polled for a few seconds if it is not there yet.
 */
using System.Collections;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ForgotPassword : ClickListner, NavigationClickListner
{
    public InputField email;

    [SerializeField]
    NavigationController _navigationController;

    [SerializeField]
    Image bannerImage;
    /// <summary>
    /// Counts banner retries. It is only incremented inside FetchImageBanner and never reset, so
    /// polling runs at most once per screen instance.
    /// </summary>
    int fetchCount = 0;
    private void Awake()
    {
        // A sprite that is already loaded is used at once. Otherwise polling starts, so a banner
        // that arrives a little later still shows.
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
        _navigationController.SelectDefault();
    }

    /// <summary>
    /// Waits one second, then either restarts itself or assigns the sprite. As fetchCount goes 0,
    /// 1, 2, 3, 4, the check retries five times. On the sixth check, about six seconds in,
    /// fetchCount is 5 and the else branch assigns whatever sprite is present.
    /// </summary>
    IEnumerator FetchImageBanner()
    {
        yield return new WaitForSeconds(1);
        if (GameManager.instance.loginBannerSprite == null && fetchCount <= 4)
        {
            fetchCount += 1;
            StartCoroutine(FetchImageBanner());
        }
        else
        {
            bannerImage.sprite = GameManager.instance.loginBannerSprite;
        }
    }

    /// <summary>
    /// Every click plays the click sound before routing. Back and LoginViaPassword both lead to the
    /// password login screen, and events not listed do nothing beyond the sound.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaPassword, null);
                break;
            case ClickEvents.Submit:
                OnClickOnForgotPassword();
                break;
            case ClickEvents.Register:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.Register, null);
                break;
            case ClickEvents.Login:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaOTP, null);
                break;
            case ClickEvents.LoginViaPassword:
                RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaPassword, null);
                break;
        }
    }

    #region WebService

    /// <summary>
    /// On click  for Send Mail Button for forgot password
    /// </summary>
    public void OnClickOnForgotPassword()
    {
        if (!ValidateFields())
        {
            return;
        }
        // The captcha is built from the forgot-password endpoint, which ties it to this request
        // key.
        var data = new { email = email.text, captcha = UtilityScript.GetCaptchaForAPI(GameConstants.Web.GetAPIEndPoint(WebRequestKey.ForgotPassword)) };

        RequestParameters requestParameters = new RequestParameters()
                                                .SetRequestKey(WebRequestKey.ForgotPassword)
                                                .SetRequestData(JsonConvert.SerializeObject(data))
                                                .SetMethodType(WebRequestMethod.Post)
                                                .SetCallBack(OnServerResponseFound);
        WebServices.instance.SendWebRequest(requestParameters);

    }



    /// <summary>
    /// validate the fields of the screen
    /// </summary>
    private bool ValidateFields()
    {
        if (!ValidationsScript.IsValidEmail(email.text))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid email", null, "Ok"));
            return false;
        }
        return true;
    }

    private void OnServerResponseFound(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            return;
        }
        // Only forgot-password responses are handled; any other key falls through silently after
        // the error check.
        if (responseData.requestKey == WebRequestKey.ForgotPassword)
        {
            JsonData properties = JsonMapper.ToObject(responseData.response);
            // Success needs a code of "0" and a non-null data node. The popup's Login action
            // returns to password login, while Cancel does nothing.
            if (properties["code"].ToString() == "0" && properties["data"] != null)
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(properties["status"].ToString(),
                                                                () => { RegistrationManager.instance.LoadScreen(GameConstants.ScreenName.Registration.LoginViaPassword, null); },
                                                                () => { }, "Login", "Cancel"));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(properties["message"].ToString(), null, "Ok"));
            }
        }
    }

    #endregion

    public void OnTabKeyDown()
    {
        _navigationController.SelectNext();
    }

    /// <summary>
    /// Enter submits like the Submit button and goes through the same validation, but plays no
    /// click sound.
    /// </summary>
    public void OnEnterKeyDown()
    {
        OnClickOnForgotPassword();
    }
}
