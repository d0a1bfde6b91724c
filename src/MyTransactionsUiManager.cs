/*
 * Shows a paged list of the user's transactions for a date range. Start reads optional screen
 * parameters, hooks OnFilterApply into the filter panel and loads the first page. A 0.3 s poll
 * then asks for the next page of 20 whenever the list is scrolled to the bottom.
 * LoadTransactionHistory sends the web request and tags it with lastRequestId, so only the latest
 * reply is used. Each reply is filtered by type and appended to allTransactionRecords, and the
 * whole list is then re-sorted and rebuilt in the container. The first load and each filter change
 * clear the stored rows, while scrolling appends to them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using static TransactionFilterUiManager;

public class MyTransactionsUiManager : ClickListner
{
    /// <summary>
    /// Page size: it is sent as the limit, added to the offset for each further page, and a reply
    /// with fewer rows than this marks the last page.
    /// </summary>
    private const int MAXIMUM_RECORDS_TO_SHOW = 20;
    [SerializeField]
    TransactionFilterUiManager.TransactionFilterParameters _filters = new TransactionFilterUiManager.TransactionFilterParameters();
    [SerializeField]
    TransactionFilterUiManager _transactionFilterScript;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private GameObject transactionPrefab;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private int transactionRecordOffset;
    /// <summary>
    /// Set while a request is in flight, so the scroll poll doesn't start a second one.
    /// </summary>
    private bool isFetchingRecords;
    private bool isOnLastPage;
    // Counts the page requests; a reply to any but the latest one is stale and ignored.
    private int lastRequestId;

    /// <summary>
    /// All rows received since the last fresh load, after type filtering; each redraw renders this
    /// whole list.
    /// </summary>
    private List<TransactionHistoryData> allTransactionRecords = new List<TransactionHistoryData>();

    private MyTransactionParameters _myTransactionParameters;
    void Start()
    {
        if (TryGetComponent(out ParametersHolder parametersHolder))
        {
            var _screenParameters = parametersHolder.GetParameters();
            // Parameters are optional; without them _myTransactionParameters stays null and Back
            // just destroys this screen.
            if (_screenParameters != null && _screenParameters.parameters != null && _screenParameters.parameters.Length > 0)
            {
                _myTransactionParameters = (MyTransactionParameters)_screenParameters.parameters[0];
            }

        }
        _transactionFilterScript.SetCallBackMethod(OnFilterApply);
        _transactionFilterScript.CloseFilters();
        // First page, replacing any existing rows.
        LoadTransactionHistory(_filters.startDate, _filters.endDate, 0, true);
        // Polls by method name every 0.3 s rather than listening for scroll events; OnDestroy
        // cancels it.
        InvokeRepeating("CheckIfScrolledToBottom", 0.3f, 0.3f);
    }

    private void OnDestroy()
    {
        CancelInvoke("CheckIfScrolledToBottom");
    }
    void CheckIfScrolledToBottom()
    {
        // verticalNormalizedPosition is 1 at the top of the ScrollRect and 0 at the bottom.
        if (_scrollRect.verticalNormalizedPosition <= 0)
        {
            if (!isOnLastPage && !isFetchingRecords)
            {
                // The offset moves to the next page before the request, e.g. from 20 to 40.
                transactionRecordOffset += MAXIMUM_RECORDS_TO_SHOW;
                LoadTransactionHistory(_filters.startDate, _filters.endDate, transactionRecordOffset, false);
            }
        }
    }

    public void OnFilterApply(TransactionFilterParameters appliedFilters)
    {
        _filters = appliedFilters;
        // New filters may change the date range, so paging restarts at 0 and the old rows are
        // dropped.
        transactionRecordOffset = 0;
        LoadTransactionHistory(_filters.startDate, _filters.endDate, transactionRecordOffset, true);
    }

    public void OnClickOnBackButton()
    {
        // When the filter panel reports that it closed its calendar, this press is used up and the
        // screen stays open.
        if (_transactionFilterScript.DestroyCalenderObject())
            return;

        // The null-conditional makes a missing parameter object compare unequal to Wallet.
        if (_myTransactionParameters?.comingFromScreen == GameConstants.ScreenName.MainMenu.Wallet)
            MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.Wallet);
        else
            MainMenuController.instance.DestroyScreen(GameConstants.ScreenName.MainMenu.MyTransactions);
    }

    public override void OnClickOnButton(ClickEvents clickEvents)
    {
        SoundController.PlaySound(SoundType.Click);
        switch (clickEvents)
        {
            case ClickEvents.Back:
                OnClickOnBackButton();
                break;
            case ClickEvents.Filter:
                _transactionFilterScript.ShowFilters();
                break;
        }
    }

    private void LoadTransactionHistory(DateTime mFromDate, DateTime mToDate, int offset, bool isDestroyPreviousRecord)
    {
        isFetchingRecords = true;
        // Each call bumps the counter, and the callback compares its captured id, so a slow reply
        // to an earlier page or filter can't overwrite newer results.
        int requestId = ++lastRequestId;

        if (isDestroyPreviousRecord)
        {
            // Clears the visible rows at once, so old results aren't shown while the new page
            // loads.
            UtilityScript.EmptyContainer(container);
        }

        // Requests one page: offset and limit select the rows, and both dates are sent as
        // yyyy-MM-dd, so any time of day in the filter is dropped.
        WebServices.instance.SendWebRequest(new RequestParameters()
            .SetRequestKey(WebRequestKey.MyTransactions)
            .SetMethodType(WebRequestMethod.Get)
            .AddParam("offset", offset.ToString())
            .AddParam("limit", MAXIMUM_RECORDS_TO_SHOW.ToString())
            .AddParam("dateStart", mFromDate.ToString("yyyy-MM-dd"))
            .AddParam("dateEnd", mToDate.ToString("yyyy-MM-dd"))
            .SetCallBack((responseData) =>
            {
                // Stale reply: a newer request has been sent since this one, and isFetchingRecords
                // is left for that newer request to clear.
                if (requestId != lastRequestId)
                    return;
                if (!String.IsNullOrEmpty(responseData.errorMessage))
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters(responseData.errorMessage));
                    // A failed request stops any further paging from the scroll poll.
                    isOnLastPage = true;
                    return;
                }
                JsonData jsonResponse = LitJson.JsonMapper.ToObject(responseData.response);
                if (jsonResponse["data"] != null)
                {
                    // The data array is read with LitJson, written back to JSON text and
                    // deserialized with Newtonsoft into typed records.
                    List<TransactionHistoryData> transactionHistoryDataList = JsonConvert.DeserializeObject<List<TransactionHistoryData>>(jsonResponse["data"].ToJson());
                    ShowTransactionHistory(ParseListWithFilters(transactionHistoryDataList), isDestroyPreviousRecord);
                    // The last-page test uses the unfiltered count, so a page of 20 whose rows
                    // were all filtered out still lets paging go on; 20 rows keep paging, 7 rows
                    // end it.
                    isOnLastPage = transactionHistoryDataList.Count < MAXIMUM_RECORDS_TO_SHOW;
                }
                else
                {
                    // A reply without data is shown as its message and also ends paging.
                    MainMenuController.instance.ShowMessage(new MessageParameters(jsonResponse["message"].ToString()));
                    isOnLastPage = true;
                }
                isFetchingRecords = false;
            }));
    }
    void ShowTransactionHistory(List<TransactionHistoryData> mTransactionHistoryData, bool isDestroyPreviousRecord)
    {
        if (isDestroyPreviousRecord)
        {
            // A fresh load starts the stored list over, while an appended page keeps the earlier
            // rows.
            allTransactionRecords.Clear();
        }
        // Every call rebuilds all rows from allTransactionRecords, so the container is emptied
        // even when a page is only being appended.
        UtilityScript.EmptyContainer(container);

        allTransactionRecords.AddRange(mTransactionHistoryData);
        // The sort works on a new list, so allTransactionRecords keeps its arrival order.
        mTransactionHistoryData = new List<TransactionHistoryData>(allTransactionRecords);
        // Only one sort applies: the amount order wins over the balance order, and with neither
        // set the rows stay in arrival order.
        if (_filters.amountFilterType == AmountFilterType.Ascending)
        {
            mTransactionHistoryData = mTransactionHistoryData.OrderBy(o => o.amount).ToList();
        }
        else if (_filters.amountFilterType == AmountFilterType.Descending)
        {
            mTransactionHistoryData = mTransactionHistoryData.OrderByDescending(o => o.amount).ToList();
        }
        else if (_filters.finalAmountFilterType == AmountFilterType.Ascending)
        {
            mTransactionHistoryData = mTransactionHistoryData.OrderBy(o => o.balance).ToList();
        }
        else if (_filters.finalAmountFilterType == AmountFilterType.Descending)
        {
            mTransactionHistoryData = mTransactionHistoryData.OrderByDescending(o => o.balance).ToList();
        }

        {
            bool _isOdd = false;
            for (int i = 0; i < mTransactionHistoryData.Count; i++)
            {
                var td = mTransactionHistoryData[i];
                var _go = Instantiate(transactionPrefab, container);
                td.FillData(_go.transform);
                // The flag flips before the check, so indices 0, 2, 4… get a fully transparent
                // background and the other rows keep the prefab's color.
                _isOdd = !_isOdd;
                if (_isOdd)
                {
                    var _image = _go.GetComponent<Image>();
                    _image.color = UtilityScript.ChangeAlpha(_image.color, 0);
                }
            }
        }
    }

    private List<TransactionHistoryData> ParseListWithFilters(List<TransactionHistoryData> listData)
    {
        Debug.Log("parsing list total " + listData.Count);
        List<TransactionHistoryData> filteredList = new List<TransactionHistoryData>();
        // No type filter applies when the list is empty or its first entry is ALL; otherwise a row
        // is kept if its type matches any selected type.
        if (_filters.transactionType.Count > 0 && _filters.transactionType[0] != TransactionType.ALL)
        {
            Debug.Log("applying transaction filters ");
            for (int i = 0; i < listData.Count; i++)
            {
                bool isTypeSelected = false;
                for (int j = 0; j < _filters.transactionType.Count; j++)
                {
                    if (listData[i].type == _filters.transactionType[j])
                    {
                        isTypeSelected = true;
                        break;
                    }
                }
                if (isTypeSelected)
                {
                    filteredList.Add(listData[i]);
                }
            }
            Debug.Log("final after parsing " + filteredList.Count);
            return filteredList;
        }
        else
            return listData;
    }

    /// <summary>
    /// One transaction row, read from the reply's data array; the property names are the JSON keys
    /// it is filled from.
    /// </summary>
    class TransactionHistoryData
    {
        public int id { get; set; }
        public TransactionType type { get; set; }
        public int status { get; set; }
        public int action { get; set; }
        public int userId { get; set; }
        public float amount { get; set; }
        public float balance { get; set; }
        public DateTime createdOn { get; set; }
        public string rummyTableId { get; set; }

        public void FillData(Transform t)
        {
            if (t == null)
                return;

            // The prefab must have children named Date, Activity, Amount and Balance, each with a
            // Text component.
            var mDate = t.Find("Date").GetComponent<Text>();
            mDate.text = createdOn.ToString("dd MMM, yyyy");
            // The second line uses a 12-hour clock with AM/PM.
            mDate.text += "\n" + createdOn.ToString("hh:mm:ss tt");

            var typeText = type.ToString();
            if (type == TransactionType.TDS_DEDUCTION)
            {
                // A TDS_DEDUCTION with action 1 is labelled TDS_REVERSAL.
                typeText = action == 1 ? "TDS_REVERSAL" : typeText;
            }
            // When a table id is present, the label is the raw type name plus #id, so the reversal
            // label shows only on rows without a table id.
            t.Find("Activity").GetComponent<Text>().text = rummyTableId != null ? type.ToString() + "   #" + rummyTableId : typeText;
            t.Find("Amount").GetComponent<Text>().text = UtilityScript.ConvertToAmountPre(amount);
            t.Find("Balance").GetComponent<Text>().text = UtilityScript.ConvertToAmountPre(balance);
        }
    }
}
