/*
 * Runs the add-money screen. It loads promotion coupons from the server and lets the user pick an
 * amount and a coupon. It checks the coupon against that amount, then starts a payment through a
 * web-view gateway or an installed UPI app and verifies the outcome with the server. Start builds
 * the UI and requests coupons. The coupon callbacks fill couponList and boxCouponList, while
 * ValidateAndApplyCoupon, CheckCouponAmountMinMax and AutoApplyCoupon set validatedCoupon and,
 * through ApplyCouponCodeUI, appliedCouponCode. The text of amountField is the shared amount read
 * by every later step, and _paymentRequestType picks the request keys for both order creation and
 * verification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Screen controller whose click handling comes through OnClickOnButton. Most flows are chains of
/// asynchronous web requests whose callbacks read the current field values, not values captured
/// when the request was sent.
/// </summary>
public class AddCashUiManager : ClickListner
{
    /// <summary>
    /// Assigned in Awake and reset to null in OnDestroy, so it is non-null only while this screen
    /// exists.
    /// </summary>
    public static AddCashUiManager instance;
    [SerializeField]
    public List<DealType> dealTypeList = new List<DealType>();
    [SerializeField]
    private GameObject _paymentPanel;
    [SerializeField]
    private GameObject couponPrefab;
    [SerializeField]
    private GameObject boxCouponPrefab;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private Transform boxContainer;
    [SerializeField]
    private GameObject upiPrefab;
    [SerializeField]
    private Transform UPIContainer;

    [SerializeField]
    private InputField amountField;
    [SerializeField]
    private GameObject _CouponPanel;
    [SerializeField]
    private Text totalbalancetxt;
    [SerializeField]
    private GameObject viewCoupons;

    [SerializeField]
    private GameObject _Paytm;
    [SerializeField]
    private GameObject _Upi;
    [SerializeField]
    private GameObject _Cashfree;

    [SerializeField]
    private Transform selectedCouponDashTrans;
    [SerializeField]
    private ButtonScript AddCashButton;
    [SerializeField]
    private Text Heading;

    [SerializeField]
    private Text BannedStateTxt;
    /// <summary>
    /// Rows are rebuilt from each coupon response. couponList has one row per coupon in sortOrder.
    /// boxCouponList holds tiles for at most the first four, so tile i and row i show the same
    /// coupon for i below four.
    /// </summary>
    private List<CouponData> couponData = new List<CouponData>();
    private List<Coupons> couponList = new List<Coupons>();
    private List<Coupons> boxCouponList = new List<Coupons>();
    /// <summary>
    /// Kept trimmed and upper-cased by ApplyCouponCodeUI. While it is empty, every payment request
    /// is built without the promo code body field and without the depositPromocode parameter.
    /// </summary>
    private string appliedCouponCode = "";

    private List<UPI> upiList = new List<UPI>();

    /// <summary>
    /// The amount and code of the last accepted validation. OnAmountEndEdit and OnClickOnProceed
    /// compare it with the current amount to detect an amount change after validation.
    /// </summary>
    private ValidatedCoupon validatedCoupon;
    private PluginScript pluginScript;
    /// <summary>
    /// Set only by OnClickOnProceed. While true, ValidateAndApplyCoupon keeps the typed amount, and
    /// a successful reply opens the payment panel. Every reply path clears it again.
    /// </summary>
    private bool isReValidating;

    /// <summary>
    /// The gateway of the current payment. It is read again in the response and verification
    /// callbacks, so it must stay unchanged until a payment finishes.
    /// </summary>
    private ClickEvents _paymentRequestType;
    [SerializeField]
    private RectTransform webViewRect;
    /// <summary>
    /// Filled in Start from the first screen parameter. It stays null when no parameters are given,
    /// and the back button then destroys the screen.
    /// </summary>
    private AddCashParameters _addCashParameters;
    
    /// <summary>
    /// These four references are found by path in Start. Until then they are null, which is why
    /// PaymentPanelSetActive tests paymentPanelAmountToPay before using it.
    /// </summary>
    private Text couponOfferCountTxt;
    private Transform DashRectPaymentPanel;
    private Text UpiAppsErrorMessage;
    private Text paymentPanelAmountToPay;
    
    /// <summary>
    /// Remembers one validated amount and code pair. IsValidated is true only when both match
    /// exactly, using ordinal, case-sensitive string equality.
    /// </summary>
    class ValidatedCoupon
    {
        private int amount;
        private string code;

        public ValidatedCoupon(int mAmount, string mCode)
        {
            amount = mAmount;
            code = mCode;
        }
        public bool IsValidated(int mAmount, string mCode)
        {
            return mAmount == amount && mCode == code;
        }
    }
    /// <summary>
    /// Works out the bonus for a coupon at the typed amount and writes the code, amount, bonus and
    /// wallet label into the bar under the given transform. It is called once for the coupon-screen
    /// bar and once for the payment-panel bar.
    /// </summary>
    class SelectedCouponBar
    {
        private string couponCode;
        private string amount;
        private string bonusCash;
        public void FillUI(Transform trans, CouponData selCoupon, string amount_field_text)
        {
            this.couponCode = selCoupon.code;
            this.amount = selCoupon.minDepositAmount.ToString();
            // float.Parse expects the field to hold a number here; callers reach this only after
            // the amount has been parsed or set from a coupon.
            float _amount = float.Parse(amount_field_text);
            // A percent coupon gives amount times percent over 100, and any other coupon gives
            // fixedAmount. For example, 500 at 10 percent gives 50.
            float? _bonusCash = selCoupon.activePercent ? (_amount * selCoupon.percent / 100) : selCoupon.fixedAmount;
            // The bonus is capped at maxOfferAmount. With a cap of 40, the 50 above becomes 40. A
            // lifted nullable comparison is false when either side is null, so the bonus then
            // stays as it is.
            _bonusCash = (_bonusCash > selCoupon.maxOfferAmount) ? selCoupon.maxOfferAmount : _bonusCash;
            // A float? with no value turns into an empty string, so the bonus text then shows just
            // the rupee sign.
            this.bonusCash = _bonusCash.ToString();
            trans.Find("couponCode").GetComponent<Text>().text = this.couponCode;
            trans.Find("AmountText").GetComponent<Text>().text = "₹" + amount_field_text;
            trans.Find("BonusCashText").GetComponent<Text>().text = "₹" + bonusCash;
            trans.Find("InstantCashlbl").GetComponent<Text>().text = selCoupon.walletType == 51 ? "Bonus Cash" : "Real Cash";
        }
    }
    /// <summary>
    /// Both panels are switched on here and off again at the end of Start, so they are active
    /// during set-up and hidden when the screen first shows. paymentPanelAmountToPay is still null
    /// at this point, so no amount text is written.
    /// </summary>
    private void Awake()
    {
        instance = this;
        pluginScript = gameObject.AddComponent<PluginScript>();
        CouponPanelSetActive(true);
        PaymentPanelSetActive(true);
    }
    /// <summary>
    /// Asks the main menu to fetch the wallet again when this screen goes away, so a balance
    /// changed by a deposit shows there. The call is skipped when no main menu exists.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.FetchWalletDetail();
        }
    }
    /// <summary>
    /// The order matters: the lookups must run before ApplyPaymentGatewayUI, AddToCurrentAmount and
    /// UpdateSelectedCoupon, which use the found references. The coupon request and the UPI scan
    /// then finish asynchronously.
    /// </summary>
    private void Start()
    {
        ParametersHolder holder;
        // The parameters are optional. A missing holder or an empty array leaves
        // _addCashParameters null.
        if (TryGetComponent(out holder))
        {
            ScreenParameters parameter = holder.GetParameters();
            if (parameter != null && parameter.parameters != null && parameter.parameters.Length > 0)
            {
                _addCashParameters = (AddCashParameters)parameter.parameters[0];
            }
        }
        couponOfferCountTxt = _CouponPanel.transform.Find("Panel/Heading/CountTxt").GetComponent<Text>();
        DashRectPaymentPanel = _paymentPanel.transform.Find("PaymentGateways/DashRectPaymentPanel");
        UpiAppsErrorMessage = _paymentPanel.transform.Find("PaymentGateways/UPI/UPI Panel/UPIError").GetComponent<Text>();
        paymentPanelAmountToPay = _paymentPanel.transform.Find("PaymentGateways/Panel/AmountText").GetComponent<Text>();
        BannedStateTxt.text = GameConstants.GameConfig.rummyBannedStateAttention;
        couponList?.Clear();
        ApplyPaymentGatewayUI();
        // The configured default is added to whatever the field already holds, and an empty field
        // counts as 0. OnAmountEndEdit then sets the Add Cash button state.
        AddToCurrentAmount(GameConstants.GameConfig.DepositBoxVal);
        // The coupon request is asynchronous. Coupon rows and any auto-applied coupon appear only
        // when its callback runs, after Start has returned.
        RequestForCoupons();
        totalbalancetxt.text = "₹" + UtilityScript.GetRound(PlayerDataManager.GetPlayerData().GetTotalBalance());
        CouponPanelSetActive(false);
        PaymentPanelSetActive(false);
        // Hides the selected-coupon bars until a coupon is applied; this needs
        // DashRectPaymentPanel, which was found above.
        UpdateSelectedCoupon(false);
        StartCoroutine(GetUPIApps());
    }

    private string upiAppString;
    /// <summary>
    /// Waits until the end of the first frame. It then lists the configured UPI apps by sortOrder
    /// and creates one button for each configured package found in the '|'-separated list of
    /// installed apps returned by the plugin. For example, config entries b (order 1) and a (order
    /// 2) with installed "a|b" give the buttons b then a.
    /// </summary>
    private IEnumerator GetUPIApps()
    {
        yield return new WaitForEndOfFrame();
        List<GameConfig.UPIAppsData> upiAppData = GameConstants.GameConfig.packageList.OrderBy(o => o.sortOrder).ToList();
        upiAppString = pluginScript.getInstalledUPIApps();
        // A null reply leaves arrUpi null. The inner loop guard then skips every comparison, no
        // buttons are made and the error text is shown.
        string[] arrUpi = upiAppString?.Split('|');
        for(int i = 0; i < upiAppData.Count; i++)
        {
            // Every installed entry is compared, so a package named twice in the plugin string
            // gets two buttons.
            for(int j = 0; arrUpi != null && j < arrUpi.Length; j++)
            {
                if(upiAppData[i].package.Equals(arrUpi[j]))
                {
                    // Copied to a local so that each button's lambda captures its own entry;
                    // capturing i would see the loop's final value.
                    GameConfig.UPIAppsData upiData = upiAppData[i];
                    UPI _UPI = Instantiate(upiPrefab, UPIContainer).AddComponent<UPI>();
                    _UPI.SetUPIAppsUI(upiData);
                    _UPI.AddListner(()=> { OnClickOnUPIApp(upiData.package); });
                    upiList.Add(_UPI);
                }
            }
        }
        // The error message is visible and filled only when no configured app was found installed;
        // otherwise it is hidden with empty text.
        UpiAppsErrorMessage.gameObject.SetActive(upiList.Count <= 0);
        UpiAppsErrorMessage.text = (upiList.Count <= 0) ? GameConstants.GameConfig.upiNotFoundMessage : "";
    }

    /// <summary>
    /// Showing the coupon list and changing the screen heading go together, so the heading always
    /// matches the visible layer.
    /// </summary>
    private void CouponPanelSetActive(bool value)
    {
        _CouponPanel.SetActive(value);
        if (value)
        {
            Heading.text = "Available Coupons";
        }
        else
        {
            Heading.text = "Add Money";
        }
    }
    /// <summary>
    /// Each time the panel opens, the payable amount is copied from the field. The implicit Unity
    /// bool check skips this while the reference is still null during Awake.
    /// </summary>
    private void PaymentPanelSetActive(bool value)
    {
        _paymentPanel.SetActive(value);
        if (value && paymentPanelAmountToPay)
        {
            paymentPanelAmountToPay.text = "₹" + amountField.text;
        }
    }
    /// <summary>
    /// Sets the gateway headings and subheadings from the game config, then shows each gateway
    /// block according to its config flag.
    /// </summary>
    private void ApplyPaymentGatewayUI()
    {
        _Upi.transform.Find("Heading").GetComponent<Text>().text = GameConstants.GameConfig.phonepeHeading;
        _Paytm.transform.Find("Heading").GetComponent<Text>().text = GameConstants.GameConfig.paytmHeading;
        _Paytm.transform.Find("Wallets/PayTm/Text").GetComponent<Text>().text = GameConstants.GameConfig.paytmSubheading;
        _Cashfree.transform.Find("Heading").GetComponent<Text>().text = GameConstants.GameConfig.cashfreeHeading;
        _Cashfree.transform.Find("Credit & Debit/GPayBtn/Text").GetComponent<Text>().text = GameConstants.GameConfig.cashfreeSubheading;

        _Paytm.SetActive(GameConstants.GameConfig.showPaytmGateway);
        // The UPI block needs both showGoKwikGateway and the string flag showRummyGoKwikGateway. A
        // null string is treated as "false". bool.Parse accepts only "true" or "false", ignoring
        // case and surrounding white space.
        _Upi.SetActive(GameConstants.GameConfig.showGoKwikGateway && bool.Parse(GameConstants.GameConfig.showRummyGoKwikGateway != null ? GameConstants.GameConfig.showRummyGoKwikGateway : "false"));
        _Cashfree.SetActive(GameConstants.GameConfig.showCashfreeGateway);
    }

    /// <summary>
    /// Any open web view is closed first. The screen then goes back to the wallet when it was
    /// opened from there, and otherwise it is destroyed. Null parameters make the comparison false,
    /// which leads to the destroy branch.
    /// </summary>
    public void OnClickOnBackButton()
    {
        if (webViewRect.gameObject.activeInHierarchy)
        {
            CloseWebView();
        }

        if (_addCashParameters?.comingFromScreen == GameConstants.ScreenName.MainMenu.Wallet)
        {
            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Wallet);
        }
        else
        {
            MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.AddCash);
        }
    }
    /// <summary>
    /// Runs when amount editing ends and after quick-add buttons. The button state is set from the
    /// raw text, then leading zeros are removed, so "0500" becomes "500".
    /// </summary>
    public void OnAmountEndEdit()
    {
        if(string.IsNullOrEmpty(amountField.text))
        {
            AddCashButton.interactable = false;
        } else
        {
            AddCashButton.interactable = true;
        }
        amountField.text = amountField.text.TrimStart('0');
        // The local range check runs only when a coupon is applied, a validation exists and the
        // new amount differs from the validated pair. Text that does not parse, such as an empty
        // field, skips it.
        if (int.TryParse(amountField.text, out int parsedAmount) && !string.IsNullOrEmpty(appliedCouponCode) && validatedCoupon != null && !validatedCoupon.IsValidated(parsedAmount, appliedCouponCode))
        {
            CheckCouponAmountMinMax(appliedCouponCode, parsedAmount);
        }
    }
    /// <summary>
    /// Checks the amount against the coupon's deposit range on the client, with no server call.
    /// Inside the range, the coupon stays applied and the pair is recorded as validated. Outside
    /// it, the selection is cleared. For example, with min 100 and max 1000, 1500 clears the coupon
    /// and 800 keeps it.
    /// </summary>
    public void CheckCouponAmountMinMax(string mCode, int eAmount)
    {
        // With a null list, the lifted comparison is false, but the loop below then also runs zero
        // times because null is never less than i.
        if (couponList?.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < couponList?.Count; i++)
        {
            if (mCode == couponList[i].GetData().code)
            {
                if (eAmount > couponList[i].GetData().maxDepositAmount || eAmount < couponList[i].GetData().minDepositAmount)
                {
                    UpdateSelectedCoupon(false);
                    ApplyCouponCodeUI("");
                }
                else
                {
                    validatedCoupon = new ValidatedCoupon(eAmount, mCode);
                    ApplyCouponCodeUI(mCode);
                }
            }
        }
    }
    /// <summary>
    /// Plays the click sound, then routes the button. Back closes the topmost layer first: the
    /// payment panel, then the coupon list, and only then the screen itself.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                if (_paymentPanel.activeInHierarchy)
                {
                    PaymentPanelSetActive(false);
                }
                else if (_CouponPanel.activeInHierarchy)
                {
                    CouponPanelSetActive(false);
                }
                else
                {
                    OnClickOnBackButton();
                }
                break;
            case ClickEvents.Discard:
                CouponPanelSetActive(false);
                break;
            case ClickEvents.AddCash:
                OnClickOnProceed();
                break;
            // PayTM and CashFree store the chosen gateway before the order request, because later
            // callbacks read _paymentRequestType.
            case ClickEvents.PayTM:
                _paymentRequestType = ClickEvents.PayTM;
                OnClickOnPaymentGateway();
                break;
            
            case ClickEvents.CashFree:
                _paymentRequestType = ClickEvents.CashFree;
                OnClickOnPaymentGateway();
                break;
            
            case ClickEvents.Wallet:
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Wallet);
                break;
            case ClickEvents.Cross:
                UpdateSelectedCoupon(false);
                ApplyCouponCodeUI("");
                break;
            // Nothing happens for these two values here; UPI payments start from the app buttons
            // created in GetUPIApps.
            case ClickEvents.Gokwik:
            case ClickEvents.UPI:
                break;
        }
    }
    public void OnUseCouponClicked()
    {
        CouponPanelSetActive(true);
    }
    /// <summary>
    /// The bar on the main screen and the one in the payment panel are always shown or hidden
    /// together.
    /// </summary>
    private void UpdateSelectedCoupon(bool value)
    {
        selectedCouponDashTrans.gameObject.SetActive(value);
        DashRectPaymentPanel.gameObject.SetActive(value);
    }
    /// <summary>
    /// Hides the view-coupons entry until a non-empty list arrives. The loader shows while the
    /// request is in flight.
    /// </summary>
    private void RequestForCoupons()
    {
        viewCoupons.SetActive(false);
        MainMenuController.instance.ShowLoadingScreen(true);
        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.PromotionListing).SetMethodType(WebRequestMethod.Post).SetCallBack((ResponseData responseData) =>
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            // The lists are cleared before the error check, so after an error no coupon can be
            // matched by code, even though old rows may still be in the containers.
            couponData.Clear();
            couponList.Clear();
            boxCouponList.Clear();
            if (!string.IsNullOrEmpty(responseData.errorMessage))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                return;
            }
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            // LitJson picks out data.promoCodes and turns it back into JSON text so that
            // Newtonsoft can deserialize it into typed coupon objects.
            couponData = JsonConvert.DeserializeObject<List<CouponData>>(jsonData["data"]["promoCodes"].ToJson());
            if (couponData.Count > 0)
            {
                AddCouponsUI(couponData);
                viewCoupons.SetActive(true);
            }
        }));
    }
    /// <summary>
    /// Empties both containers, sorts by sortOrder, and makes a row for every coupon plus a box
    /// tile for each of the first four. The rows and the plain tile button validate the coupon; the
    /// tile's add-cash button also opens the payment panel after a successful validation.
    /// </summary>
    private void AddCouponsUI(List<CouponData> mCouponsData)
    {
        UtilityScript.EmptyContainer(container);
        UtilityScript.EmptyContainer(boxContainer);

        mCouponsData = mCouponsData.OrderBy(o => o.sortOrder).ToList();
        couponOfferCountTxt.text =   "(" + mCouponsData.Count.ToString() + ")";
        for (int i = 0; i < mCouponsData.Count; i++)
        {
            // This per-iteration local, which hides the field of the same name, gives each lambda
            // its own coupon.
            CouponData couponData = mCouponsData[i];
            Coupons _Coupons = Instantiate(couponPrefab, container).AddComponent<Coupons>();
            _Coupons.SetUI(couponData);
            _Coupons.AddListner(() => { ValidateAndApplyCoupon(couponData.code); });
            if (i < 4)
            {
                Coupons _CouponsBox = Instantiate(boxCouponPrefab, boxContainer).AddComponent<Coupons>();
                _CouponsBox.SetBoxUI(couponData);
                _CouponsBox.AddListners_BoxCoupon(() => { ValidateAndApplyCoupon(couponData.code); });
                _CouponsBox.AddListners_BoxCouponAddCash(() => { ValidateAndApplyCoupon(couponData.code, true); });
                boxCouponList.Add(_CouponsBox);
            }
            couponList.Add(_Coupons);
        }
        // Runs after all rows exist, because auto-apply looks coupons up in couponList.
        AutoApplyCoupon();
    }
    /// <summary>
    /// For each coupon flagged autoApplied, it sets the amount to that coupon's minimum deposit and
    /// marks the pair validated locally, without a server call. When several are flagged, the last
    /// one in sort order sets the final amount.
    /// </summary>
    private void AutoApplyCoupon()
    {
        for (int i = 0; i < couponList.Count; i++)
        {
            CouponData couponData = couponList[i].GetData();
            if (couponData.autoApplied.Value)
            {
                // The cast drops any fraction, so a minimum of 199.9 becomes 199.
                int amount = (int)couponData.minDepositAmount.Value;
                amountField.text = amount.ToString();
                AddCashButton.interactable = true;
                validatedCoupon = new ValidatedCoupon(amount, couponData.code);
                ApplyCouponCodeUI(couponData.code);
            }
        }
    }
    /// <summary>
    /// Validates a coupon with the server for the current amount. It first runs the same empty,
    /// minimum and maximum checks as OnClickOnProceed. isComingFromAddCash comes from the box
    /// tile's add-cash button and opens the payment panel on acceptance.
    /// </summary>
    private void ValidateAndApplyCoupon(string mCode, bool isComingFromAddCash = false)
    {
        if(string.IsNullOrEmpty(amountField.text))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid amount", null, "Ok"));
            return;
        }
        if (int.Parse(amountField.text) < GameConstants.GameConfig.MinDepositRummy)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.MinDepositLabelRummy, null, "Ok"));
            return;
        }
        if (int.Parse(amountField.text) > GameConstants.GameConfig.MaxDeposit)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.MaxDepositLabel, null, "Ok"));
            return;
        }
        // Tapping a coupon replaces the typed amount by the coupon's minimum deposit before
        // validating; a re-validation from Add Cash keeps the amount the user chose.
        for (int i = 0; i < couponList?.Count; i++)
        {
            if(mCode == couponList[i].GetData().code && !isReValidating && couponList[i].GetData().minDepositAmount != null)     {
                amountField.text = couponList[i].GetData().minDepositAmount.ToString();
            }
        }
        
        // Read after the replacement above, so a tapped coupon is validated at its own minimum
        // deposit.
        float mAmount = float.Parse(amountField.text);
        // The code sent is trimmed and upper-cased, which matches the form stored in
        // appliedCouponCode.
        RequestBodyData body = new RequestBodyData(mCode.Trim().ToUpper(), mAmount);
        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.ValidatePromotion)
            .SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post).SetCallBack((ResponseData responseData) =>
            {
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    isReValidating = false;
                    MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                    return;
                }
                JsonData jsonData = JsonMapper.ToObject(responseData.response);
                // The server accepts the coupon when data.key contains VALID_COUPON_KEY; any other
                // key is a rejection with a message to show.
                if (jsonData["data"]["key"].ToString().Contains(GameConstants.AddCashConstants.VALID_COUPON_KEY))
                {
                    // The pair stores mCode as passed in, while appliedCouponCode stores the
                    // upper-cased form. IsValidated compares the two as exact strings.
                    validatedCoupon = new ValidatedCoupon((int)mAmount, mCode);
                    ApplyCouponCodeUI(mCode, isComingFromAddCash);
                    if (_CouponPanel.gameObject.activeInHierarchy)
                    {
                        CouponPanelSetActive(false);
                    }
                    // Set by OnClickOnProceed, so after a successful re-validation the payment
                    // panel opens at once. A rejection or an error clears it.
                    if (isReValidating)
                    {
                        isReValidating = false;
                        PaymentPanelSetActive(true);
                    }
                }
                else
                {
                    // A rejection clears the re-validation flag and the selection, shows the
                    // server message, and reloads the coupon list when OK is tapped.
                    isReValidating = false;
                    ApplyCouponCodeUI("");
                    UpdateSelectedCoupon(false);
                    MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["data"]["message"].ToString(), () =>
                   {
                       RequestForCoupons();
                   }, "Ok"));
                }
            }));

    }
    /// <summary>
    /// Highlights the row whose code equals mCode and unhighlights every other row. For the match,
    /// it shows both selected bars, fills them with the bonus at the current amount, and optionally
    /// opens the payment panel. Passing an empty code clears the highlight on rows whose code is
    /// not empty.
    /// </summary>
    private void ApplyCouponCodeUI(string mCode, bool isComingFromAddCash = false)
    {
        if (couponList?.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < couponList?.Count; i++)
        {
            couponList[i].EnableCoupon(mCode == couponList[i].GetData().code);
            if (mCode == couponList[i].GetData().code)
            {
                UpdateSelectedCoupon(true);
                SelectedCouponBar _SelectedCouponBar = new SelectedCouponBar();
                _SelectedCouponBar.FillUI(selectedCouponDashTrans, couponList[i].GetData(), amountField.text);
                _SelectedCouponBar.FillUI(DashRectPaymentPanel, couponList[i].GetData(), amountField.text);
                if(isComingFromAddCash)
                {
                    PaymentPanelSetActive(true);
                }
                // Rows 1 to 3 already have tiles of their own. When row 0 or a row past the tiles
                // is selected, tile 0 is refilled with that coupon so it shows among the tiles.
                // For example, selecting row 6 rewrites tile 0, and selecting row 2 leaves the
                // tiles alone.
                if ((i == 0) || (i > 3))
                {
                    // Tile 0 exists whenever couponList is non-empty, because the first coupon
                    // always gets a tile in AddCouponsUI.
                    boxCouponList[0].SetBoxUI(couponList[i].GetData());
                    boxCouponList[0].AddListners_BoxCoupon(() => { ValidateAndApplyCoupon(mCode); });
                    boxCouponList[0].AddListners_BoxCouponAddCash(() => { ValidateAndApplyCoupon(mCode, true); });
                }
            }
        }
        // Tile highlights are worked out on their own from each tile's current data, so a refilled
        // tile 0 is highlighted too.
        ApplyBoxCouponCodeUI(mCode);
        // Stored last and normalized; this is the value the gateway requests and the analytics
        // events send.
        appliedCouponCode = mCode.Trim().ToUpper();
    }
    private void ApplyBoxCouponCodeUI(string mCode)
    {
        if (boxCouponList?.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < boxCouponList?.Count; i++)
        {
            boxCouponList[i].EnableBoxCoupon(mCode == boxCouponList[i].GetData().code);
        }
    }
    /// <summary>
    /// Adds a quick-amount to the field, counting unparsable or empty text as 0, so "200" plus 100
    /// gives "300". OnAmountEndEdit then refreshes the button and the coupon range check.
    /// </summary>
    public void AddToCurrentAmount(int amount)
    {
        int.TryParse(amountField.text, out int currentAmount);
        amountField.text = (currentAmount + amount).ToString();
        OnAmountEndEdit();
    }
    /// <summary>
    /// Checks the amount before opening the payment panel. When an applied coupon was validated for
    /// a different amount, it validates again with the server and opens the panel in that callback
    /// instead of here.
    /// </summary>
    public void OnClickOnProceed()
    {
        if (string.IsNullOrEmpty(amountField.text))
        {
            MainMenuController.instance.ShowMessage(new MessageParameters("Please enter valid amount", null, "Ok"));
            return;
        }
        if (int.Parse(amountField.text) < GameConstants.GameConfig.MinDepositRummy)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.MinDepositLabelRummy, null, "Ok"));
            return;
        }
        if (int.Parse(amountField.text) > GameConstants.GameConfig.MaxDeposit)
        {
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.MaxDepositLabel, null, "Ok"));
            return;
        }
        // Parsed only after the checks above; they already called int.Parse on the same text, so
        // the text holds an int at this point.
        int amount = int.Parse(amountField.text);
        if (!string.IsNullOrEmpty(appliedCouponCode) && validatedCoupon!=null&& !validatedCoupon.IsValidated(amount, appliedCouponCode))
        {
            isReValidating = true;
            ValidateAndApplyCoupon(appliedCouponCode);
        }
        else
        {
            PaymentPanelSetActive(true);
        }
    }
    /// <summary>
    /// Creates an order for the tapped UPI app. A request with a coupon uses a body carrying the
    /// code plus the depositPromocode parameter; a request without one uses the plain body. Both go
    /// to the same request key.
    /// </summary>
    public void OnClickOnUPIApp(string packageName)
    {
        _paymentRequestType = ClickEvents.UPI;
        MainMenuController.instance.ShowLoadingScreen(true);
        RequestParameters request = null;
        int amount = int.Parse(amountField.text);
        string requestSource = "ANDROID";
        if (!string.IsNullOrEmpty(appliedCouponCode))
        {
            GokwikRequestBody body = new GokwikRequestBody(amount, requestSource, packageName, appliedCouponCode);
            request = new RequestParameters().SetRequestKey(WebRequestKey.PhonePe).SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post);
            request.AddParam("depositPromocode", appliedCouponCode);
        }
        else
        {
            PhonePeRequestBody body = new PhonePeRequestBody(amount, requestSource, packageName);
            request = new RequestParameters().SetRequestKey(WebRequestKey.PhonePe).SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post);
        }
        WebServices.instance.SendWebRequest(request.SetCallBack((ResponseData responseData) =>
        {
            // The initiation event is logged before the error check, so it is sent even when order
            // creation fails. The amount is read from the field when the reply arrives.
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("Identity", PlayerDataManager.GetPlayerData().userId);
            param.Add("Name", PlayerDataManager.GetPlayerData().userName);
            param.Add("Amount", amountField.text);
            param.Add("PromoCode", appliedCouponCode);
            param.Add("Payment_Method", _paymentRequestType.ToString());
            param.Add("PackageName", packageName);

            CleverTapUnity.SharedInstance.LogEvent("Add_Cash_Initiated", param);

            MainMenuController.instance.ShowLoadingScreen(false);
            if (!string.IsNullOrEmpty(responseData.errorMessage))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                return;
            }
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["data"] != null)
            {
                Debug.Log("-----> UPI Response : " + jsonData.ToString());
                // Stored in the field so that OnUPICallBack can verify this order after the UPI
                // app returns.
                orderId = jsonData["data"]["orderId"].ToString();
                string intentUrl = jsonData["data"]["pgResponse"]["instrumentResponse"]["intentUrl"].ToString();
                // The returned intent URL is given to the plugin together with the tapped package,
                // which hands the payment to that app.
                pluginScript.OpenUPIApp(packageName, intentUrl);
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["message"].ToString(), null, "Ok"));
            }
        }));
    }
    /// <summary>
    /// Shared between UPI order creation and OnUPICallBack. Only the UPI branches assign it; the
    /// Paytm branch uses a local of the same name.
    /// </summary>
    private string orderId;
    /// <summary>
    /// Creates an order for the gateway stored in _paymentRequestType. Paytm and Cashfree open the
    /// returned checkout URL in the web view, and the UPI branch opens an intent with
    /// DefaultPackageName. request is left null when the type matches none of the three branches.
    /// </summary>
    public void OnClickOnPaymentGateway()
    {
        MainMenuController.instance.ShowLoadingScreen(true);
        RequestParameters request = null;
        string DefaultPackageName = "com.phonepe.simulator";
        int amount = int.Parse(amountField.text);
        if (_paymentRequestType == ClickEvents.PayTM)
        {
            var requestObject = GameConstants.AddCashConstants.BuildRequestObject(PlayerDataManager.GetPlayerData().userId, amount);
            request = new RequestParameters().SetRequestKey(WebRequestKey.GetOrderIdPaytm).SetRequestData(JsonConvert.SerializeObject(requestObject)).SetMethodType(WebRequestMethod.Post);
            if (!string.IsNullOrEmpty(appliedCouponCode))
            {
                request.AddParam("depositPromocode", appliedCouponCode);
            }
        }
        else if (_paymentRequestType == ClickEvents.CashFree)
        {
            if (!string.IsNullOrEmpty(appliedCouponCode))
            {
                GetCashfreeOrderIdRequest body = new GetCashfreeOrderIdRequest(amount, appliedCouponCode);
                request = new RequestParameters().SetRequestKey(WebRequestKey.GetOrderIdCashfree).SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post);
                request.AddParam("depositPromocode", appliedCouponCode);
            }
            else
            {
                GetCashfreeOrderIdRequestWithoutPromoCode body = new GetCashfreeOrderIdRequestWithoutPromoCode(amount);
                request = new RequestParameters().SetRequestKey(WebRequestKey.GetOrderIdCashfree).SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post);
            }
        }
        else if (_paymentRequestType == ClickEvents.UPI)
        {
            string requestSource = "Android";
            string packageName = DefaultPackageName;
            if (!string.IsNullOrEmpty(appliedCouponCode))
            {
                GokwikRequestBody body = new GokwikRequestBody(amount, requestSource, packageName, appliedCouponCode);
                request = new RequestParameters().SetRequestKey(WebRequestKey.PhonePe).SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post);
                request.AddParam("depositPromocode", appliedCouponCode);
            }
            else
            {
                PhonePeRequestBody body = new PhonePeRequestBody(amount, requestSource, packageName);
                request = new RequestParameters().SetRequestKey(WebRequestKey.PhonePe).SetRequestData(JsonConvert.SerializeObject(body)).SetMethodType(WebRequestMethod.Post);
            }
        }
        WebServices.instance.SendWebRequest(request.SetCallBack((ResponseData responseData) =>
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("Identity", PlayerDataManager.GetPlayerData().userId);
            param.Add("Name", PlayerDataManager.GetPlayerData().userName);
            param.Add("Amount", amountField.text);
            param.Add("PromoCode", appliedCouponCode);
            param.Add("Payment_Method", _paymentRequestType.ToString());
            if(_paymentRequestType == ClickEvents.UPI)
            {
                param.Add("PackageName", DefaultPackageName);
            }

            CleverTapUnity.SharedInstance.LogEvent("Add_Cash_Initiated", param);

            MainMenuController.instance.ShowLoadingScreen(false);
            if (!string.IsNullOrEmpty(responseData.errorMessage))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage, null, "Ok"));
                return;
            }
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["data"] != null)
            {

                // The same stored type that chose the request also chooses how the reply is read,
                // so it must not change while the request is in flight.
                if (_paymentRequestType == ClickEvents.PayTM)
                {
                    string orderId = jsonData["data"]["ORDER_ID"].ToString();
                    string checkSumHash = jsonData["data"]["CHECKSUMHASH"].ToString();

                    string url = GameConstants.AddCashConstants.BuildAddCashURLPaytm(orderId, checkSumHash, amount, appliedCouponCode);
                    // OnWebViewUrlLoaded is called for each page load and watches for the
                    // gateway's success or failure URL.
                    ShowWebView(url, webViewRect, OnWebViewUrlLoaded);
                }
                else if (_paymentRequestType == ClickEvents.CashFree)
                {
                    string url = GameConstants.AddCashConstants.BuildAddCashURLCashfree(jsonData["data"]["orderId"].ToString(), amount.ToString(), PlayerDataManager.GetPlayerData());

                    ShowWebView(url, webViewRect, OnWebViewUrlLoaded);
                }
                else if (_paymentRequestType == ClickEvents.UPI)
                {
                    Debug.Log("-----> UPI Response : " + jsonData.ToString());
                    orderId = jsonData["data"]["orderId"].ToString();
                    string intentUrl = jsonData["data"]["pgResponse"]["instrumentResponse"]["intentUrl"].ToString();
                    pluginScript.OpenUPIApp(DefaultPackageName, intentUrl);
                }
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(jsonData["message"].ToString(), null, "Ok"));
            }
        }));
    }

    /// <summary>
    /// The web view rect is turned on before the native view opens inside it. CloseWebView reverses
    /// both steps.
    /// </summary>
    private void ShowWebView(string url, RectTransform rectTransform, System.Action<string> callBackMethod)
    {
        webViewRect.gameObject.SetActive(true);
        NativeFunctionalityIntegration.SharedInstance.OpenWebView(url, rectTransform, callBackMethod);
    }
    private void CloseWebView()
    {
        webViewRect.gameObject.SetActive(false);
        NativeFunctionalityIntegration.SharedInstance.DestroyWebView();
    }

    /// <summary>
    /// Called when the UPI app returns. It asks the server for the status of the order stored in
    /// orderId, and the loader stays up until the verify callback.
    /// </summary>
    public void OnUPICallBack(string res)
    {
        Dictionary<string, string> requestData = new Dictionary<string, string>
        {
            { "orderId", orderId }
        };

        MainMenuController.instance.ShowLoadingScreen(true);
        RequestParameters request = new RequestParameters().SetRequestData(JsonConvert.SerializeObject(requestData)).SetMethodType(WebRequestMethod.Post);

        request = request.SetRequestKey(WebRequestKey.VerifyPhonePe);
        VerifyUPITransactionRequest(request);
    }
    /// <summary>
    /// Checks each page URL loaded in the web view against the current gateway. A success URL
    /// closes the view and sends a verify request built from the URL's status parameters, using the
    /// key for that gateway. A failure URL closes the view and shows the failure message. Any other
    /// URL is ignored.
    /// </summary>
    public void OnWebViewUrlLoaded(string url)
    {
        Debug.Log("...Came inside OnWebViewUrlLoaded :"+url);
        if (GameConstants.AddCashConstants.IsTransacationSuccess(url, _paymentRequestType))
        {
            Debug.Log("...Came inside IsTransacationSuccess");
            CloseWebView();
            MainMenuController.instance.ShowLoadingScreen(true);
            var paymentStatusParam = GameConstants.AddCashConstants.GetPaymentStatusParams(url, _paymentRequestType);
            RequestParameters request = new RequestParameters().SetRequestData(JsonConvert.SerializeObject(paymentStatusParam)).SetMethodType(WebRequestMethod.Post);

            if (_paymentRequestType == ClickEvents.PayTM)
            {
                request = request.SetRequestKey(WebRequestKey.VerifyPaytmTxn);
            }
            else if (_paymentRequestType == ClickEvents.CashFree)
            {
                request = request.SetRequestKey(WebRequestKey.VerifyCashfreeTxn);
            }
            else if (_paymentRequestType == ClickEvents.Gokwik)
            {
                request = request.SetRequestKey(WebRequestKey.VerifyGokwikTxn);
            }
            SendVerifyTransactionRequest(request);
        }  else if (GameConstants.AddCashConstants.IsTransacationFailed(url, _paymentRequestType))
        {
            Debug.Log("...Came inside IsTransacationFailed :"+url);
            CloseWebView();
            // Tapping OK closes the payment panel, if it is open, so the user returns to the
            // amount screen.
            MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.rummyTransactionFailedMessage, () =>
            {
                if (_paymentPanel.activeInHierarchy)
                {
                    PaymentPanelSetActive(false);
                }
            }, "Ok"));
        }
    }
    /// <summary>
    /// Reads data.messageCode from the verify reply. Success refreshes user details after OK, then
    /// logs success events and opens My Transactions. Pending and Failed log their own events, and
    /// Failed also closes the payment panel. Any other code shows a generic message.
    /// </summary>
    public void VerifyUPITransactionRequest(RequestParameters webRequest)
    {
        WebServices.instance.SendWebRequest(webRequest.SetCallBack((ResponseData responseData) =>
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["data"]["messageCode"].Equals("Success"))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.rummyTransactionSuccessMessage, () =>
                {
                    // The success events and the navigation happen only if the user-detail refresh
                    // succeeds; a failed refresh leaves the user on this screen with nothing
                    // logged.
                    PlayerDataManager.UpdateUserDetails((bool isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            Dictionary<string, string> appsFlyerParam = new Dictionary<string, string>();
                            appsFlyerParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                            appsFlyerParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                            appsFlyerParam.Add("amount", amountField.text);
                            AppsFlyerIntegration.instance.LogEvent("Add_Cash", appsFlyerParam);

                            Dictionary<string, string> clevertapParam = new Dictionary<string, string>();
                            clevertapParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                            clevertapParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
                            clevertapParam.Add("Amount", amountField.text);
                            clevertapParam.Add("PromoCode", appliedCouponCode);
                            clevertapParam.Add("Payment_Method", _paymentRequestType.ToString());

                            CleverTapUnity.SharedInstance.LogEvent("Add_Cash_Successful", clevertapParam);
                            CleverTapUnity.SharedInstance.LogChargedEvent("Add_Cash_With_Details", clevertapParam);

                            PlayerDataManager.GetPlayerData().GetCarouselBanner();
                            MainMenuController.instance.GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
                            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.MyTransactions);
                        }
                    });
                }, "Ok"));
            }
            else if (jsonData["data"]["messageCode"].Equals("Pending"))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.rummyTransactionPendingMessage, () =>
                {
                    Dictionary<string, string> clevertapParam = new Dictionary<string, string>();
                    clevertapParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                    clevertapParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
                    clevertapParam.Add("Amount", amountField.text);
                    clevertapParam.Add("PromoCode", appliedCouponCode);
                    clevertapParam.Add("Payment_Method", _paymentRequestType.ToString());

                    CleverTapUnity.SharedInstance.LogEvent("Add_Cash_Pending", clevertapParam);

                }, "Ok"));
            }
            else if (jsonData["data"]["messageCode"].Equals("Failed"))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.rummyTransactionFailedMessage, () =>
                {
                    Dictionary<string, string> clevertapParam = new Dictionary<string, string>();
                    clevertapParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                    clevertapParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
                    clevertapParam.Add("Amount", amountField.text);
                    clevertapParam.Add("PromoCode", appliedCouponCode);
                    clevertapParam.Add("Payment_Method", _paymentRequestType.ToString());

                    CleverTapUnity.SharedInstance.LogEvent("Add_Cash_Failed", clevertapParam);

                    if (_paymentPanel.activeInHierarchy)
                    {
                        PaymentPanelSetActive(false);
                    }
                }, "Ok"));
            }
            else
            {
                MainMenuController.instance.ShowMessage(new MessageParameters("Dealing with tech googly!", () =>
                {
                }, "Ok"));
            }
        }));
    }
    /// <summary>
    /// Verifies a web-view payment from the top-level status field. Only "Success" is handled, with
    /// the same refresh, logging and navigation as the UPI path. Any other status just hides the
    /// loader.
    /// </summary>
    public void SendVerifyTransactionRequest(RequestParameters webRequest)
    {
        WebServices.instance.SendWebRequest(webRequest.SetCallBack((ResponseData responseData) =>
        {
            MainMenuController.instance.ShowLoadingScreen(false);
            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (jsonData["status"].Equals("Success"))
            {
                MainMenuController.instance.ShowMessage(new MessageParameters(GameConstants.GameConfig.rummyTransactionSuccessMessage, () =>
                {
                    PlayerDataManager.UpdateUserDetails((bool isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            Dictionary<string, string> appsFlyerParam = new Dictionary<string, string>();
                            appsFlyerParam.Add("userId", PlayerDataManager.GetPlayerData().userId);
                            appsFlyerParam.Add("userName", PlayerDataManager.GetPlayerData().userName);
                            appsFlyerParam.Add("amount", amountField.text);
                            AppsFlyerIntegration.instance.LogEvent("Add_Cash", appsFlyerParam);

                            Dictionary<string, string> clevertapParam = new Dictionary<string, string>();
                            clevertapParam.Add("Identity", PlayerDataManager.GetPlayerData().userId);
                            clevertapParam.Add("Name", PlayerDataManager.GetPlayerData().userName);
                            clevertapParam.Add("Amount", amountField.text);
                            clevertapParam.Add("PromoCode", appliedCouponCode);
                            clevertapParam.Add("Payment_Method", _paymentRequestType.ToString());

                            CleverTapUnity.SharedInstance.LogEvent("Add_Cash_Successful", clevertapParam);
                            CleverTapUnity.SharedInstance.LogChargedEvent("Add_Cash_With_Details", clevertapParam);

                            PlayerDataManager.GetPlayerData().GetCarouselBanner();
                            MainMenuController.instance.GetPlayerFields().UpdateFields(PlayerDataManager.GetPlayerData());
                            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.MyTransactions);
                        }
                    });
                }, "Ok"));
            }
        }));
    }
}
