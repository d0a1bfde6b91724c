/*
 * Runs a KYC screen made of a summary list and four sub-screens for email, phone, PAN and bank
 * details, switching between them by toggling the GameObjects registered in screen. ShowScreen
 * records activeScreen, sets the heading and fills the chosen sub-screen from kycDetails, and
 * activeScreen then decides where Submit, Resend and image uploads are routed. Email and phone use
 * two steps on one endpoint: a request with an empty otp asks for a code and starts a countdown,
 * then a request carrying the typed OTP verifies it. PAN and bank forms need a document image
 * uploaded first, tracked through isImageUploaded, a tick mark and a number saved in PlayerPrefs.
 * Each successful server reply replaces kycDetails and is stored back through PlayerDataManager.
 */
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Clicks arrive as ClickEvents values through the OnClickOnButton override. activeScreen is
/// assigned only inside ShowScreen, so it always names the last screen passed there, and every
/// routing decision below depends on it.
/// </summary>
public class KYCUiManager : ClickListner
{
    /// <summary>
    /// 1048576 * 10 = 10,485,760 bytes. GetImageAndSend compares the PNG-encoded size against this
    /// with a strict less-than, so an encoding of exactly that many bytes is refused.
    /// </summary>
    private const long MAX_IMAGE_SIZE_IN_BYTE = 1048576 * 10;
    /// <summary>
    /// These four strings are sent as the key property of the JSON bodies built in this class;
    /// EMAIL_TYPE and PHONE_TYPE also serve as labels in the analytics events.
    /// </summary>
    private const string PHONE_TYPE = "phone";
    private const string EMAIL_TYPE = "email";
    private const string PAN_TYPE = "PAN";
    private const string BANK_TYPE = "BANK";

    /// <summary>
    /// Pairs a panel with its enum value. ShowScreen activates every entry whose screenName matches
    /// and deactivates all others, while GetScreen and UpdateScreenDetails use only the first match
    /// when a value is listed twice.
    /// </summary>
    [Serializable]
    public class ScreenDetails
    {
        public GameObject screenObject;
        public KYCScreens screenName;
    }

    [Serializable]
    public class FieldDetails
    {
        public string fieldName;
        public InputField inputField;
        public Image image;
    }

    /// <summary>
    /// Groups the summary-row widgets and the change/verify panel for email; the outer class keeps
    /// a single instance in _mailDetails.
    /// </summary>
    [Serializable]
    public class MailDetails
    {
        [Serializable]
        public class ListData
        {
            public Text statusText;
            public Text emailText;
            public GameObject button;
            /// <summary>
            /// Writes the plain address into the row. Only a Verified status gives green "Verified"
            /// and hides the row's button; every other status value, not just an unverified one,
            /// shows red "Unverified" with the button visible.
            /// </summary>
            public void UpdateInList(ServerResponseData.MailDetails mailDetails)
            {
                emailText.text = mailDetails.userEmailPlain;

                if(mailDetails.verifyStatus == ServerResponseData.KYCStatus.Verified)
                {
                    statusText.color = Color.green;
                    statusText.text = "Verified";
                    button.SetActive(false);
                }
                else
                {
                    statusText.color = Color.red;
                    statusText.text = "Unverified";
                    button.SetActive(true);
                }

            }
        }

        [Serializable]
        public class ChangeOrVerify
        {
            public InputField mailId;
            public InputField OTP;
            public Text resendCountDown;
            public Text title;
            public GameObject resendButton;
            public GameObject changeMailScreen;
            public GameObject verifyMailScreen;
            /// <summary>
            /// True only while WaitAndShowCountDown is running. UpdateScreenDetails reads it so
            /// that returning to the email screen during the countdown opens the OTP step instead
            /// of the address step.
            /// </summary>
            public bool isRoutineRunning = false;

            /// <summary>
            /// Counts from 200 down to 0 inclusive, 201 ticks one second apart, so the resend
            /// button stays hidden for about 201 seconds. Each tick shows GetRemainingCountDown of
            /// the remaining count inside brackets; the button and the flag are restored only after
            /// the loop ends.
            /// </summary>
            public IEnumerator WaitAndShowCountDown()
            {
                isRoutineRunning = true;
                resendCountDown.gameObject.SetActive(true);
                resendButton.gameObject.SetActive(false);
                for (int counter = 200; counter >= 0; counter--)
                {
                    resendCountDown.text = "(" + UtilityScript.GetRemainingCountDown(counter) + ")";
                    yield return new WaitForSeconds(1);
                }

                resendCountDown.gameObject.SetActive(false);
                resendButton.gameObject.SetActive(true);
                isRoutineRunning = false;
            }

            public void ShowChangeMailScreen(string mail)
            {
                mailId.text = mail.Contains("@dummy-mail.example") ? "" : mail;
                changeMailScreen.SetActive(true);
                verifyMailScreen.SetActive(false);
            }

            /// <summary>
            /// The title quotes the current mailId text, which holds the address just submitted
            /// from the change step, rather than the mail argument. The OTP field is emptied so a
            /// code typed for an earlier request is not carried over.
            /// </summary>
            public void ShowVerifyMailScreen(string mail)
            {
                title.text = "(OTP sent to your mail: " + mailId.text + ")";
                OTP.text = "";
                changeMailScreen.SetActive(false);
                verifyMailScreen.SetActive(true);
            }

            /// <summary>
            /// OnClickOnSubmitOnEmailScreen uses this to tell which step a Submit belongs to.
            /// activeInHierarchy is also false whenever a parent is inactive, so the answer only
            /// distinguishes the two steps while the email panel itself is shown.
            /// </summary>
            public bool IsChangeEmailScreenActive()
            {
                return changeMailScreen.activeInHierarchy;
            }
        }

        public ListData listData;
        public ChangeOrVerify changeOrVeirfy;
    }

    [Serializable]
    public class PhoneDetails
    {
        [Serializable]
        public class ListData
        {
            public Text statusText;
            public Text phoneTextInList;
            public Text buttonText;

            /// <summary>
            /// Unlike the email row, the phone row's control stays visible in both states and only
            /// its label changes: "Change" when Verified, "Verify" for any other status.
            /// </summary>
            public void UpdateInList(ServerResponseData.PhoneDetails phoneDetails)
            {
                phoneTextInList.text = phoneDetails.userPhoneNumberPlain;

                if (phoneDetails.verifyStatus == ServerResponseData.KYCStatus.Verified)
                {
                    statusText.color = Color.green;
                    statusText.text = "Verified";
                    buttonText.text = "Change";
                }
                else
                {
                    statusText.color = Color.red;
                    statusText.text = "Unverified";
                    buttonText.text = "Verify";
                }
            }
        }

        [Serializable]
        public class ChangeOrVerify
        {
            public InputField mobileNo;
            public InputField OTP;
            public Text resendCountDown;
            public Text title;
            public GameObject resendButton;
            public GameObject chnagePhoneScreen;
            public GameObject verifyPhoneScreen;
            /// <summary>
            /// Plays the same role as the email flag: set during the resend countdown and read by
            /// UpdateScreenDetails to reopen the OTP step.
            /// </summary>
            public bool isRoutineRunning = false;

            /// <summary>
            /// Same 201-second countdown as the email panel, driving this panel's own resend button
            /// and text.
            /// </summary>
            public IEnumerator WaitAndShowCountDown()
            {
                isRoutineRunning = true;
                resendCountDown.gameObject.SetActive(true);
                resendButton.gameObject.SetActive(false);
                for (int counter = 200; counter >= 0; counter--)
                {
                    resendCountDown.text = "(" + UtilityScript.GetRemainingCountDown(counter) + ")";
                    yield return new WaitForSeconds(1);
                }

                resendCountDown.gameObject.SetActive(false);
                resendButton.gameObject.SetActive(true);
                isRoutineRunning = false;
            }

            /// <summary>
            /// Keeps only the last ten characters of a longer number, e.g. a stored "+919876543210"
            /// (13 characters) becomes Substring(3, 10) = "9876543210"; numbers of ten or fewer
            /// characters are shown unchanged. OnClickOnSubmitOnPhoneScreen adds "+91" itself
            /// before sending, so the field holds only the local part.
            /// </summary>
            public void ShowPhoneChangeScreen(string phone)
            {
                if(phone.Length > 10)
                {
                    phone = phone.Substring(phone.Length - 10, 10);
                }
                mobileNo.text = phone;
                chnagePhoneScreen.SetActive(true);
                verifyPhoneScreen.SetActive(false);
            }

            /// <summary>
            /// The title quotes mobileNo's current text, the number just submitted; the OTP field
            /// is cleared and the change panel hidden.
            /// </summary>
            public void ShowPhoneVerifyScreen(string phone)
            {
                title.text = "(OTP sent to your mobile number : " + mobileNo.text + ")";
                OTP.text = "";
                chnagePhoneScreen.SetActive(false);
                verifyPhoneScreen.SetActive(true);
            }

            /// <summary>
            /// Tells OnClickOnSubmitOnPhoneScreen whether Submit is asking for a code or verifying
            /// one.
            /// </summary>
            public bool IsChangePhoneScreenActive()
            {
                return chnagePhoneScreen.activeInHierarchy;
            }
        }

        public ListData listData;
        public ChangeOrVerify changeOrVeirfy;
    }

    [Serializable]
    public class PanDetails
    {
        [Serializable]
        public class ListData
        {
            public Text statusText;
            public Text phoneTextInList;
            public GameObject buttonInList;
            /// <summary>
            /// The row shows panNumber while the submission form works with panNumberPlain. The
            /// button is hidden only when the status is Verified.
            /// </summary>
            public void UpdateInList(ServerResponseData.PanDetails panDetails)
            {
                phoneTextInList.text = panDetails.panNumber;

                if (panDetails.verifyStatus == ServerResponseData.KYCStatus.Verified)
                {
                    statusText.color = Color.green;
                    statusText.text = "Verified";
                    buttonInList.SetActive(false);
                }
                else
                {
                    statusText.color = Color.red;
                    statusText.text = "Unverified";
                    buttonInList.SetActive(true);
                }
            }
        }

        [Serializable]
        public class SubmisionScreen
        {
            public InputField panNo;
            public InputField name;
            public CustomDropDown state;
            public Text dob;
            public Image panImage;
            public Image uploadingBar;
            public GameObject uploadCompleteMark;
            /// <summary>
            /// Set by UpdateDetails and by the upload progress routine, cleared when an upload is
            /// rejected or a new one starts; Validate refuses to submit while it is false.
            /// </summary>
            public bool isImageUploaded;
            public ButtonScript submitButton;
            public GameObject stateElementPrefab;
            public Transform stateContainer;

            /// <summary>
            /// Fills the form from stored PAN details. With no PAN number yet the dropdown shows
            /// its default caption, otherwise the stored state name, and isValueSelected follows
            /// whether a state is stored, so a saved state counts as chosen without the user
            /// reopening the dropdown.
            /// </summary>
            public void UpdateDetails(ServerResponseData.PanDetails panDetails)
            {
                panNo.text = panDetails.panNumberPlain;
                name.text = panDetails.fullNameOnPan;
                if (string.IsNullOrEmpty(panDetails.panNumberPlain))
                    state.SetCaptionText(state.DEFAULT_CAPTION_TEXT);
                else
                    state.SetCaptionText(panDetails.stateOnPan);
                if (!string.IsNullOrEmpty(panDetails.stateOnPan))
                    state.isValueSelected = true;
                else
                    state.ResetSelectedValue();
                dob.text = panDetails.dobOnPan;

                // The bar starts empty each time the form is filled; any running upload routine
                // will move it again.
                uploadingBar.fillAmount = 0;
                // The image counts as already uploaded when the number saved in PlayerPrefs after
                // the last finished upload equals the stored PAN number, or when the PAN is
                // Verified. Otherwise the user must upload again before Validate passes.
                if(PlayerPrefs.GetString("UserPanNumber").Equals(panDetails.panNumberPlain) || panDetails.verifyStatus == ServerResponseData.KYCStatus.Verified)
                {
                    uploadCompleteMark.SetActive(true);
                    isImageUploaded = true;
                }
                else
                {
                    isImageUploaded = false;
                    uploadCompleteMark.SetActive(false);
                }
            }

            /// <summary>
            /// Checks run in order and the first failure's message is returned: missing fields, PAN
            /// format via ValidationsScript, name length, then the image. The empty check on dob
            /// comes before dob.text[0], so indexing never meets an empty string. A dob whose first
            /// character is not a digit counts as missing; a date written by the calendar callback
            /// such as "05-03-2001" passes.
            /// </summary>
            public bool Validate(out string error)
            {
                error = "";
                if (string.IsNullOrEmpty(panNo.text) || string.IsNullOrEmpty(name.text) || state.isValueSelected == false || string.IsNullOrEmpty(dob.text) || char.IsDigit(dob.text[0]) == false)
                {
                    error = "All fields are required";
                    return false;
                }
                else if(ValidationsScript.IsValidPan(panNo.text) == false)
                {
                    error = "Please enter valid pan details";
                    return false;
                }
                else if(name.text.Length < 3)
                {
                    error = "Please enter valid name";
                    return false;
                }
                else if(isImageUploaded == false)
                {
                    error = "Please upload pan card image";
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Sends a GET for the permitted states and hands the reply to OnStateResponse; until
            /// that reply arrives the container keeps whatever buttons it already had.
            /// </summary>
            public void GetPermittedState()
            {
                WebServices.instance.SendWebRequest(new RequestParameters()
                                .SetRequestKey(WebRequestKey.GetPermittedState)
                                .SetMethodType(WebRequestMethod.Get)
                                .SetCallBack(OnStateResponse));
            }

            /// <summary>
            /// On an error message a warning is logged and shown and the existing state buttons
            /// stay as they were. Otherwise the data array is turned back into JSON text from
            /// LitJson and read by Json.NET as a list of StateData.
            /// </summary>
            public void OnStateResponse(ResponseData responseData)
            {
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    Debug.LogWarning("Response Error:- " + responseData.errorMessage);
                    MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, yesCallBack: null));
                    return;
                }


                LitJson.JsonData jsonResponse = LitJson.JsonMapper.ToObject(responseData.response);
                Debug.Log("State Response:- " + responseData);
                Debug.Log(jsonResponse);
                List<StateData> responseDetails = JsonConvert.DeserializeObject<List<StateData>>(jsonResponse["data"].ToJson());
                Debug.Log(responseDetails);

                // LINQ OrderBy is a stable sort, so states with equal names keep the order the
                // server sent them in.
                responseDetails = responseDetails.OrderBy(o => o.name).ToList();
                // The container is emptied before new buttons are created, so opening the PAN
                // screen repeatedly does not stack duplicate states.
                UtilityScript.EmptyContainer(stateContainer);
                for (int i = 0; i < responseDetails.Count; i++)
                {
                    GameObject stateElement = Instantiate(stateElementPrefab, stateContainer);
                    // Buttons are named by their index in the sorted list, e.g. "0" for the
                    // alphabetically first state; the dropdown receives the clicked element
                    // itself.
                    stateElement.name = i.ToString();
                    // Each listener captures its own stateElement, so every button reports the
                    // element that was clicked.
                    stateElement.GetComponent<Button>().onClick.AddListener(() => {
                        state.OnClickOnElement(stateElement);
                    });
                    // The label shows the state's name, which is the value the dropdown later
                    // reports through GetSelectedValue for the submit request.
                    stateElement.GetComponentInChildren<Text>().text = responseDetails[i].name;
                }

            }
        }

        public ListData listData;
        public SubmisionScreen submissionScreen;
    }

    [Serializable]
    public class BankDetails
    {
        [Serializable]
        public class ListData
        {
            public Text statusText;
            public Text phoneTextInList;
            public GameObject buttonInList;
            /// <summary>
            /// Shows accNumber in the row while the form uses accNumberPlain; the button is hidden
            /// only when the bank details are Verified.
            /// </summary>
            public void UpdateInList(ServerResponseData.BankDetails bankDetails)
            {
                phoneTextInList.text = bankDetails.accNumber;

                if (bankDetails.verifyStatus == ServerResponseData.KYCStatus.Verified)
                {
                    statusText.color = Color.green;
                    statusText.text = "Verified";
                    buttonInList.SetActive(false);
                }
                else
                {
                    statusText.color = Color.red;
                    statusText.text = "Unverified";
                    buttonInList.SetActive(true);
                }
            }
        }

        [Serializable]
        public class SubmisionScreen
        {
            public InputField accoNo;
            public InputField confirmAccNo;
            public InputField name;
            public InputField ifscCode;
            public CustomDropDown documentType;
            public Image docImage;
            public Image uploadingBar;

            public GameObject uploadCompleteMark;
            public bool isImageUploaded;

            /// <summary>
            /// Both account fields receive the same stored number, so a reopened form passes the
            /// match check in Validate without retyping. The image counts as uploaded when the
            /// number saved under "BankAccNumber" after the last finished upload equals the stored
            /// number, or when the details are Verified.
            /// </summary>
            public void UpdateDetails(ServerResponseData.BankDetails bankDetails)
            {
                accoNo.text = bankDetails.accNumberPlain;
                confirmAccNo.text = bankDetails.accNumberPlain;
                name.text = bankDetails.fullName;
                ifscCode.text = bankDetails.IFSCCode;

                uploadingBar.fillAmount = 0;
                if (PlayerPrefs.GetString("BankAccNumber").Equals(bankDetails.accNumberPlain)|| bankDetails.verifyStatus == ServerResponseData.KYCStatus.Verified)
                {
                    uploadCompleteMark.SetActive(true);
                    isImageUploaded = true;
                }
                else
                {
                    isImageUploaded = false;
                    uploadCompleteMark.SetActive(false);
                }
            }

            /// <summary>
            /// Requires account number, name and IFSC code, then an exact string match between the
            /// two account fields ("1234" and "1234 " differ), then an uploaded document. The
            /// document type is not checked here; it is checked when the user picks an image.
            /// </summary>
            public bool Validate(out string error)
            {
                error = "";
                if (string.IsNullOrEmpty(accoNo.text) || string.IsNullOrEmpty(name.text) || string.IsNullOrEmpty(ifscCode.text))
                {
                    error = "All fields are required";
                    return false;
                }
                else if (accoNo.text != confirmAccNo.text)
                {
                    error = "Account no does not matched";
                    return false;
                }
                else if (isImageUploaded == false)
                {
                    error = "Please upload document image";
                    return false;
                }
                return true;
            }
        }

        public ListData listData;
        public SubmisionScreen submissionScreen;
    }

    /// <summary>
    /// Values are KYC = 0, PanDetails = 2, BankDetails = 3, ChangeOrVerifyEmail = 4,
    /// ChangeOrVerifyPhone = 5, with no member at 1. Unity serializes enum fields as their integer,
    /// so renumbering would remap the screen entries set in the Inspector.
    /// </summary>
    [Serializable]
    public enum KYCScreens
    {
        KYC,
        PanDetails = 2,
        BankDetails,
        ChangeOrVerifyEmail,
        ChangeOrVerifyPhone,
    }

    /// <summary>
    /// ShowScreen walks every entry of this list, so a panel that is not registered here is never
    /// switched on or off by this class.
    /// </summary>
    [SerializeField]
    List<ScreenDetails> screen;

    [SerializeField]
    Text headingText;

    [SerializeField]
    MailDetails _mailDetails;

    [SerializeField]
    PhoneDetails _phoneDetails;

    [SerializeField]
    PanDetails _panDetails;

    [SerializeField]
    BankDetails _bankDetails;

    /// <summary>
    /// Set from GameManager.ShowCalender when the DOB button is clicked, and destroyed by
    /// OnClickOnBackButton if it is still set.
    /// </summary>
    GameObject calenderObject;

    /// <summary>
    /// Taken from the first ParametersHolder parameter in Start and left null when none is given;
    /// OnClickOnBackButton reads comingFromScreen from it to decide where Back leads.
    /// </summary>
    KycParameters _kycParameters;
    /// <summary>
    /// Decides where Submit, Resend, image previews and uploads go, and whether Back leaves the KYC
    /// screen or returns to the list.
    /// </summary>
    KYCScreens activeScreen;

    /// <summary>
    /// Working copy of the KYC data that fills every screen. It is replaced from each successful
    /// server reply and written back with PlayerDataManager.SetKycDetails.
    /// </summary>
    [SerializeField]
    ServerResponseData.KYCDetails kycDetails;

    /// <summary>
    /// kycDetails must be loaded before ShowScreen, because UpdateScreenDetails fills the list rows
    /// from it straight away.
    /// </summary>
    void Start()
    {
        if (TryGetComponent(out ParametersHolder parametersHolder))
        {
            ScreenParameters screenParameters = parametersHolder.GetParameters();
            if(screenParameters != null && screenParameters.parameters != null && screenParameters.parameters.Length > 0)
            {
                // The first parameter is cast directly, so it has to be a KycParameters; any other
                // type throws InvalidCastException.
                _kycParameters = (KycParameters)(screenParameters.parameters[0]);
            }
        }

        this.kycDetails = PlayerDataManager.GetKYCDetails();

        ShowScreen(KYCScreens.KYC);
    }

    /// <summary>
    /// Any open calendar is destroyed first. From a sub-screen Back returns to the list; from the
    /// list it logs the current verification statuses as an analytics event and then leaves toward
    /// the origin screen.
    /// </summary>
    public void OnClickOnBackButton()
    {
        if(calenderObject != null)
        {
            Destroy(calenderObject);
        }

        if (activeScreen == KYCScreens.KYC)
        {
            System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
            eventParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
            eventParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
            eventParam.Add("Bank_Verification_Status", kycDetails.bankDetails.verifyStatus.ToString());
            eventParam.Add("Email_Verification_Status", kycDetails.mailDetails.verifyStatus.ToString());
            eventParam.Add("Pan_Verification_Status", kycDetails.panDetails.verifyStatus.ToString());
            eventParam.Add("is_KYC_All_Complete", kycDetails.IsKYCVerified() ? "YES" : "NO");
            CleverTapUnity.SharedInstance.LogEvent("KYC", eventParam);

            // Only three origins are handled: from the right side menu the KYC screen is
            // destroyed, from Profile or Wallet that screen is loaded. When _kycParameters is null
            // the ?. yields null, no branch matches and the KYC screen stays open.
            if (_kycParameters?.comingFromScreen == GameConstants.ScreenName.MainMenu.RightSideMenu)
            {
                MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.KYC);
            }
            else if(_kycParameters?.comingFromScreen == GameConstants.ScreenName.MainMenu.Profile)
            {
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Profile);
            }
            else if (_kycParameters?.comingFromScreen == GameConstants.ScreenName.MainMenu.Wallet)
            {
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Wallet);
            }
        }
        else
        {
            ShowScreen(KYCScreens.KYC);
        }
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        // The click sound plays for every event, including values with no case in this switch.
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnBackButton();
                break;
            case ClickEvents.Email:
                ShowScreen(KYCScreens.ChangeOrVerifyEmail);
                break;
            case ClickEvents.Phone:
                ShowScreen(KYCScreens.ChangeOrVerifyPhone);
                break;
            case ClickEvents.Pan:
                ShowScreen(KYCScreens.PanDetails);
                break;
            case ClickEvents.Bank:
                ShowScreen(KYCScreens.BankDetails);
                break;
            case ClickEvents.Submit:
                // Submit is routed by activeScreen; on the list screen no branch matches and the
                // click does nothing.
                if(activeScreen == KYCScreens.ChangeOrVerifyEmail)
                {
                    OnClickOnSubmitOnEmailScreen();
                }
                else if (activeScreen == KYCScreens.ChangeOrVerifyPhone)
                {
                    OnClickOnSubmitOnPhoneScreen();
                }
                else if (activeScreen == KYCScreens.PanDetails)
                {
                    OnClickOnSubmitOnPanScreen();
                }
                else if (activeScreen == KYCScreens.BankDetails)
                {
                    OnClickOnSubmitOnBankScreen();
                }
                break;
            case ClickEvents.ReSend:
                OnClickOnResendOTP();
                break;
            case ClickEvents.ChooseImageFromGallary:
                // Bank uploads need a document type first because its value is sent as docName;
                // PAN uploads skip this check. GetImageAndSend ignores a null sprite.
                if(activeScreen == KYCScreens.BankDetails && !_bankDetails.submissionScreen.documentType.isValueSelected)
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters("Please select document type", null, "Ok"));
                    return;
                }
                UtilityScript.ShowImagePickerPanel(transform, (choosenSprite) =>
                {
                    GetImageAndSend(choosenSprite);
                });
                break;
            case ClickEvents.DOB:
                // The calendar opens at today minus 18 years. Only a confirmed choice (isSucess
                // true) writes the date as dd-MM-yyyy, e.g. 5 March 2001 becomes "05-03-2001",
                // which starts with a digit as the PAN Validate requires.
                calenderObject = GameManager.instance.ShowCalender(transform, DateTime.Now.AddYears(-18), (selectedDate, isSucess) => {
                    if (isSucess)
                    {
                        _panDetails.submissionScreen.dob.text = selectedDate.ToString("dd-MM-yyyy");
                    }
                });
                break;
        }
    }

    /// <summary>
    /// Encodes the sprite's whole texture to PNG and sends it as form field "image"; the size limit
    /// applies to the PNG bytes, not to the original file. activeScreen decides both the preview
    /// target and the endpoint: PanDetails goes to the PAN upload, any other screen to the bank
    /// upload.
    /// </summary>
    private void GetImageAndSend(Sprite choosenSprite)
    {
        if (choosenSprite == null)
            return;

        // Texture2D.EncodeToPNG works only on a texture whose pixels are readable from script.
        byte[] bytes = choosenSprite.texture.EncodeToPNG();
        if (bytes.Length < MAX_IMAGE_SIZE_IN_BYTE)
        {
            // The preview is set before sending, so it stays visible even if the server later
            // rejects the upload.
            if (activeScreen == KYCScreens.PanDetails)
                _panDetails.submissionScreen.panImage.sprite = choosenSprite;
            else
                _bankDetails.submissionScreen.docImage.sprite = choosenSprite;

            string textureName = "";
            // A nameless texture gets "pan" plus a random number from 1 to 9999, since
            // Random.Range with ints excludes its maximum, e.g. "pan4821.png", and that name is
            // written back to the texture. A named texture just has ".png" appended.
            if (string.IsNullOrEmpty(choosenSprite.texture.name))
            {
                textureName = "pan" + UnityEngine.Random.Range(1, 10000).ToString() + ".png";
                choosenSprite.texture.name = textureName;
            }
            else
            {
                textureName = choosenSprite.texture.name + ".png";
            }
                

            WWWForm imageForm = new WWWForm();

            imageForm.AddBinaryData("image", bytes, textureName);

            if (activeScreen == KYCScreens.PanDetails)
            {
                // Both uploads pass SetTimeOutTimer(600); the JSON requests in this class set no
                // timeout of their own.
                APIDetails apiDetails = WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.UploadPanDoc)
                    .SetRequestData(imageForm)
                    .SetTimeOutTimer(600)
                    .SetMethodType(WebRequestMethod.PostWithFormData)
                    .SetCallBack((responseData) => {

                        // The callback reads panCardImageUploadingRoutine at the moment it runs,
                        // so it stops whichever routine is stored there then, normally the one
                        // assigned just below. A rejected upload also clears isImageUploaded.
                        if (IsUploadRejected(responseData, panCardImageUploadingRoutine, "UserPanNumber", _panDetails.submissionScreen.uploadCompleteMark))
                            _panDetails.submissionScreen.isImageUploaded = false;
                    }));
                // Stopping the previous routine first means a second pick cancels the first bar,
                // so only one routine updates the PAN bar, tick and flag at a time.
                if (panCardImageUploadingRoutine != null)
                    StopCoroutine(panCardImageUploadingRoutine);
                panCardImageUploadingRoutine = WaitAndShowImageUploadedingBar(apiDetails.webRequest, _panDetails.submissionScreen.uploadingBar, true);
                StartCoroutine(panCardImageUploadingRoutine);
            }
            else
            {
                // The selected document type travels as the docName parameter; "statement" is sent
                // when the dropdown reports no value.
                string docName = _bankDetails.submissionScreen.documentType.GetSelectedValue();
                if (string.IsNullOrEmpty(docName))
                {
                    docName = "statement";
                }
                RequestParameters requestParameters = new RequestParameters()
                    .SetRequestKey(WebRequestKey.UploadBankDoc)
                    .SetRequestData(imageForm)
                    .SetTimeOutTimer(600)
                    .SetMethodType(WebRequestMethod.PostWithFormData)
                    .AddParam("docName", docName)
                    .SetCallBack((responseData) =>
                    {
                        // As with the PAN upload, the callback reads
                        // bankDocumentImageUploadingRoutine when it runs and clears the bank
                        // form's uploaded flag on a rejection.
                        if (IsUploadRejected(responseData, bankDocumentImageUploadingRoutine, "BankAccNumber", _bankDetails.submissionScreen.uploadCompleteMark))
                            _bankDetails.submissionScreen.isImageUploaded = false;
                    });

                APIDetails apiDetails = WebServices.instance.SendWebRequest(requestParameters);
                // Cancelling the earlier bank routine keeps a single routine in charge of the bank
                // bar, tick and flag.
                if (bankDocumentImageUploadingRoutine != null)
                    StopCoroutine(bankDocumentImageUploadingRoutine);
                bankDocumentImageUploadingRoutine = WaitAndShowImageUploadedingBar(apiDetails.webRequest, _bankDetails.submissionScreen.uploadingBar, false);
                StartCoroutine(bankDocumentImageUploadingRoutine);
            }
        }
        else
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Image size should be less than 1 mb"));
        }
    }

    /// <summary>
    /// Handles to the current progress coroutines, one per document type, kept so that a new upload
    /// or a rejection can stop the one that is running.
    /// </summary>
    IEnumerator panCardImageUploadingRoutine, bankDocumentImageUploadingRoutine;

    /// <summary>
    /// A document upload the server refused is shown and leaves the image not uploaded, whether or
    /// not the progress routine has marked it yet: the routine stops and the stored number clears.
    /// </summary>
    bool IsUploadRejected(ResponseData responseData, IEnumerator uploadingRoutine, string numberKey, GameObject uploadCompleteMark)
    {
        // A transport error message is shown as it is; only when it is empty is the body parsed,
        // and a body without code "0" and non-null data is shown through its message field.
        string message = responseData.errorMessage;
        if (string.IsNullOrEmpty(message))
        {
            // Accepted as the other KYC replies are: code "0" with data.
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseData.response);
            if (jsonData["code"].ToString() == "0" && jsonData["data"] != null)
                return false;
            message = jsonData["message"].ToString();
        }
        // Stopping the routine keeps it from setting the tick and saving the number after this
        // rejection; the saved number is overwritten and the tick hidden in case the routine had
        // already finished.
        if (uploadingRoutine != null)
            StopCoroutine(uploadingRoutine);
        PlayerPrefs.SetString(numberKey, "");
        uploadCompleteMark.SetActive(false);
        MainMenuController.instance.ShowMessage(new MessageParameters(message));
        return true;
    }

    /// <summary>
    /// Downloads the resource at path through UnityWebRequest with a texture download handler,
    /// wraps the whole texture in a sprite with a centred pivot and passes it to callback. The
    /// request is disposed by the using block once the texture has been taken.
    /// </summary>
    IEnumerator UploadImage(string path, System.Action<Sprite> callback)
    {
        Debug.Log("path -----> :" + path + "Length :");
        Texture2D texture;

        using (UnityWebRequest imageWeb = new UnityWebRequest(path, "GET"))
        {
            imageWeb.downloadHandler = new DownloadHandlerTexture();
            yield return imageWeb.SendWebRequest();
            texture = ((DownloadHandlerTexture)imageWeb.downloadHandler).texture;
        }

        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        callback?.Invoke(sprite);
    }

    /// <summary>
    /// Resets the bar, tick and flag for the chosen document before polling, so a new upload never
    /// inherits an earlier success.
    /// </summary>
    IEnumerator WaitAndShowImageUploadedingBar(UnityWebRequest webrequest, Image bar, bool isPanImage)
    {
        float uploadProgress = 0;
        if (isPanImage)
        {
            _panDetails.submissionScreen.uploadingBar.fillAmount = 0;
            _panDetails.submissionScreen.uploadCompleteMark.SetActive(false);
            _panDetails.submissionScreen.isImageUploaded = false;
        }
        else
        {
            _bankDetails.submissionScreen.uploadingBar.fillAmount = 0;
            _bankDetails.submissionScreen.uploadCompleteMark.SetActive(false);
            _bankDetails.submissionScreen.isImageUploaded = false;
        }

        // Every 0.1 seconds the bar takes the request's uploadProgress, e.g. 0.42 fills 42
        // percent, until progress reaches 1. A null request skips the loop and fails the check
        // below, so nothing is marked uploaded.
        while (webrequest != null && webrequest.uploadProgress < 1)
        {
            uploadProgress = webrequest.uploadProgress;
            bar.fillAmount = webrequest.uploadProgress;
            Debug.Log("UploadProgress :-->" + webrequest.uploadProgress);
            yield return new WaitForSeconds(0.1f);
        }
        Debug.Log("UploadProgress after while:-->" + webrequest.uploadProgress);
        // The image counts as uploaded when progress reached 1; a server error in the upload's
        // callback undoes the mark and the stored number.
        if (uploadProgress >= 1 || webrequest != null && webrequest.uploadProgress >= 1)
        {
            // The PAN or account number typed at this moment is saved; UpdateDetails later
            // compares it with the stored number to restore the uploaded state. The bar is emptied
            // again and the tick shown.
            if (isPanImage)
            {
                PlayerPrefs.SetString("UserPanNumber", _panDetails.submissionScreen.panNo.text);
                _panDetails.submissionScreen.uploadingBar.fillAmount = 0;
                _panDetails.submissionScreen.uploadCompleteMark.SetActive(true);
                _panDetails.submissionScreen.isImageUploaded = true;
            }
            else
            {
                PlayerPrefs.SetString("BankAccNumber", _bankDetails.submissionScreen.accoNo.text);
                _bankDetails.submissionScreen.uploadingBar.fillAmount = 0;
                _bankDetails.submissionScreen.uploadCompleteMark.SetActive(true);
                _bankDetails.submissionScreen.isImageUploaded = true;
            }
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Validation errors are shown and nothing is sent. Otherwise an anonymous object is serialized
    /// by Json.NET into a body with key, accNo, fullName and ifscCode, and the loading screen stays
    /// up until the callback hides it.
    /// </summary>
    void OnClickOnSubmitOnBankScreen()
    {
        string error;
        if (_bankDetails.submissionScreen.Validate(out error) == false)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(error));
        }
        else
        {
            var requestData = new
            {
                key = BANK_TYPE,
                accNo = _bankDetails.submissionScreen.accoNo.text,
                fullName = _bankDetails.submissionScreen.name.text,
                ifscCode = _bankDetails.submissionScreen.ifscCode.text
            };

            MainMenuController.instance.ShowLoadingScreen();
            WebServices.instance.SendWebRequest(new RequestParameters()
                .SetRequestKey(WebRequestKey.SubmitKycDetails)
                .SetRequestData(JsonConvert.SerializeObject(requestData))
                .SetMethodType(WebRequestMethod.Post)
                .SetCallBack((responseData) => {
                    MainMenuController.instance.ShowLoadingScreen(false);
                    ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                    // The reply's message is shown whether the submit succeeded or failed.
                    MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                    if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                    {
                        PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                        // After the reply is stored, the plain account number, name and IFSC code
                        // in userData are overwritten with what was typed, before the KYC details
                        // are taken from it, so the list and a reopened form show the submitted
                        // values.
                        serverResponseData.userData.bankDetails.accNumberPlain = _bankDetails.submissionScreen.accoNo.text;
                        serverResponseData.userData.bankDetails.fullName = _bankDetails.submissionScreen.name.text;
                        serverResponseData.userData.bankDetails.IFSCCode = _bankDetails.submissionScreen.ifscCode.text;
                        PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                        kycDetails = serverResponseData.userData.GetKycDetails();
                        ShowScreen(KYCScreens.KYC);
                    }
                    // The analytics event is logged after every reply, failures included.
                    System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
                    eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                    eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                    eventParam.Add("updated", "bank");
                    AppsFlyerIntegration.instance.LogEvent("KYC_Updated", eventParam);
                }));
        }
    }

    /// <summary>
    /// Follows the bank flow. The PAN is upper-cased both in the request and in the stored copy,
    /// e.g. "abcde1234f" is sent and kept as "ABCDE1234F", and state is the dropdown's selected
    /// name.
    /// </summary>
    void OnClickOnSubmitOnPanScreen()
    {
        string error;
        if(_panDetails.submissionScreen.Validate(out error) == false)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(error));
        }
        else
        {
            var requestData = new
            {
                key = PAN_TYPE,
                panNo = _panDetails.submissionScreen.panNo.text.ToUpper(),
                fullName = _panDetails.submissionScreen.name.text,
                state = _panDetails.submissionScreen.state.GetSelectedValue(),
                dob = _panDetails.submissionScreen.dob.text
            };

            MainMenuController.instance.ShowLoadingScreen();
            WebServices.instance.SendWebRequest(new RequestParameters()
                .SetRequestKey(WebRequestKey.SubmitKycDetails)
                .SetRequestData(JsonConvert.SerializeObject(requestData))
                .SetMethodType(WebRequestMethod.Post)
                .SetCallBack((responseData) => {
                    MainMenuController.instance.ShowLoadingScreen(false);
                    ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                    MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                    if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                    {
                        PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                        // The typed PAN, name, state and date replace the plain fields of the
                        // reply before its KYC details are stored, so the form shows them when
                        // reopened.
                        serverResponseData.userData.panDetails.panNumberPlain = _panDetails.submissionScreen.panNo.text.ToUpper();
                        serverResponseData.userData.panDetails.fullNameOnPan = _panDetails.submissionScreen.name.text;
                        serverResponseData.userData.panDetails.stateOnPan = _panDetails.submissionScreen.state.GetSelectedValue();
                        serverResponseData.userData.panDetails.dobOnPan = _panDetails.submissionScreen.dob.text;
                        PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                        kycDetails = serverResponseData.userData.GetKycDetails();
                        ShowScreen(KYCScreens.KYC);
                    }
                    System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
                    eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                    eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                    eventParam.Add("updated", "pan");
                    AppsFlyerIntegration.instance.LogEvent("KYC_Updated", eventParam);
                }));
        }
    }

    /// <summary>
    /// Submit has two steps, chosen by which phone panel is showing. From the change panel a number
    /// accepted by ValidationsScript is sent with an empty otp to request a code; from the verify
    /// panel the typed OTP is sent to the same endpoint.
    /// </summary>
    void OnClickOnSubmitOnPhoneScreen()
    {
        if (_phoneDetails.changeOrVeirfy.IsChangePhoneScreenActive())
        {
            if (ValidationsScript.IsValidMobileNo(_phoneDetails.changeOrVeirfy.mobileNo.text))
            {
                var requestData = new
                {
                    key = PHONE_TYPE,
                    userMobileNo = "+91" + _phoneDetails.changeOrVeirfy.mobileNo.text,
                    otp = ""
                };

                MainMenuController.instance.ShowLoadingScreen();
                WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.ChangeVerifyEmailPhone)
                    .SetRequestData(JsonConvert.SerializeObject(requestData))
                    .SetMethodType(WebRequestMethod.Post)
                    .SetCallBack((responseData) => {
                        MainMenuController.instance.ShowLoadingScreen(false);
                        ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                        if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                        {
                            PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                            PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                            kycDetails = serverResponseData.userData.GetKycDetails();
                            // The verify panel and the countdown start only on success, so a
                            // refused number leaves the user on the change panel to correct it.
                            _phoneDetails.changeOrVeirfy.ShowPhoneVerifyScreen(kycDetails.phoneDetails.userPhoneNumberPlain);
                            StartCoroutine(_phoneDetails.changeOrVeirfy.WaitAndShowCountDown());
                        }
                        else
                        {
                            MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                        }
                        System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
                        eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                        eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                        eventParam.Add("updated", PHONE_TYPE);
                        AppsFlyerIntegration.instance.LogEvent("KYC_Updated", eventParam);
                    }));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid mobile no"));
            }
        }
        else
        {
            // An empty OTP is refused locally; any non-empty text is sent, since its format is
            // left to the server.
            if (!string.IsNullOrEmpty(_phoneDetails.changeOrVeirfy.OTP.text))
            {
                var requestData = new
                {
                    key = PHONE_TYPE,
                    userMobileNo = _phoneDetails.changeOrVeirfy.mobileNo.text,
                    otp = _phoneDetails.changeOrVeirfy.OTP.text
                };

                MainMenuController.instance.ShowLoadingScreen();
                WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.ChangeVerifyEmailPhone)
                    .SetRequestData(JsonConvert.SerializeObject(requestData))
                    .SetMethodType(WebRequestMethod.Post)
                    .SetCallBack((responseData) => {
                        MainMenuController.instance.ShowLoadingScreen(false);
                        ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                        if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                        {
                            // The typed number and a Verified status are written into the reply
                            // before it is stored, so the stored data and the list show this phone
                            // as verified.
                            serverResponseData.userData.phoneDetails.userPhoneNumberPlain = _phoneDetails.changeOrVeirfy.mobileNo.text;
                            serverResponseData.userData.phoneDetails.verifyStatus = ServerResponseData.KYCStatus.Verified;
                            PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                            kycDetails = serverResponseData.userData.GetKycDetails();
                            PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                            ShowScreen(KYCScreens.KYC);
                        }
                        else
                        {
                            MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                        }
                        // This event, labelled "phone otp", is logged after every reply to the OTP
                        // step, failures included.
                        System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
                        eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                        eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                        eventParam.Add("updated", "phone otp");
                        AppsFlyerIntegration.instance.LogEvent("KYC_Updated", eventParam);
                    }));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("Please enter OTP"));
            }
        }
    }

    /// <summary>
    /// Follows the phone flow for the address, sent under userMobileNo with EMAIL_TYPE and no
    /// prefix. Only the first step logs the KYC_Updated event; the OTP step logs a separate
    /// completion event on success.
    /// </summary>
    void OnClickOnSubmitOnEmailScreen()
    {
        if (_mailDetails.changeOrVeirfy.IsChangeEmailScreenActive())
        {
            if (ValidationsScript.IsValidEmail(_mailDetails.changeOrVeirfy.mailId.text))
            {
                var requestData = new
                {
                    key = EMAIL_TYPE,
                    userMobileNo = _mailDetails.changeOrVeirfy.mailId.text,
                    otp = ""
                };

                MainMenuController.instance.ShowLoadingScreen();
                WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.ChangeVerifyEmailPhone)
                    .SetRequestData(JsonConvert.SerializeObject(requestData))
                    .SetMethodType(WebRequestMethod.Post)
                    .SetCallBack((responseData) => {
                        MainMenuController.instance.ShowLoadingScreen(false);
                        ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                        if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                        {
                            PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                            PlayerDataManager.SetKycDetails(serverResponseData.userData.GetKycDetails());
                            kycDetails = serverResponseData.userData.GetKycDetails();
                            // Switching to the OTP panel and starting the countdown only on
                            // success keeps the user on the address panel after a refusal.
                            _mailDetails.changeOrVeirfy.ShowVerifyMailScreen(kycDetails.mailDetails.userEmailPlain);
                            StartCoroutine(_mailDetails.changeOrVeirfy.WaitAndShowCountDown());
                        }
                        else
                        {
                            MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                        }
                        System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
                        eventParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                        eventParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                        eventParam.Add("updated", EMAIL_TYPE);
                        AppsFlyerIntegration.instance.LogEvent("KYC_Updated", eventParam);
                        // A second analytics event records the address the user asked to verify,
                        // taken from the input field.
                        System.Collections.Generic.Dictionary<string, string> cleverTapParam = new System.Collections.Generic.Dictionary<string, string>();
                        cleverTapParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                        cleverTapParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
                        cleverTapParam.Add("Email", _mailDetails.changeOrVeirfy.mailId.text);
                        CleverTapUnity.SharedInstance.LogEvent("Verify_Email_Initiated", cleverTapParam);
                    }));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid email"));
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(_mailDetails.changeOrVeirfy.OTP.text))
            {
                var requestData = new
                {
                    key = EMAIL_TYPE,
                    userMobileNo = _mailDetails.changeOrVeirfy.mailId.text,
                    otp = _mailDetails.changeOrVeirfy.OTP.text
                };

                MainMenuController.instance.ShowLoadingScreen();
                WebServices.instance.SendWebRequest(new RequestParameters()
                    .SetRequestKey(WebRequestKey.ChangeVerifyEmailPhone)
                    .SetRequestData(JsonConvert.SerializeObject(requestData))
                    .SetMethodType(WebRequestMethod.Post)
                    .SetCallBack((responseData) => {
                        MainMenuController.instance.ShowLoadingScreen(false);
                        ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                        if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                        {
                            // This event is logged before kycDetails is replaced, so its Email
                            // value is the address held before this reply arrived.
                            System.Collections.Generic.Dictionary<string, string> eventParam = new System.Collections.Generic.Dictionary<string, string>();
                            eventParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                            eventParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
                            eventParam.Add("Email", kycDetails.mailDetails.userEmail);
                            CleverTapUnity.SharedInstance.LogEvent("Verify_Email_Complete", eventParam);

                            PlayerDataManager.GetPlayerData().StoreServerResponseData(serverResponseData.userData);
                            kycDetails = serverResponseData.userData.GetKycDetails();
                            PlayerDataManager.SetKycDetails(kycDetails);
                            ShowScreen(KYCScreens.KYC);
                        }
                        else
                        {
                            MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                        }
                    }));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("Please enter OTP"));
            }
        }
    }

    /// <summary>
    /// Resends to the address or number held in kycDetails, not the text in the input field; any
    /// screen other than the email one is treated as phone.
    /// </summary>
    void OnClickOnResendOTP()
    {
        string type = activeScreen == KYCScreens.ChangeOrVerifyEmail ? EMAIL_TYPE : PHONE_TYPE;
        string value = activeScreen == KYCScreens.ChangeOrVerifyEmail ? kycDetails.mailDetails.userEmailPlain : kycDetails.phoneDetails.userPhoneNumberPlain;
        var requestData = new
        {
            key = type,
            userMobileNo = value,
            otp = ""
        };

        MainMenuController.instance.ShowLoadingScreen();
        WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.ChangeVerifyEmailPhone)
            .SetRequestData(JsonConvert.SerializeObject(requestData))
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack((responseData) => {
                MainMenuController.instance.ShowLoadingScreen(false);
                ServerResponseData serverResponseData = PlayerDataManager.ParseLoginData(responseData.response, responseData.errorMessage);
                if (serverResponseData.errorType == ServerResponseData.ErrorType.Null)
                {
                    // activeScreen is read when the reply arrives, so leaving for another screen
                    // while waiting changes which panel's countdown starts.
                    if (activeScreen == KYCScreens.ChangeOrVerifyEmail)
                    {
                        StartCoroutine(_mailDetails.changeOrVeirfy.WaitAndShowCountDown());
                    }
                    else
                    {
                        StartCoroutine(_phoneDetails.changeOrVeirfy.WaitAndShowCountDown());
                    }
                }
                else
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters(serverResponseData.messageText));
                }
            }));
    }

    /// <summary>
    /// activeScreen is set before UpdateScreenDetails runs, and every registered panel is toggled,
    /// so only entries whose screenName matches stay active.
    /// </summary>
    void ShowScreen(KYCScreens screenName)
    {
        activeScreen = screenName;
        for (int counter = 0; counter < screen.Count; counter++)
        {
            screen[counter].screenObject.SetActive(screen[counter].screenName == screenName);
        }
        switch (screenName)
        {
            case KYCScreens.KYC:
                headingText.text = "KYC Details";
                break;
            case KYCScreens.ChangeOrVerifyPhone:
                headingText.text = "Phone Details";
                break;
            case KYCScreens.ChangeOrVerifyEmail:
                headingText.text = "Mail Details";
                break;
            case KYCScreens.PanDetails:
                headingText.text = "Pan Details";
                break;
            case KYCScreens.BankDetails:
                headingText.text = "Bank Details";
                break;
        }
        UpdateScreenDetails(screenName);
    }

    /// <summary>
    /// Returns the first panel registered for screenName, or null when no entry matches.
    /// </summary>
    GameObject GetScreen(KYCScreens screenName) {
        List<ScreenDetails> panels = screen.Where(o => o.screenName == screenName).ToList();
        if (panels.Count > 0)
            return panels[0].screenObject;
        return null;
    }

    /// <summary>
    /// Does nothing when no panel is registered for the screen or its screenObject is null, so
    /// unregistered screens keep their previous contents.
    /// </summary>
    void UpdateScreenDetails(KYCScreens screenName)
    {
        List<ScreenDetails> panels = screen.Where(o => o.screenName == screenName).ToList();
        GameObject currentScreen = null;
        if (panels.Count > 0)
            currentScreen = panels[0].screenObject;
        if (currentScreen == null)
            return;
        switch (screenName)
        {
            case KYCScreens.KYC:
                // All four rows are refreshed from kycDetails each time the list opens, which is
                // how results of a submit become visible after ShowScreen(KYC).
                _mailDetails.listData.UpdateInList(kycDetails.mailDetails);
                _phoneDetails.listData.UpdateInList(kycDetails.phoneDetails);
                _panDetails.listData.UpdateInList(kycDetails.panDetails);
                _bankDetails.listData.UpdateInList(kycDetails.bankDetails);
                break;
            case KYCScreens.PanDetails:
                // States are requested each time this screen opens; the response replaces the
                // buttons in stateContainer.
                _panDetails.submissionScreen.GetPermittedState();
                // The selection is reset before UpdateDetails because UpdateDetails marks the
                // dropdown as selected when a state is stored; reversing the order would lose that
                // mark.
                _panDetails.submissionScreen.state.ResetSelectedValue();
                _panDetails.submissionScreen.UpdateDetails(kycDetails.panDetails);
                break;
            case KYCScreens.BankDetails:
                // The document type is cleared on every visit, so the user must pick it again
                // before uploading a bank document.
                _bankDetails.submissionScreen.documentType.ResetSelectedValue();
                _bankDetails.submissionScreen.UpdateDetails(kycDetails.bankDetails);
                break;
            case KYCScreens.ChangeOrVerifyEmail:
                // Reopening the email screen during the resend countdown goes straight to the OTP
                // step; otherwise the address step is shown.
                if (_mailDetails.changeOrVeirfy.isRoutineRunning)
                {
                    _mailDetails.changeOrVeirfy.ShowVerifyMailScreen(kycDetails.mailDetails.userEmailPlain);
                }
                else
                {
                    _mailDetails.changeOrVeirfy.ShowChangeMailScreen(kycDetails.mailDetails.userEmailPlain);
                }
                break;
            case KYCScreens.ChangeOrVerifyPhone:
                // The phone screen follows the same rule: the OTP step while its countdown runs,
                // the number step otherwise.
                if (_phoneDetails.changeOrVeirfy.isRoutineRunning)
                {
                    _phoneDetails.changeOrVeirfy.ShowPhoneVerifyScreen(kycDetails.phoneDetails.userPhoneNumberPlain);
                }
                else
                {
                    _phoneDetails.changeOrVeirfy.ShowPhoneChangeScreen(kycDetails.phoneDetails.userPhoneNumberPlain);
                }
                break;
        }

    }
}
