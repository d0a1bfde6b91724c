/*
 * Runs a short identity-details form. On start it reads the screen's StateParameters, finds its
 * input fields, shows only the ones the stored KYC details still lack, and asks the server for the
 * permitted states to fill the dropdown. It also polls every second so Submit is enabled only when
 * the visible required fields are filled. Submit checks the email and PAN formats, posts the
 * fields as JSON and logs analytics events. WaitAndSendRequestData then reads the reply, stores
 * the chosen state locally, refreshes user details and, after the user confirms the message, runs
 * the success callback and closes the screen; Back stops the poll and closes the screen without
 * submitting.
 */
using System;
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using JsonData = LitJson.JsonData;
using JsonMapper = LitJson.JsonMapper;
using Object = UnityEngine.Object;

public class SelectStateUiManager : MonoBehaviour
{
    /// <summary>
    /// OnStateResponse fills this dropdown's list with rows built from stateElementPrefab under
    /// stateContainer. Whether the dropdown is visible decides whether a state is required and
    /// which state is sent.
    /// </summary>
    [SerializeField] private CustomDropDown stateDropDown;
    [SerializeField] private GameObject stateElementPrefab;
    [SerializeField] private Transform stateContainer;

    private StateParameters _stateParameters;
    private Text descField;
    private InputField firstNameInput;
    private InputField EmailAddressInput;
    private InputField panNumber;
    private Button SubmitButton;
    /// <summary>
    /// Stored KYC details, read once in Start. They decide which fields are shown and supply the
    /// state that is sent when the dropdown is hidden.
    /// </summary>
    private ServerResponseData.KYCDetails kycDetails;

    RectTransform rectTransform;

    void Start()
    {
        // The screen's first parameter must be a StateParameters, or this cast throws. The
        // callback and the event name it holds are used later.
        _stateParameters = (StateParameters)GetComponent<ParametersHolder>().GetParameters().parameters[0];
        // GameObject.Find only returns active objects, so these paths must exist and be active
        // under this screen when Start runs.
        descField = GameObject.Find("Panel/Desc").GetComponent<Text>();
        firstNameInput = GameObject.Find("Panel/Fields/FirstName").GetComponent<InputField>();
        EmailAddressInput = GameObject.Find("Panel/Fields/EmailAddress").GetComponent<InputField>();
        panNumber = GameObject.Find("Panel/Fields/PanNumber").GetComponent<InputField>();
        SubmitButton = GameObject.Find("Panel/Submit").GetComponent<Button>();

        descField.text = GameConstants.GameConfig.stateSelectionMessageRummy;

        rectTransform = this.gameObject.GetComponent<RectTransform>();
        // The state list arrives asynchronously through OnStateResponse, so the dropdown may be
        // empty for a moment after the screen opens.
        GetPermittedState();

        kycDetails = PlayerDataManager.GetKYCDetails();
        // Email is asked for only when no email is stored and the config flag allows it. Either
        // condition alone hides the field.
        if (!string.IsNullOrEmpty(kycDetails.mailDetails.userEmailPlain) || !GameConstants.GameConfig.showQuickKYCEmail)
        {
            EmailAddressInput.gameObject.SetActive(false);
        }
        else
        {
            EmailAddressInput.gameObject.SetActive(true);
            EmailAddressInput.text = kycDetails.mailDetails.userEmailPlain;
        }

        // Name is asked for only when neither the bank name nor the PAN name is stored.
        if (string.IsNullOrEmpty(kycDetails.bankDetails.fullName) && string.IsNullOrEmpty(kycDetails.panDetails.fullNameOnPan))
        {
            firstNameInput.gameObject.SetActive(true);
        }
        else
        {
            firstNameInput.gameObject.SetActive(false);
        }

        // A stored state hides the dropdown, and OnClickOnSubmit then sends the stored state
        // instead of a selection.
        if (!string.IsNullOrEmpty(kycDetails.panDetails.stateOnPan))
        {
            stateDropDown.gameObject.SetActive(false);
        }
        else
        {
            stateDropDown.gameObject.SetActive(true);
        }

        if (!string.IsNullOrEmpty(kycDetails.panDetails.panNumber))
        {
            panNumber.gameObject.SetActive(false);
        }
        else
        {
            panNumber.gameObject.SetActive(true);
        }

        // Forces the canvas layout to rebuild after the fields above were shown or hidden, so the
        // panel lays out only the visible fields at once.
        Canvas.ForceUpdateCanvases();
        // Starts the once-per-second check of the Submit button with no initial delay. It runs
        // until Back or a successful reply cancels it.
        InvokeRepeating("UpdateSubmitStatus", 0, 1f);

        Dictionary<string, string> tracking = new Dictionary<string, string>();
        tracking.Add("Identity", PlayerDataManager.GetPlayerData().userId);
        tracking.Add("Name", PlayerDataManager.GetPlayerData().userName);
        tracking.Add("Event Name", _stateParameters.ComingFromEvent);
        // The same identity, name and source-event fields are logged at start, termination and
        // completion, so the three events can be matched.
        CleverTapUnity.SharedInstance.LogEvent("Mini Kyc Initiated", tracking);
    }

    /// <summary>
    /// Written on each submit and read again when the reply arrives, to store the state locally. A
    /// second submit before the reply overwrites it.
    /// </summary>
    string selectedState="";

    public void OnClickOnBack()
    {
        Dictionary<string, string> tracking = new Dictionary<string, string>();
        tracking.Add("Identity", PlayerDataManager.GetPlayerData().userId);
        tracking.Add("Name", PlayerDataManager.GetPlayerData().userName);
        tracking.Add("Event Name", _stateParameters.ComingFromEvent);
        CleverTapUnity.SharedInstance.LogEvent("Mini Kyc Terminated", tracking);

        // Stops the repeating check before the screen is destroyed.
        CancelInvoke("UpdateSubmitStatus");
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.SelectYourState);
    }

    public void OnClickOnSubmit()
    {

        // Format checks run only for visible fields. The poll in UpdateSubmitStatus only checks
        // that they are non-empty.
        if (EmailAddressInput.gameObject.activeSelf && ValidationsScript.IsValidEmail(EmailAddressInput.text) == false)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid email", null, "Ok"));
            return;
        }

        if (panNumber.gameObject.activeSelf && ValidationsScript.IsValidPan(panNumber.text) == false)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid pan details", null, "Ok"));
            return;
        }

        // A hidden dropdown means the state is already stored, and that state is sent; the
        // placeholder label counts as no selection and is sent as an empty string.
        selectedState = !stateDropDown.gameObject.activeSelf ? kycDetails.panDetails.stateOnPan : stateDropDown.GetSelectedValue().Equals("Select Your State*") ? "" : stateDropDown.GetSelectedValue();
        // Every input's text is sent whether or not its field is visible. The PAN is upper-cased
        // here and in both analytics events, so all three values match.
        var body = new
        {
            state=selectedState,
            firstName = firstNameInput.text,
            email = EmailAddressInput.text,
            panNumber = panNumber.text.ToUpper()
        };

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("x-api-key", "YOUR_API_KEY");
        headers.Add("Content-Type", "application/json");
        // A missing auth token is sent as an empty Authorization header rather than leaving the
        // header out.
        headers.Add("Authorization", WebServices.instance.AUTH_TOKEN!=null? WebServices.instance.AUTH_TOKEN:"");
        var bodyBytes=Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
        // Passing body bytes makes WWW send a POST. The request starts here, and the coroutine
        // only waits for it.
        WWW www =new WWW(GameConstants.Web.Get_API_URL(WebRequestKey.QuickKYC),
             bodyBytes,headers);

        StartCoroutine(WaitAndSendRequestData(www));


        // The analytics below are logged as soon as the request is sent, before the server
        // replies, so they record attempts rather than results.
        Dictionary<string, string> eventVal = new Dictionary<string, string>();
        eventVal.Add("userId", PlayerDataManager.GetPlayerData().userId);
        eventVal.Add("userName", PlayerDataManager.GetPlayerData().userName);
        eventVal.Add("firstName", firstNameInput.text);
        eventVal.Add("email", EmailAddressInput.text);
        eventVal.Add("panNumber", panNumber.text.ToUpper());
        eventVal.Add("state", selectedState);

        AppsFlyerIntegration.instance.LogEvent("State_Updated", eventVal);


        //clevertap
        Dictionary<string, string> tracking = new Dictionary<string, string>();
        tracking.Add("Identity", PlayerDataManager.GetPlayerData().userId);
        tracking.Add("Name", PlayerDataManager.GetPlayerData().userName);
        tracking.Add("firstName", firstNameInput.text);
        tracking.Add("Email", EmailAddressInput.text);
        tracking.Add("Pan_Numnber", panNumber.text.ToUpper());
        tracking.Add("State", selectedState);
        CleverTapUnity.SharedInstance.LogEvent("State_Updated", tracking);
        // The same dictionary also updates the user profile, so its keys become profile
        // properties.
        CleverTapUnity.SharedInstance.OnUserProfileUpdate(tracking);

    }

    IEnumerator WaitAndSendRequestData(WWW www)
    {
        // Yielding a WWW resumes the coroutine once the request finishes, whether it succeeded or
        // not.
        yield return www;

        // An empty body gets a generic message. A non-empty body must be JSON carrying a code and
        // a message.
        if (!string.IsNullOrEmpty(www.text))
        {
            JsonData response_Data = JsonMapper.ToObject(www.text);
            // Success needs code "0" and a non-null data field. Any other reply shows the server's
            // message and leaves the form open for another try.
            if (response_Data["code"].ToString() == "0" && response_Data["data"] != null)
            {
                CancelInvoke("UpdateSubmitStatus");

                // The chosen state is written into the local KYC details before the user details
                // are refreshed.
                PlayerDataManager.GetKYCDetails().panDetails.stateOnPan = selectedState;
                PlayerDataManager.UpdateUserDetails((result) =>
                {
                    // When the refresh reports false, nothing is shown and the screen stays open,
                    // with the poll already stopped.
                    if (result)
                    {
                        Dictionary<string, string> tracking = new Dictionary<string, string>();
                        tracking.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                        tracking.Add("Name", PlayerDataManager.GetPlayerData().userName);
                        tracking.Add("Event Name", _stateParameters.ComingFromEvent);
                        CleverTapUnity.SharedInstance.LogEvent("Mini Kyc Completed", tracking);

                        MainMenuController.instance.ShowMessage(new MessageParameters(response_Data["message"].ToString(),
                        () =>
                        {
                            if (_stateParameters != null && _stateParameters.successCallBack != null)
                            {
                                _stateParameters.successCallBack.Invoke();
                            }
                            // The poll is already cancelled; closing logs no "Mini Kyc Terminated".
                            MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.SelectYourState);
                        }, "OK"));
                    }
                });
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(response_Data["message"].ToString(), null, "Ok"));
            }
        }
        else
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Unable to process request", null, "Ok"));
        }
    }

    /// <summary>
    /// Called once a second by InvokeRepeating; it copies the result of ValidateFields onto the
    /// Submit button.
    /// </summary>
    void UpdateSubmitStatus()
    {
        if (!ValidateFields())
        {
            SubmitButton.interactable = false;
        }
        else
        {
            SubmitButton.interactable = true;
        }
    }

    /// <summary>
    /// Checks only that visible required fields are non-empty. For example, with the name hidden
    /// and the email shown but empty, it returns false. The PAN field isn't checked here; its
    /// format is checked on submit.
    /// </summary>
    bool ValidateFields()
    {
        if (firstNameInput.gameObject.activeSelf && string.IsNullOrEmpty(firstNameInput.text))
            return false;

        if (EmailAddressInput.gameObject.activeSelf && string.IsNullOrEmpty(EmailAddressInput.text))
            return false;

        if (stateDropDown.gameObject.activeSelf && stateDropDown.isValueSelected==false)
            return false;

        return true;
    }

    public void GetPermittedState()
    {
        // Sends a GET for the permitted states, and the reply goes to OnStateResponse.
        WebServices.instance.SendWebRequest(new RequestParameters()
              .SetRequestKey(WebRequestKey.GetPermittedState)
              .SetMethodType(WebRequestMethod.Get)
              .SetCallBack(OnStateResponse));
    }

    public void OnStateResponse(ResponseData responseData)
    {
        // A non-empty error message ends here with a warning and a popup, and no state rows are
        // created.
        if (string.IsNullOrEmpty(responseData.errorMessage) == false)
        {
            Debug.LogWarning("Response Error:- " + responseData.errorMessage);
            MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
            return;
        }

        JsonData response_Data = JsonMapper.ToObject(responseData.response);

        Debug.Log("State Response:- " + responseData);
        Debug.Log(response_Data);
        // The data field must be an array of state objects. It is turned back into JSON text and
        // read again as a list of StateData.
        List<StateData> stateList = JsonConvert.DeserializeObject<List<StateData>>(response_Data["data"].ToJson());

        Debug.Log(stateList);

        // Rows are sorted by name with the default string comparer, so the list shows in
        // alphabetical order.
        stateList = stateList.OrderBy(o => o.name).ToList();

        for (int i = 0; i < stateList.Count; i++)
        {
            var stateElement = Instantiate(stateElementPrefab, stateContainer);
            // Each row is named by its index in the sorted list.
            stateElement.name = i.ToString();

            var colors = stateElement.GetComponent<Button>().colors;
            colors.normalColor = Color.white;
            stateElement.GetComponent<Button>().colors = colors;

            // Each closure captures its own stateElement, since it is declared inside the loop body.
            stateElement.GetComponent<Button>().onClick.AddListener(() =>
            {

                // The dropdown receives the clicked row object itself.
                stateDropDown.OnClickOnElement(stateElement);
            });

            stateElement.GetComponentInChildren<Text>().color = Color.black;
            stateElement.GetComponentInChildren<Text>().text = stateList[i].name;


        }

    }

}
