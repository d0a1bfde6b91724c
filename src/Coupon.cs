/*
 * Fills one coupon prefab from a CouponData in one of two layouts: a compact box with a live
 * countdown (SetBoxUI) or a detailed card (SetUI). Both setters store the data for GetData, find
 * child objects by fixed path names, and pick a deal badge by matching each DealType enum's
 * integer value against CouponData.DealType in AddCashUiManager.instance.dealTypeList. Update
 * advances the countdown only after SetBoxUI has started it. The Enable and listener methods work
 * on the Button and Outline of this object or its AddCash child, so the owning screen can mark the
 * chosen coupon and route clicks.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Coupons : MonoBehaviour
{
    private CouponData data;
    /// <summary>
    /// Set only by SetBoxUI, and only when the coupon ends less than a day from now and that time
    /// has not yet passed.
    /// </summary>
    private bool startTimer;
    float timeSpeed = 1f;
    /// <summary>
    /// Remaining seconds; Update counts it down in real time and it can go below zero.
    /// </summary>
    float totalTime;
    int hours;
    int minutes;
    int seconds;
    Text Timertxt;
    bool isBoxUI;

    public CouponData GetData()
    {
        return data;
    }

    /// <summary>
    /// Recomputes the display every frame from totalTime, so the text keeps up even if frames are
    /// uneven; for example, totalTime 3725 gives hours 1, minutes 62 % 60 = 2 and seconds 5, shown
    /// as "01:02:05".
    /// </summary>
    private void Update()
    {
        if (isBoxUI)
        {
            if (startTimer)
            {
                totalTime -= Time.deltaTime * timeSpeed;
                // The % 24 wraps hours, which is harmless here because the timer only starts when
                // under a day remains.
                hours = Mathf.FloorToInt(totalTime / 3600f) % 24;
                minutes = Mathf.FloorToInt(totalTime / 60f) % 60;
                seconds = Mathf.FloorToInt(totalTime % 60f);
                // Once time runs out the text stays at 00:00:00 while startTimer remains true, so
                // it never shows negative values.
                if (totalTime > 0)
                {
                    Timertxt.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
                }
                else
                {
                    Timertxt.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Fills the box layout and prepares the countdown; endTime must follow "dd/MM/yyyy HH:mm:ss"
    /// for ParseExact to succeed.
    /// </summary>
    public void SetBoxUI(CouponData couponData)
    {

        isBoxUI = true;
        data = couponData;
        // The minimum deposit shows with a rupee sign, or stays blank when it is unknown.
        transform.Find("Code").GetComponent<Text>().text = (data.minDepositAmount != null) ? "₹" + data.minDepositAmount.ToString() : "";
        transform.Find("Desc").GetComponent<Text>().text = (data.rummyDescription != null) ? data.rummyDescription : "";
        Transform timer = transform.Find("Timer");
        Timertxt = timer.GetComponentInChildren<Text>(true);

        // The countdown area is visible only when the coupon's ShowTime is true, though the timer
        // text is still computed either way.
        timer.gameObject.SetActive(couponData.ShowTime);
        var culture_info = new CultureInfo("en-US");
        string expireDate = data.endTime;
        // Splitting on the space separates the date part from the clock part of endTime.
        string[] arr = expireDate?.Split(' ');

        // The en-US culture fixes how the string is parsed regardless of the device's locale.
        DateTime expiry = DateTime.ParseExact(expireDate, "dd/MM/yyyy HH:mm:ss", culture_info);
        TimeSpan timeLeft = expiry.Subtract(DateTime.Now);
        // Days is below 1 both when under a day remains and when the coupon has expired; a
        // negative span leaves totalTime at zero or below, so the timer stays off and shows zeros.
        if (timeLeft.Days < 1)
        {
            // Days is dropped here because this branch only runs when it is zero or negative.
            totalTime = timeLeft.Hours * 3600 + timeLeft.Minutes * 60 + timeLeft.Seconds;
            Debug.Log("totalTime :" + totalTime);
            startTimer = (totalTime <= 0) ? false : true;
            if (!startTimer)
            {
                Timertxt.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
            }
        }
        else
        {
            startTimer = false;
            // With a day or more left, the static text shows only the date part of endTime instead
            // of a countdown.
            Timertxt.text = (arr.Length > 0) ? arr[0] : expireDate;
        }

        // Badge lookup: a matching non-zero deal shows the HotDeal image with that deal's sprite,
        // and a match on 0 hides it; with no matching entry, HotDeal is left as it was.
        foreach (DealType deal in AddCashUiManager.instance.dealTypeList)
        {
            if ((int)deal.dealType == data.DealType)
            {
                if (data.DealType != 0)
                {
                    transform.Find("HotDeal").gameObject.SetActive(true);
                    transform.Find("HotDeal").transform.GetComponent<Image>().sprite = deal.dealTypeSprite;
                }
                else
                {
                    transform.Find("HotDeal").gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Fills the detailed card layout; unlike SetBoxUI it starts no timer and uses the square deal
    /// sprite.
    /// </summary>
    public void SetUI(CouponData couponData)
    {
        isBoxUI = false;
        data = couponData;

        transform.Find("Content/GameObject/GameObject/GameObject/Code").GetComponent<Text>().text = (data.code != null) ? data.code : "";
        // The title reads, for example, "<title>, up to <maxOfferAmount>", with the amount
        // formatted by UtilityScript.ConvertToAmountPre.
        transform.Find("Content/GameObject/GameObject/Title").GetComponent<Text>().text = (data.title != null) ? data.title + ", up to " + UtilityScript.ConvertToAmountPre(data.maxOfferAmount) : "";

        string expireDate = data.endTime;
        string[] arr = expireDate?.Split(' ');

        // Overwritten below whenever the minimum deposit is known, so rangeTitle shows only for a
        // coupon without one.
        string subTitle = data.subTitle + " " + data.rangeTitle;
        if (data.minDepositAmount != null && data.maxDepositAmount != null)
        {
            subTitle = data.subTitle + " " + UtilityScript.ConvertToAmountPre(data.minDepositAmount.Value) + " - " + UtilityScript.ConvertToAmountPre(data.maxDepositAmount.Value);
        }
        else if (data.minDepositAmount != null)
        {
            subTitle = data.subTitle + " " + UtilityScript.ConvertToAmountPre(data.minDepositAmount.Value);
        }
        transform.Find("Content/GameObject/GameObject/minDeposit").GetComponent<Text>().text = (data.minDepositAmount != null) ? "(Minimum Deposit is " + UtilityScript.ConvertToAmountPre(data.minDepositAmount.Value) + ")" : "";
        transform.Find("Content/GameObject/GameObject/Amount").GetComponent<Text>().text = subTitle;
        transform.Find("Content/GameObject/GameObject/Usage").GetComponent<Text>().text = data.usage;
        // Validity shows only the date part of endTime.
        transform.Find("Content/GameObject/GameObject/GameObject/Validity").GetComponent<Text>().text = (arr.Length > 0) ? arr[0] : expireDate;
        // The deal image is only turned on here, so a card reused for a coupon without a matching
        // deal keeps its earlier image.
        foreach (DealType deal in AddCashUiManager.instance.dealTypeList)
        {
            if ((int)deal.dealType == data.DealType)
            {
                transform.Find("Content/Image").gameObject.SetActive(true);
                transform.Find("Content/Image").transform.GetComponent<Image>().sprite = deal.dealTypeSquareSprite;
            }
        }
    }

    /// <summary>
    /// Passing true makes the button non-interactable, and false makes it clickable again.
    /// </summary>
    public void EnableCoupon(bool isEnable = true)
    {
        if (transform == null)
        {
            return;
        }
        Button b;
        if (transform.TryGetComponent<Button>(out b))
        {
            b.interactable = !isEnable;
        }
    }
    /// <summary>
    /// For box coupons the outline is turned on with isEnable while the button is made
    /// non-interactable, so the chosen box is highlighted and can't be clicked again.
    /// </summary>
    public void EnableBoxCoupon(bool isEnable = true)
    {
        Outline o;
        if (transform.TryGetComponent<Outline>(out o))
        {
            o.enabled = isEnable;
        }

        Button b;
        if (transform.TryGetComponent<Button>(out b))
        {
            b.interactable = !isEnable;
        }
    }

    /// <summary>
    /// Replaces any earlier click handlers, so calling it again for a reused prefab doesn't stack
    /// callbacks; method is null-checked at click time.
    /// </summary>
    public void AddListner(Action method)
    {
        if (transform == null)
        {
            Debug.LogError("Cannot add listner");
            return;
        }
        Button b;
        if (transform.TryGetComponent<Button>(out b))
        {
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => method?.Invoke());
        }
        else
        {
            Debug.LogError("Cannot add listner");
        }
    }
    public void AddListners_BoxCoupon(Action method)
    {
        if (transform == null)
        {
            Debug.LogError("Cannot add listner");
            return;
        }
        Button b;
        if (transform.TryGetComponent<Button>(out b))
        {
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => method?.Invoke());
        }
        else
        {
            Debug.LogError("Cannot add listner");
        }
    }
    /// <summary>
    /// Wires the box's AddCash child button and replaces its handlers; the child must exist for
    /// Find to return it.
    /// </summary>
    public void AddListners_BoxCouponAddCash(Action method)
    {
        Button b;
        if (transform.Find("AddCash").transform.TryGetComponent<Button>(out b))
        {
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => method?.Invoke());
        }
    }

}

/// <summary>
/// Coupon data as received, with nullable deposit limits, deal type and show-time flag; the
/// non-null properties DealType and ShowTime replace null with 0 and false.
/// </summary>
public class CouponData
{
    public string code { get; set; }
    public string creditedTo { get; set; }
    public string title { get; set; }
    public string subTitle { get; set; }
    public string rangeTitle { get; set; }
    public float? minDepositAmount { get; set; }
    public float? maxDepositAmount { get; set; }
    public bool? autoApplied { get; set; } = false;
    public string usage { get; set; }
    public string validity { get; set; }
    public string endTime { get; set; }
    public int sortOrder { get; set; }
    public string rummyDescription { get; set; }
    public bool activePercent { get; set; }
    public float percent { get; set; }
    public float fixedAmount { get; set; }
    public float maxOfferAmount { get; set; }
    public int walletType { get; set; }
    public int? dealType { get; set; }
    /// <summary>
    /// A null dealType maps to 0, which equals DealTypeEnum.NoDeal when compared with the badge
    /// list.
    /// </summary>
    public int DealType
    {
        get
        {
            if (dealType == null)
                return 0;
            return dealType.Value;
        }
    }
    public bool? showTime { get; set; }
    public bool ShowTime
    {
        get
        {
            if (showTime == null)
                return false;
            return showTime.Value;
        }
    }
    /// <summary>
    /// At construction every string property is still null, so each is set to "" and both nullable
    /// flags become false; values set after construction replace these defaults.
    /// </summary>
    public CouponData()
    {
        code = string.IsNullOrEmpty(code) ? "" : code;
        creditedTo = string.IsNullOrEmpty(creditedTo) ? "" : creditedTo;
        title = string.IsNullOrEmpty(title) ? "" : title;
        subTitle = string.IsNullOrEmpty(subTitle) ? "" : subTitle;
        rangeTitle = string.IsNullOrEmpty(rangeTitle) ? "" : rangeTitle;
        usage = string.IsNullOrEmpty(usage) ? "" : usage;
        validity = string.IsNullOrEmpty(validity) ? "" : validity;
        endTime = string.IsNullOrEmpty(endTime) ? "" : endTime;
        rummyDescription = string.IsNullOrEmpty(rummyDescription) ? "" : rummyDescription;
        showTime = showTime == null ? false : showTime;
        autoApplied = autoApplied == null ? false : autoApplied;
    }
}
