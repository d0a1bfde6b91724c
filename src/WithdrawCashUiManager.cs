/*
 * Runs a two-step cash withdrawal from the winnings balance. Proceed checks the typed amount
 * against the configured minimum and the cached winnings, refreshes user details to check KYC,
 * then asks the server for a quote. The quote fills a popup, and its amount is kept in
 * quotedAmount. Withdraw in the popup sends the real withdrawal, switches the popup to its
 * confirmation panel on success, and reports the outcome to analytics. ShowConfirmationPanel keeps
 * the popup's request and confirmation panels mutually exclusive.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class WithdrawCashUiManager : ClickListner
{
    [SerializeField]
    Text winningAmtText;
    [SerializeField]
    InputField amountField;

    /// <summary>
    /// Method buttons; SelectWithdrawMethod makes the currently selected one non-interactable.
    /// </summary>
    [SerializeField]
    Button            paytmBt,
            bankBt;

    [SerializeField]
    Text            bankAccNo;

    [SerializeField]
    WithdrawalRequested _withdrawalRequested;

    /// <summary>
    /// The popup and its two panels. The request panel holds the quote, and the confirmation panel
    /// replaces it after a successful withdrawal.
    /// </summary>
    [SerializeField]
    GameObject withdrawPopup,
            WithdrwalRequestPanel,
            WithdrwalConfirmationPanel;

    // The amount of the quote the popup shows, which Withdraw confirms.
    int quotedAmount;



    #region UnityCallbacks

    // Start is called before the first frame update
    void Start()
    {
        // The winnings label is filled, with two decimals, only after a successful refresh of user
        // details. On failure it keeps its scene text.
        PlayerDataManager.UpdateUserDetails((bool isSuccess) =>
        {
            if (isSuccess)
            {
                winningAmtText.text = "₹" + PlayerDataManager.GetPlayerData().winWallet.ToString("0.00");
            }
        });
        // The screen opens with bank selected and the popup hidden.
        SelectWithdrawMethod(true);
        ShowWithdrawalPopup(false);
    }

    #endregion



    #region ClickActions
    public void OnClickOnBackButton()
    {
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.WithdrawCash);
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnBackButton();
                break;

            case ClickEvents.Discard:
                ShowWithdrawalPopup(false);
                break;

            case ClickEvents.Submit:
                OnClickOnProceed();
                break;

            case ClickEvents.MyTransactions:
                ShowTransactionDetails();
                break;

            case ClickEvents.Withdraw:
                // The quoted amount, so an edit made while the popup is open changes nothing.
                WithdrawConfirmed(quotedAmount);
                break;

        }
    }

    void ShowTransactionDetails()
    {
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.Message);
        MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.WithdrawCash);
        MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.MyTransactions, null);

    }

    /// <summary>
    /// isBank true disables the bank button and its check mark and enables the Paytm ones, so the
    /// disabled pair marks the current choice; false does the reverse.
    /// </summary>
    private void SelectWithdrawMethod(bool isBank)
    {
        bankBt.interactable = !isBank;
        paytmBt.interactable = isBank;


        bankBt.transform.Find("CheckMark").GetComponent<Button>().interactable = !isBank;
        paytmBt.transform.Find("CheckMark").GetComponent<Button>().interactable = isBank;
    }


    /// <summary>
    /// Refreshes user details before reading KYC, so a status changed since the last load is seen.
    /// When the refresh fails, the callback is never invoked and the flow stops without a message.
    /// </summary>
    private void CheckKYC(Action<bool> callback)
    {
        PlayerDataManager.UpdateUserDetails((bool isSuccess) =>
        {
            if (isSuccess)
            {
                callback?.Invoke((PlayerDataManager.GetKYCDetails().IsKYCVerified()));
            }
        });
    }
    private void OnClickOnProceed()
    {
        if (string.IsNullOrEmpty(amountField.text))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter amount for withdrawal", null, "Ok"));
            return;
        }
        // Only whole amounts are accepted, since the text is parsed as an int.
        int mAmount = int.Parse(amountField.text);

        if (mAmount < GameConstants.GameConfig.normalPayout.minDirectAmount)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.normalPayout.minAmountErrorMessage, null, "Ok"));
            return;
        }

        // The int amount is compared with the double winnings: with 150.5 available, 150 passes
        // and 151 is rejected.
        if (mAmount > PlayerDataManager.GetPlayerData().winWallet)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.normalPayout.maxAmountErrorMessage, null, "Ok"));
            return;
        }

        // Passing both checks leads to the KYC refresh and, if the player is verified, to the
        // quote request.
        VerifyAndProceedWithdraw(mAmount);
    }


    private void VerifyAndProceedWithdraw(int mAmount)
    {
        CheckKYC((bool kycVeryfied) =>
        {
            if (kycVeryfied)
            {
                WithdrawNotConfirmed(mAmount);
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.kycCheckPendingMsg, null, "Ok"));
            }
        });

    }

    #endregion

    #region WebServices


    private void WithdrawNotConfirmed(int mAmount)
    {
        // Repeats the minimum check from OnClickOnProceed, so the quote request is never sent
        // below the configured minimum.
        if (mAmount < GameConstants.GameConfig.normalPayout.minDirectAmount)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.normalPayout.minAmountErrorMessage, null, "Ok"));
            return;
        }

        // Same payload shape as the final withdrawal; only the request key differs.
        var data = new { chocoBalance = -1, realAmt = mAmount};

        RequestParameters requestParameters = new RequestParameters()
                                              .SetRequestKey(WebRequestKey.WithdrawConfirmation)
                                              .SetRequestData(JsonConvert.SerializeObject(data))
                                              .SetMethodType(WebRequestMethod.Post)
                                              .SetCallBack((ResponseData responseData) =>
                                              {
                                                  if (!string.IsNullOrEmpty(responseData.errorMessage))
                                                  {
                                                      MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                                                      return;
                                                  }

                                                  JsonData properties = JsonMapper.ToObject(responseData.response);

                                                  // A non-null data node marks a quote. Its three
                                                  // amounts and the status fill the popup, and the
                                                  // bank account number comes from cached KYC details.
                                                  if (properties["data"] != null)
                                                  {
                                                      // Stored only on a successful quote, so Withdraw
                                                      // pairs with the amount whose figures the popup
                                                      // displays.
                                                      quotedAmount = mAmount;
                                                      ShowWithdrawalPopup(true);
                                                      _withdrawalRequested.FillData(properties["data"]["amountToBeCredited"].ToString(),
                                                                                   properties["data"]["tds"].ToString(), properties["data"]["withdrawalAmount"].ToString(),
                                                                                   properties["status"].ToString());
                                                      bankAccNo.text = PlayerDataManager.GetKYCDetails().bankDetails.accNumber;

                                                  }
                                                  else
                                                  {
                                                      MainMenuController.instance.ShowMessage(new MessageParameters(properties["message"].ToString(), null, "Ok"));
                                                  }
                                              });

        WebServices.instance.SendWebRequest(requestParameters);
    }

    /// <summary>
    /// Every open or close resets to the request panel, so the popup never reopens on the
    /// confirmation view.
    /// </summary>
    void ShowWithdrawalPopup(bool value)
    {
        withdrawPopup.SetActive(value);
        ShowConfirmationPanel(false);
    }

    /// <summary>
    /// Exactly one of the two panels is active for either value.
    /// </summary>
    void ShowConfirmationPanel(bool value)
    {
        WithdrwalRequestPanel.SetActive(!value);
        WithdrwalConfirmationPanel.SetActive(value);
    }



    /// <summary>
    /// Serialized group of popup labels; each amount appears in both a body label and a heading
    /// label.
    /// </summary>
    [Serializable]
    public class WithdrawalRequested
    {
        public Text amountRequestedTxt;
        public Text amountRequestedHeadingTxt;
        public Text tdsDeductedTxt;
        public Text amountToBeCreditedTxt;
        public Text amountToBeCreditedHeadingtxt;
        public Text StatusLabel;

        /// <summary>
        /// Strings are shown as the server sent them, with a rupee sign prefixed; no rounding or
        /// parsing happens here.
        /// </summary>
        public void FillData(string amountToBeCredited, string tdsDeducted, string withdrawalAmount, string status)
        {
            amountRequestedTxt.text = "₹" + withdrawalAmount;
            amountRequestedHeadingTxt.text = "₹" + withdrawalAmount;
            tdsDeductedTxt.text = "₹" + tdsDeducted;
            amountToBeCreditedTxt.text = "₹" + amountToBeCredited;
            amountToBeCreditedHeadingtxt.text = "₹" + amountToBeCredited;
            StatusLabel.text = status;
        }
    }

    /// <summary>
    /// Uses the same payload as the quote request but the WithdrawCash key. The callback judges
    /// success by the data node alone, with no code check.
    /// </summary>
    private void WithdrawConfirmed(int mAmount)
    {
        var withdrawData = new { chocoBalance = -1, realAmt = mAmount };
        

        RequestParameters requestParameters = new RequestParameters()
                                                .SetRequestKey(WebRequestKey.WithdrawCash)
                                                .SetRequestData(JsonConvert.SerializeObject(withdrawData))
                                                .SetMethodType(WebRequestMethod.Post)
                                                .SetCallBack((ResponseData responseData) =>
                                                {
                                                    if (!string.IsNullOrEmpty(responseData.errorMessage))
                                                    {
                                                        MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                                                        return;
                                                    }

                                                    JsonData properties = JsonMapper.ToObject(responseData.response);

                                                    if (properties["data"] != null)
                                                    {
                                                      
                                                        // The success panel shows at once; the CleverTap
                                                        // event waits for refreshed user details so the
                                                        // header balances are current, and is not sent if
                                                        // the refresh fails.
                                                        ShowConfirmationPanel(true);
                                                        PlayerDataManager.UpdateUserDetails((bool isSuccess) =>
                                                        {
                                                            if (isSuccess)
                                                            {
                                                                // Refreshes the header fields with the new balances
                                                                // before the event is built.
                                                                MainMenuController.instance.GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
                                                                //User Id, Name, Amount, Date, is_Success"
                                                                Dictionary<string, string> data = new Dictionary<string, string>();
                                                                data.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                                                                data.Add("Name", PlayerDataManager.GetPlayerData().userName);
                                                                // CleverTap gets the field text while AppsFlyer gets
                                                                // the quoted amount; they match unless the field
                                                                // changed after the quote.
                                                                data.Add("amount", amountField.text);
                                                                // The date is local time as day-month-year followed
                                                                // by 24-hour hours and minutes.
                                                                data.Add("date", DateTime.UtcNow.ToLocalTime().ToString("dd-MM-yyyy HH:mm"));
                                                                data.Add("is_success", "Yes");
                                                                data.Add("method", "Bank");
                                                                CleverTapUnity.SharedInstance.LogEvent("Withdraw_Made", data);
                                                            }
                                                        });

                                                        // This AppsFlyer event is sent immediately after the
                                                        // refresh is requested, whether or not that refresh
                                                        // succeeds.
                                                        Dictionary<string, string> appsFlyerParam = new Dictionary<string, string>();
                                                        appsFlyerParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                                                        appsFlyerParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                                                        appsFlyerParam.Add("amount", mAmount.ToString());
                                                        AppsFlyerIntegration.instance.LogEvent("Withdraw_Cash", appsFlyerParam);
                                                    }
                                                    else
                                                    {
                                                        // A failure shows the server message and logs
                                                        // Withdraw_Made with is_success No at once, without
                                                        // refreshing details. No AppsFlyer event is sent.
                                                        MainMenuController.instance.ShowMessage(new MessageParameters(properties["message"].ToString(), null, "Ok"));
                                                     //User Id, Name, Amount, Date, is_Success"
                                                     Dictionary<string, string> data = new Dictionary<string, string>();
                                                        data.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                                                        data.Add("Name", PlayerDataManager.GetPlayerData().userName);
                                                        data.Add("amount", amountField.text);
                                                        data.Add("date", DateTime.UtcNow.ToLocalTime().ToString("dd-MM-yyyy HH:mm"));
                                                        data.Add("is_success", "No");
                                                        data.Add("method", "Bank");
                                                        CleverTapUnity.SharedInstance.LogEvent("Withdraw_Made", data);
                                                    }
                                                });

        WebServices.instance.SendWebRequest(requestParameters);
    }
    #endregion
}
