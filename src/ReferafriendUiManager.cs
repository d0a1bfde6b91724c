/*
 * Runs the refer-a-friend screen. On start it reads optional screen parameters, fills in player
 * details and any cached invite code, and logs an analytics event. Clicks copy the code, share it
 * or close the screen. When no code is cached, the share click requests one, and
 * OnServerResponseFound writes it into the label.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReferafriendUiManager : ClickListner
{
    [SerializeField] ReferFriendDetials referFriendDetials;

    /// <summary>
    /// Null when the screen was opened without parameters, in which case OnCloseBtnClicked falls
    /// back to destroying the screen.
    /// </summary>
    ReferAFriendParameters _referAFriendParameters;

    void Start()
    {
        if (TryGetComponent<ParametersHolder>(out ParametersHolder component))
        {
            ScreenParameters screenParameters = component.GetParameters();
            // Only the first parameter is used, and the cast throws if it is not a
            // ReferAFriendParameters.
            if (screenParameters != null && screenParameters.parameters != null && screenParameters.parameters.Length > 0)                
                _referAFriendParameters = (ReferAFriendParameters)screenParameters.parameters[0];
        }

        referFriendDetials.UpdatePlayerDetails(PlayerDataManager.GetPlayerData());
        if (PlayerDataManager.GetReferralCodeDetails() != null)
            referFriendDetials.UpdateInviteCode(PlayerDataManager.GetReferralCodeDetails().code);

        Dictionary<string, string> cleverTapParam = new Dictionary<string, string>();
        cleverTapParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
        cleverTapParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
        cleverTapParam.Add("Refer_Now", "Clicked");
        // Logged each time this screen starts.
        CleverTapUnity.SharedInstance.LogEvent("Refer_Now", cleverTapParam);
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.CopyCodeBtn:
                referFriendDetials.CopyToClipboard();
                // Hides the "copied" indicator after two seconds.
                StartCoroutine(StartTimer(2f));
                break;
            case ClickEvents.Back:
                OnCloseBtnClicked();
                break;
            // Shares when referral details are cached; otherwise it fetches the code if the label
            // is empty, and the fetched code is shown but not shared.
            case ClickEvents.InviteYourFriendsbtn:

                Debug.Log("Enter in share referral code is null = " + (PlayerDataManager.GetReferralCodeDetails() == null));
                if (PlayerDataManager.GetReferralCodeDetails() != null)
                {
                    referFriendDetials.UpdateInviteCode(PlayerDataManager.GetReferralCodeDetails().code);
                    NativeFunctionalityIntegration.SharedInstance.ShareText(PlayerDataManager.GetReferralCodeDetails().shareContent + " " + GameConstants.BaseURLS.APP_DOWNLOAD_LINK);
                }
                else if (string.IsNullOrEmpty(referFriendDetials.inviteCode.text))
                {
                    WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.GetReferralCode)
                    .SetMethodType(WebRequestMethod.Get)
                    .SetCallBack(OnServerResponseFound));
                }
                break;
            
        }
    }

    IEnumerator StartTimer(float val)
    {
        yield return new WaitForSeconds(val);
        referFriendDetials.SetCodeCopied(false);
    }

    void OnCloseBtnClicked()
    {
        // With null parameters the ?. yields null, so the comparison is false and the screen is
        // destroyed; when the screen was opened from the wallet, the wallet screen is loaded
        // instead.
        if (_referAFriendParameters?.comingFromScreen == GameConstants.ScreenName.MainMenu.Wallet)
        {            
            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Wallet);
            return;
        }

        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.ReferAFriend);
    }

    /// <summary>
    /// Only GetReferralCode replies are acted on; other request keys pass through with no effect.
    /// </summary>
    private void OnServerResponseFound(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            return;
        }

        if (responseData.requestKey == WebRequestKey.GetReferralCode)
        {
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["data"] != null)
                referFriendDetials.UpdateInviteCode(jsonData["data"]["code"].ToString());
        }
    }
}

public class ReferAFriendParameters
{
    public GameConstants.ScreenName.MainMenu comingFromScreen;
}
