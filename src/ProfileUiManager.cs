/*
 * Drives the profile screen. On load it requests wallet balances and, when no referral code is
 * cached, the referral code. Until those replies arrive, it fills the profile fields from cached
 * player data. Clicks arrive through OnClickOnButton and branch to sharing, KYC, logout, a
 * change-password panel and a change-avatar panel, which share the close logic in OnClickOnClose
 * so that Back hides an open panel before destroying the screen. Password changes and referral
 * lookups share the OnServerResponseFound callback, which tells them apart by request key, while
 * avatar uploads handle their reply inline.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Collections;
using System;

/// <summary>
/// Receives clicks through ClickListner.OnClickOnButton, and Tab and Enter keys through the
/// NavigationClickListner methods at the end of the class.
/// </summary>
public class ProfileUiManager : ClickListner, NavigationClickListner {

    /// <summary>
    /// Moves focus between the password fields; it is only used while the password panel is open.
    /// </summary>
    [SerializeField] NavigationController _navigationController;

    /// <summary>
    /// These panel roots are shown and hidden with SetActive; OnClickOnClose checks the avatar
    /// panel before the password panel.
    /// </summary>
    [SerializeField] GameObject changePasswordScreen;
    [SerializeField] GameObject changeAvatarScreen;

    [SerializeField] ChangePasswordScreen _changePasswordScreen;
    [SerializeField] ProfileDetails _profileDetails;

    /// <summary>
    /// Each child must carry a Button and a "Mask/Image" descendant with an Image, because
    /// AddListnersToAvatars reads both.
    /// </summary>
    [SerializeField] Transform avatarContainer;
    [SerializeField] Image profileImage;

    /// <summary>
    /// The wallet request is sent in Awake, before Start draws the cached balances, so the reply in
    /// OnServerResponse overwrites the cached figures and redraws them.
    /// </summary>
    void Awake() {
        string userId = PlayerDataManager.GetPlayerData().userId;
        WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.GetWalletData)
            .SetParam(userId)
            .SetMethodType(WebRequestMethod.Get)
            .SetCallBack(OnServerResponse));
    }

    void Start(){
        // Reuses a picture already held by GameManager; otherwise the sprite assigned in the scene
        // stays.
        if(GameManager.userProfileImage != null){
            profileImage.sprite = GameManager.userProfileImage;
        }
        
        // The screen opens with the password panel hidden; the avatar panel's starting state is
        // left to the scene.
        changePasswordScreen.SetActive(false);        
        _profileDetails.UpdateKycButton();
        _profileDetails.UpdateBalance(PlayerDataManager.GetPlayerData());

        // A cached referral code is shown at once; otherwise it is fetched, and
        // OnServerResponseFound fills the label when the reply arrives.
        if (PlayerDataManager.GetReferralCodeDetails() != null){
            _profileDetails.UpdateReferralCode(PlayerDataManager.GetReferralCodeDetails().code);
        }
        else{
            WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.GetReferralCode)
            .SetMethodType(WebRequestMethod.Get)
            .SetCallBack(OnServerResponseFound));
        }

        AddListnersToAvatars();
    }

    /// <summary>
    /// Copies five wallet figures from the reply into the shared player data, mapping
    /// depositBalance to mainWallet, withdrawableBalance to winWallet, rummyBonusBalance to bonus
    /// and bonusBalance to telmeNexBonus. On a transport error it only logs a warning and returns,
    /// leaving the cached figures on screen.
    /// </summary>
    private void OnServerResponse(ResponseData responseData){
        if (!string.IsNullOrEmpty(responseData.errorMessage)){
            Debug.LogWarning("Response Error:- " + responseData.errorMessage);            
            return;
        }

        JsonData jsonData = JsonMapper.ToObject(responseData.response);
        Debug.Log(jsonData);

        // A code other than "0" skips the copy, but the redraw below still runs with the previous
        // values.
        if (jsonData["code"].ToString().Equals("0") && jsonData["data"] != null)
        {
            PlayerDataManager.GetPlayerData().availableTotalBalance = double.Parse(jsonData["data"]["availableBalance"].ToString());
            PlayerDataManager.GetPlayerData().mainWallet = double.Parse(jsonData["data"]["depositBalance"].ToString());
            PlayerDataManager.GetPlayerData().winWallet = double.Parse(jsonData["data"]["withdrawableBalance"].ToString());
            PlayerDataManager.GetPlayerData().bonus = double.Parse(jsonData["data"]["rummyBonusBalance"].ToString());
            PlayerDataManager.GetPlayerData().telmeNexBonus = double.Parse(jsonData["data"]["bonusBalance"].ToString());
        }
        
        _profileDetails.UpdateBalance(PlayerDataManager.GetPlayerData());
        Debug.Log("Response:- " + responseData);
    }

    public void OnClickOnBackButton(){
        OnClickOnClose();
    }

    /// <summary>
    /// Every click plays the click sound first, including the cases that are ignored.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);

        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnClose();
                break;
            // Shares only when referral details are cached. If they are not and the label is still
            // empty, it requests the code, and that reply fills the label without sharing.
            case ClickEvents.ShareReferralCode:
              
                Debug.Log("Enter in share referral code is null = " + (PlayerDataManager.GetReferralCodeDetails() == null));
                if (PlayerDataManager.GetReferralCodeDetails() != null)
                {
                    _profileDetails.UpdateReferralCode(PlayerDataManager.GetReferralCodeDetails().code);
                    NativeFunctionalityIntegration.SharedInstance.ShareText(PlayerDataManager.GetReferralCodeDetails().shareContent + " " + GameConstants.BaseURLS.APP_DOWNLOAD_LINK);
                }
                else if (string.IsNullOrEmpty(_profileDetails.referralCode.text))
                {
                    WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.GetReferralCode)
                    .SetMethodType(WebRequestMethod.Get)
                    .SetCallBack(OnServerResponseFound));
                }                
                break;
            // The fields are cleared each time the panel opens so earlier input is not shown, and
            // then focus goes to the default field.
            case ClickEvents.ChnagePassword:
                _changePasswordScreen.ResetText();
                changePasswordScreen.SetActive(true);
                _navigationController.SelectDefault();
                break;
            // Submit is ignored unless the password panel is visible.
            case ClickEvents.Submit:
                if (changePasswordScreen.activeInHierarchy)
                    OnClickOnChangePassword();
               
                break;
            case ClickEvents.KYC:

                KycParameters kycParameters = new KycParameters();
                kycParameters.comingFromScreen = GameConstants.ScreenName.MainMenu.Profile;
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.KYC, kycParameters);
                break;
            
            case ClickEvents.Logout:

                // Asks for confirmation first. On Yes it signs out of the external provider that
                // matches the registration type, then logs out of the app; No does nothing.
                MainMenuController.instance.ShowMessage(new MessageParameters("Are you sure you want to logout?",
                delegate
                {
                    if (PlayerDataManager.GetPlayerData().GetRegistrationType().Equals(RegistrationType.google))
                    {
                        GoogleSignInIntegration.instance.SignOut();
                    }
                    else if (PlayerDataManager.GetPlayerData().GetRegistrationType().Equals(RegistrationType.facebook))
                    {
                        FacebookIntegration.instance.LogOut();
                    }

                    MainMenuController.instance.Logout();
                },
                delegate
                {

                }, "Yes", "No"));
                break;

            // These events are accepted and ignored on this screen.
            case ClickEvents.Login:                
            case ClickEvents.Register:                
            case ClickEvents.LoginWithFacebook:                
            case ClickEvents.ForgotPassword:
                break;

            case ClickEvents.ChangeProfilePicture:
                ShowAvatarScreen(true);
                break;
        }
    }

    public void ShowAvatarScreen(bool isShow){
        changeAvatarScreen.SetActive(isShow);
    }

    /// <summary>
    /// Shows the new picture here and hands it to GameManager for use outside this screen.
    /// </summary>
    void UpdateProfileImage(Sprite sprite){        
        profileImage.sprite = sprite;
        GameManager.instance.SetDownloadedProfilePicture(sprite);
    }

    /// <summary>
    /// Back closes the topmost layer: the avatar panel if it is open, else the password panel, else
    /// the whole screen object. With both panels open, the first press hides only the avatar panel.
    /// </summary>
    void OnClickOnClose(){
        if (changeAvatarScreen.activeInHierarchy){
            changeAvatarScreen.SetActive(false);
        }
        else if (changePasswordScreen.activeInHierarchy){
            changePasswordScreen.SetActive(false);
        }
        else{
            Destroy(gameObject);
        }
    }

    #region Change Password
    /// <summary>
    /// Marked serializable so the three input fields can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class ChangePasswordScreen{
        public InputField oldPassword;
        public InputField newPassword;
        public InputField confirmPassword;

        public void ResetText(){
            oldPassword.text = newPassword.text = confirmPassword.text = "";
        }

        /// <summary>
        /// Returns the first failing rule's message, or an empty string when all rules pass, and
        /// callers treat empty as valid. Empty fields are reported before the password rule, and
        /// the rule before the match check. For example, with all fields filled and a new password
        /// that passes the rule but a different confirmation, it returns the mismatch message.
        /// </summary>
        public string ValidateField()
        {
            if (string.IsNullOrEmpty(oldPassword.text) || string.IsNullOrEmpty(newPassword.text) || string.IsNullOrEmpty(confirmPassword.text)){
                return "All fields are required";
            }else if (!ValidationsScript.IsValidPassword(newPassword.text)){
                return "Password must contains atleast 8 characters";
            }else if (newPassword.text != confirmPassword.text){
                return "Password does not matched";           
            }
            
            return "";
        }
    }

    /// <summary>
    /// Validates first, then sends only the old and new passwords, each encrypted by
    /// RSAEncryptionHandller; the confirmation is checked locally and never sent. The analytics
    /// event is logged as soon as the request is built, before the server answers.
    /// </summary>
    public void OnClickOnChangePassword()
    {
        string errorMessage = _changePasswordScreen.ValidateField();

        if (!string.IsNullOrEmpty(errorMessage))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(errorMessage, null, "Ok"));
            return;
        }

        ChangePasswordRequest changePasswordRequest =
           new ChangePasswordRequest(RSAEncryptionHandller.Encrypt(_changePasswordScreen.oldPassword.text),
           RSAEncryptionHandller.Encrypt(_changePasswordScreen.newPassword.text));

        Dictionary<string, string> eventParam = new Dictionary<string, string>();
        eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
        eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
        eventParam.Add("changePassword", "changed");
        AppsFlyerIntegration.instance.LogEvent("Password_Changed", eventParam);

        // The loading screen stays up until OnServerResponseFound hides it.
        MainMenuController.instance.ShowLoadingScreen(true);
        WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.ChangePassword)
            .SetRequestData(JsonConvert.SerializeObject(changePasswordRequest))
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack(OnServerResponseFound));
    }

    /// <summary>
    /// Shared by the password change and referral lookup requests, and a transport error from
    /// either hides the loading screen and shows the error. For a password change, a code of "0"
    /// with data shows the server message and closes the panel on Ok. Otherwise the message is
    /// shown and the panel stays open for another try.
    /// </summary>
    private void OnServerResponseFound(ResponseData responseData)
    {
        if (!string.IsNullOrEmpty(responseData.errorMessage))
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            return;
        }


        if (responseData.requestKey == WebRequestKey.ChangePassword)
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["code"].ToString().Equals("0") && jsonData["data"] != null)
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["message"].ToString(), delegate
                {
                    changePasswordScreen.SetActive(false);
                }, "Ok"));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["message"].ToString(), delegate
                {

                }, "Ok"));
            }
        }
        else if (responseData.requestKey == WebRequestKey.GetReferralCode)
        {
            // The referral reply only fills the label; it neither stores the details nor starts
            // sharing.
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["data"] != null)
                _profileDetails.UpdateReferralCode(jsonData["data"]["code"].ToString());
        }
    }
    #endregion Change Password    

    #region Change Avatar    

    /// <summary>
    /// Hooks each avatar button to upload its own sprite. The sprite is read into a local declared
    /// inside the loop, so each lambda keeps its own value. Reading GetChild(i) inside the lambda
    /// would instead see the shared loop counter's final value.
    /// </summary>
    void AddListnersToAvatars()
    {
        for (int i = 0; i < avatarContainer.childCount; i++)
        {
            Button button = avatarContainer.GetChild(i).GetComponent<Button>();
            Sprite choosenSprite = avatarContainer.GetChild(i).Find("Mask/Image").GetComponent<Image>().sprite;
            button.onClick.AddListener(() =>
            {
                UploadAvatar(choosenSprite);
            });
        }
    }

    /// <summary>
    /// Opens the image picker under this transform; a null sprite uploads nothing.
    /// </summary>
    public void OnClickOnChooseAvatarFromLocalStorage()
    {
        UtilityScript.ShowImagePickerPanel(transform, delegate (Sprite choosenSprite)
        {
            if (choosenSprite != null)
            {
                UploadAvatar(choosenSprite);
            }
        });
    }

    /// <summary>
    /// Encodes the sprite's texture as PNG and posts it as form field "image". The file name comes
    /// from the texture name, so "Avatar_3" becomes "Avatar_3.png". An unnamed texture gets a
    /// random name such as "avatar537.png" (numbers 1 to 9999) and keeps it. The panel closes and
    /// the analytics event is logged right after sending, but the picture changes only after a
    /// reply with no error.
    /// </summary>
    private void UploadAvatar(Sprite avatar)
    {
        string fileName = "";
        if (string.IsNullOrEmpty(avatar.texture.name))
        {
            fileName = "avatar" + UnityEngine.Random.Range(1, 10000) + ".png";
            avatar.texture.name = fileName;
        }
        else
        {
            fileName = avatar.texture.name + ".png";
        }
        // EncodeToPNG needs a readable texture, so a duplicate is encoded and then destroyed right
        // away.
        Texture2D readableTexture = UtilityScript.DuplicateTexture(avatar.texture);
        byte[] bytes = readableTexture.EncodeToPNG();
        Destroy(readableTexture);
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", bytes, fileName);

        MainMenuController.instance.ShowLoadingScreen(true);
        // Sets a timeout of 600 in WebServices' timer units; the other requests in this class set
        // none.
        WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.UserProfileUpload)
            .SetRequestData(form)
            .SetMethodType(WebRequestMethod.PostWithFormData)
            .SetTimeOutTimer(600)
            .SetCallBack((ResponseData responseData) =>
            {
                MainMenuController.instance.ShowLoadingScreen(false);
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                    return;
                }

                JsonData jsonData = JsonMapper.ToObject(responseData.response);
                // The message shows the reply's status field as text.
                MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["status"].ToString(), null, "Ok"));
                UpdateProfileImage(avatar);
            }));
        ShowAvatarScreen(false);

        Dictionary<string, string> eventParam = new Dictionary<string, string>();
        eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
        eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
        eventParam.Add("profileUpdate", "update");
        AppsFlyerIntegration.instance.LogEvent("Profile_Updated", eventParam);
    }

    /// <summary>
    /// Coroutine form of the upload reply handling. It waits for a WWW request to finish, then
    /// parses and reports its text, and shows a fixed error message when the text is not valid
    /// JSON.
    /// </summary>
    IEnumerator WaitAndUploadProfileImage(WWW www, Sprite avatar)
    {
        yield return www;
        Debug.Log("image upload status = " + www.text);

        MainMenuController.instance.ShowLoadingScreen(false);
        if (UtilityScript.IsValidJson(www.text))
        {
            JsonData jsonData = JsonMapper.ToObject(www.text);
            MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["status"].ToString(), null, "Ok"));
            UpdateProfileImage(avatar);
        }
        else
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Error while uploading image", null, "Ok"));
        }
    }
    #endregion Change Avatar

    #region Profile Section
    /// <summary>
    /// Text references for the profile view, assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class ProfileDetails
    {
        public Text depositBalance;
        public Text bonusBalance;
        public Text withdrawableBalance;
        public Text totalBalance;
        public Text referralCode;
        public Text userName;
        public Text kycButtonTxt;
        public Text telmeNexBonus;

        public void UpdateReferralCode(string updated){
            referralCode.text = updated;
        }        

        /// <summary>
        /// Formats each figure to two decimals, so 12.5 shows as "12.50" and 3 as "3.00"; the name
        /// shown is displayName rather than userName.
        /// </summary>
        public void UpdateBalance(PlayerPersonalData playerData){
            userName.text = playerData.displayName;
            depositBalance.text = playerData.mainWallet.ToString("0.00");
            bonusBalance.text = playerData.bonus.ToString("0.00");
            withdrawableBalance.text = playerData.winWallet.ToString("0.00");
            totalBalance.text = playerData.availableTotalBalance.ToString("0.00"); 
            telmeNexBonus.text = playerData.telmeNexBonus.ToString("0.00"); 
        }

        /// <summary>
        /// Reads the cached KYC details; in this class it runs once, from Start.
        /// </summary>
        public void UpdateKycButton(){
            if(PlayerDataManager.GetKYCDetails().IsKYCVerified())
                kycButtonTxt.text = "KYC Updated";
            else kycButtonTxt.text = "Verify KYC";
        }
    }
    #endregion Profile Section

    /// <summary>
    /// Tab moves focus only while the password panel is open.
    /// </summary>
    public void OnTabKeyDown()
    {
        if(changePasswordScreen.activeInHierarchy)
            _navigationController.SelectNext();
    }

    /// <summary>
    /// Enter submits the password form the same way the Submit button does, and only while its
    /// panel is open.
    /// </summary>
    public void OnEnterKeyDown()
    {
        if (changePasswordScreen.activeInHierarchy)
            OnClickOnChangePassword();
    }
}
