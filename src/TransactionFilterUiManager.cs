/*
 * Builds and runs a transaction filter panel. Start creates one checkable row per TransactionType
 * name and two rows per AmountFilterType name, one set for amount and one for final amount. A
 * row's checked state lives only in its mark sprite, compared against static sprites that Start
 * assigns before any row is built. Click handlers keep ALL exclusive with the other types and keep
 * each amount group single-choice, with at most one group sorting at a time. Submit gathers the
 * marked rows and the chosen dates into TransactionFilterParameters, passes them to the callback
 * set by SetCallBackMethod and hides the panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TransactionFilterUiManager : MonoBehaviour
{
    #region Internal Class

    /// <summary>
    /// One transaction-type row. The static sprites are shared by all rows and must be set before a
    /// row is built or toggled.
    /// </summary>
    [Serializable]
    public class TransactionFilterUI
    {
        public static Sprite activeMarkSprite;
        public static Sprite deactiveMarkSprite;

        public Image checkMarkImage;
        public TransactionType transactionType;
        /// <summary>
        /// Set by the ALL row's constructor. OnClickOnTransactionFilter uses it to mark or unmark
        /// ALL when any other row is clicked.
        /// </summary>
        public static TransactionFilterUI allTransactionObject;

        private Action<TransactionFilterUI> callBackMethod;

        public bool IsActive()
        {
            // A row counts as marked when its image shows the active sprite; there is no separate
            // flag.
            return checkMarkImage != null && checkMarkImage.sprite == activeMarkSprite;
        }

        public void ToggleMark(bool isActivate)
        {
            if (checkMarkImage != null)
            {
                checkMarkImage.sprite = isActivate ? activeMarkSprite : deactiveMarkSprite;
            }
        }

        public void OnClickOnUI()
        {
            // Toggles the mark before calling back, so the callback sees the new state.
            ToggleMark(!IsActive());
            callBackMethod?.Invoke(this);
        }

        public TransactionFilterUI(GameObject element, string filterName, Action<TransactionFilterUI> m_callBackMethod)
        {
            callBackMethod = m_callBackMethod;
            // The names come from Enum.GetNames, so parsing succeeds. A failed parse would leave
            // the value at ALL.
            Enum.TryParse(filterName, out transactionType);
            // The element must have children named Mark and Text, and a Button on its root.
            checkMarkImage = element.transform.Find("Mark").GetComponent<Image>();
            // The label drops _TABLE, so RUMMY_TABLE_JOIN shows as RUMMY_JOIN and
            // CASUAL_GAME_JOIN_TABLE as CASUAL_GAME_JOIN.
            element.transform.Find("Text").GetComponent<Text>().text = filterName.Replace("_TABLE", "");

            // ALL starts marked and every other type starts unmarked.
            if (transactionType == TransactionType.ALL)
            {
                checkMarkImage.sprite = activeMarkSprite;
                allTransactionObject = this;
            }
            else
            {
                checkMarkImage.sprite = deactiveMarkSprite;
            }

            element.GetComponent<Button>().onClick.AddListener(OnClickOnUI);
        }

        public TransactionFilterUI()
        {
        }
    }

    [Serializable]
    public enum AmountFilterType
    {
        No_Filter,
        Ascending,
        Descending
    }

    /// <summary>
    /// One row of an amount group. Unlike the type rows it doesn't toggle itself; its callback sets
    /// every mark in the group.
    /// </summary>
    [Serializable]
    public class AmountFilterUI
    {
        public static Sprite activeMarkSprite;
        public static Sprite deactiveMarkSprite;

        public Image checkMarkImage;
        public AmountFilterType filterType;
        private Action<AmountFilterUI> callBackMethod;

        public bool IsActive()
        {
            return checkMarkImage != null && checkMarkImage.sprite == activeMarkSprite;
        }

        public void ToggleMark(bool isActivate)
        {
            if (checkMarkImage != null)
            {
                checkMarkImage.sprite = isActivate ? activeMarkSprite : deactiveMarkSprite;
            }
        }

        public void OnClickOnUI()
        {
            callBackMethod?.Invoke(this);
        }

        public AmountFilterUI(GameObject element, string m_filterType, Action<AmountFilterUI> m_callBackMethod)
        {
            callBackMethod = m_callBackMethod;
            checkMarkImage = element.transform.Find("Mark").GetComponent<Image>();
            element.transform.Find("Text").GetComponent<Text>().text = m_filterType;
            Enum.TryParse(m_filterType, out filterType);

            // No_Filter starts marked, so each group opens with no sort chosen.
            if (filterType == AmountFilterType.No_Filter)
            {
                checkMarkImage.sprite = activeMarkSprite;
            }
            else
            {
                checkMarkImage.sprite = deactiveMarkSprite;
            }

            element.GetComponent<Button>().onClick.AddListener(OnClickOnUI);
        }

        public AmountFilterUI()
        {
        }
    }

    /// <summary>
    /// Later names carry explicit values with gaps. Enum.GetNames orders names by value, so
    /// TL_BOARD_WIN (28) is listed right after TDS_DEDUCTION (27), and WITHDRAW_CANCELLED (30)
    /// comes before RUMMY_TABLE_JOIN (31).
    /// </summary>
    [Serializable]
    public enum TransactionType
    {
        ALL,
        DEPOSIT,
        WITHDRAWAL,
        CREATE,
        ACCEPT,
        WIN,
        LOSE,
        REFUND,
        BONUS,
        EXPIRED,
        ABANDONED,
        CANCELLED,
        OTHER,
        REVERSAL,
        TRANSFER,
        SIGNUP_BONUS,
        REFER_BONUS,
        DEPOSIT_BONUS,
        AFFLBONUS,
        ACTBONUS,
        OTHER_BONUS,
        SKIP,
        DRAW,
        CONTEST_JOINED,
        CONTEST_WON,
        CONTEST_CANCELED,
        CONTEST_ABANDONED,
        TDS_DEDUCTION,
        RUMMY_TABLE_JOIN = 31,
        RUMMY_TABLE_WIN = 32,
        RUMMY_TABLE_REFUND = 33,
        RUMMY_TABLE_RISK_REFUND = 34,
        RUMMY_TABLE_TDS = 35,
        WITHDRAW_CANCELLED = 30,
        TL_BOARD_WIN = 28,
        INSTANT_WITHDRAWAL = 39,
        INSTANT_WITHDRAWAL_CANCELLED = 40,
        CASUAL_GAME_JOIN_TABLE = 41,
        CASUAL_GAME_WIN_TABLE = 42,
        CASUAL_GAME_REFUND_TABLE = 43,
        CASUAL_GAME_DRAW_TABLE = 44,
        CASUAL_GAME_DEPOSIT_GIFT = 48,
        CASUAL_GAME_BONUS_GIFT = 49,
        CASUAL_GAME_WINNING_GIFT = 50,
        RUMMY_BONUS = 51,
        TDS_AMOUNT_REFUND = 52,
        TOURNAMENT_JOINED = 61,
        WITHDRAWN_FROM_TOURNAMENT = 62,
        TOURNAMENT_CANCELLED = 63,
        TOURNAMENT_WON = 64,
        GST_CASHBACK = 66,
    }
    #endregion

    /// <summary>
    /// Start fills this list with one entry per TransactionType name.
    /// </summary>
    [SerializeField] List<TransactionFilterUI> transactionsFilterUI = new List<TransactionFilterUI>();
    List<AmountFilterUI> amountFilterUI = new List<AmountFilterUI>();
    /// <summary>
    /// Mirrors amountFilterUI for the final-amount group and is built from the same names.
    /// </summary>
    List<AmountFilterUI> finalAmountFilterUI = new List<AmountFilterUI>();

    public GameObject filterScreen;
    public Sprite selectedMark;
    public Sprite unselectedMark;
    public Transform transactionsContainer;
    public Transform amountContainer;
    public Transform finalAmountContainer;
    public GameObject filterElementPrefab;
    public Text startDateText;
    public Text endDateText;

    /// <summary>
    /// Receives the gathered filter on submit; it is set through SetCallBackMethod.
    /// </summary>
    private Action<TransactionFilterParameters> callBackMethod;

    /// <summary>
    /// The filter result passed to the callback. A new instance defaults to the seven days up to
    /// now, with no types and no sort.
    /// </summary>
    [Serializable]
    public class TransactionFilterParameters
    {
        public List<TransactionType> transactionType;
        public AmountFilterType amountFilterType;
        public AmountFilterType finalAmountFilterType;
        public DateTime startDate;
        public DateTime endDate;

        public TransactionFilterParameters()
        {
            endDate = DateTime.Now;
            startDate = endDate.AddDays(-7);
            transactionType = new List<TransactionType>();
            amountFilterType = AmountFilterType.No_Filter;
            finalAmountFilterType = AmountFilterType.No_Filter;
        }
    }

    void Start()
    {
        // Setting the properties also writes the date labels, so both text fields must be
        // assigned.
        EndDate = DateTime.Now;
        StartDate = EndDate.AddDays(-7);

        // The sprites are set before the rows are built, since the constructors mark rows with
        // them.
        TransactionFilterUI.activeMarkSprite = selectedMark;
        TransactionFilterUI.deactiveMarkSprite = unselectedMark;

        AmountFilterUI.activeMarkSprite = selectedMark;
        AmountFilterUI.deactiveMarkSprite = unselectedMark;

        // Removes whatever rows the containers already hold before adding fresh ones.
        DestroyAllChild(transactionsContainer);
        DestroyAllChild(amountContainer);
        DestroyAllChild(finalAmountContainer);

        string[] enumDeclarations = Enum.GetNames(typeof(TransactionType));

        for (int i = 0; i < enumDeclarations.Length; i++)
        {
            GameObject element = Instantiate(filterElementPrefab, transactionsContainer);
            transactionsFilterUI.Add(new TransactionFilterUI(element, enumDeclarations[i], OnClickOnTransactionFilter));
        }

        enumDeclarations = Enum.GetNames(typeof(AmountFilterType));

        for (int i = 0; i < enumDeclarations.Length; i++)
        {
            // Each name gets a row in both groups, so the two groups list the same choices in the
            // same order.
            GameObject amountElement = Instantiate(filterElementPrefab, amountContainer);
            GameObject finalAmountElement = Instantiate(filterElementPrefab, finalAmountContainer);
            amountFilterUI.Add(new AmountFilterUI(amountElement, enumDeclarations[i], OnClickOnAmountFilter));
            finalAmountFilterUI.Add(new AmountFilterUI(finalAmountElement, enumDeclarations[i], OnClickOnFinalAmountFilter));
        }
    }

    public void ShowFilters()
    {
        filterScreen.SetActive(true);
    }

    public void CloseFilters()
    {
        filterScreen.SetActive(false);
    }

    /// <summary>
    /// Setting either date also refreshes its label as day, short month and year.
    /// </summary>
    public DateTime StartDate
    {
        get
        {
            return _startDate;
        }
        set
        {
            _startDate = value;
            startDateText.text = _startDate.ToString("dd MMM, yyyy");
        }
    }

    public DateTime EndDate
    {
        get
        {
            return _endDate;
        }
        set
        {
            _endDate = value;
            endDateText.text = _endDate.ToString("dd MMM, yyyy");
        }
    }

    GameObject calenderObject;
    DateTime _startDate;
    DateTime _endDate;

    /// <summary>
    /// Returns whether a calendar reference was held and passed to Destroy.
    /// </summary>
    public bool DestroyCalenderObject()
    {
        if (calenderObject != null)
        {
            Destroy(calenderObject);
            return true;
        }
        return false;
    }

    public void OnClickOnTransactionFilter(TransactionFilterUI m_transactionFilter)
    {
        int i;
        // Clicking ALL clears every mark and marks ALL again, so ALL can't be unmarked by clicking
        // it.
        if (m_transactionFilter.transactionType == TransactionType.ALL)
        {
            for (i = 0; i < transactionsFilterUI.Count; i++)
            {
                transactionsFilterUI[i].ToggleMark(false);
            }
            m_transactionFilter.ToggleMark(true);
        }
        else
        {
            // The clicked row has already toggled itself. This checks whether every type other
            // than ALL is now marked.
            bool areAllTypesActive = true;

            for (i = 0; i < transactionsFilterUI.Count; i++)
            {
                if (transactionsFilterUI[i].transactionType != TransactionType.ALL)
                {
                    if (!transactionsFilterUI[i].IsActive())
                    {
                        areAllTypesActive = false;
                        break;
                    }
                }
            }

            // Marking the last unmarked type collapses the selection back to ALL alone. Unmarking
            // the only marked type leaves no row marked at all.
            if (areAllTypesActive)
            {
                for (i = 0; i < transactionsFilterUI.Count; i++)
                {
                    transactionsFilterUI[i].ToggleMark(false);
                }
            }

            TransactionFilterUI.allTransactionObject.ToggleMark(areAllTypesActive);
        }
    }

    public void OnClickOnAmountFilter(AmountFilterUI m_amountFilter)
    {
        int i;

        for (i = 0; i < amountFilterUI.Count; i++)
        {
            amountFilterUI[i].ToggleMark(false);
        }
        m_amountFilter.ToggleMark(true);

        // Choosing a sort here resets the final-amount group to No_Filter, so at most one group
        // sorts. For example, picking Ascending here marks No_Filter there.
        if (m_amountFilter.filterType != AmountFilterType.No_Filter)
        {
            for (i = 0; i < finalAmountFilterUI.Count; i++)
            {
                finalAmountFilterUI[i].ToggleMark(finalAmountFilterUI[i].filterType == AmountFilterType.No_Filter);
            }
        }

    }

    public void OnClickOnFinalAmountFilter(AmountFilterUI m_amountFilter)
    {
        int i;

        for (i = 0; i < finalAmountFilterUI.Count; i++)
        {
            finalAmountFilterUI[i].ToggleMark(false);
        }
        m_amountFilter.ToggleMark(true);

        // The same rule applies in the other direction: a sort in the final-amount group resets
        // the amount group to No_Filter.
        if (m_amountFilter.filterType != AmountFilterType.No_Filter)
        {
            for (i = 0; i < amountFilterUI.Count; i++)
            {
                amountFilterUI[i].ToggleMark(amountFilterUI[i].filterType == AmountFilterType.No_Filter);
            }
        }

    }

    public void SetCallBackMethod(Action<TransactionFilterParameters> callBack)
    {
        callBackMethod = callBack;
    }

    public void OnClickOnSubmit()
    {
        int i;

        TransactionFilterParameters transactionFilterParameters = new TransactionFilterParameters();

        // Every marked type is added, so with ALL marked alone the list holds just ALL.
        for (i = 0; i < transactionsFilterUI.Count; i++)
        {
            if (transactionsFilterUI[i].IsActive())
            {
                transactionFilterParameters.transactionType.Add(transactionsFilterUI[i].transactionType);
            }
        }

        // Each group is single-choice, so one row is marked. If none were, the No_Filter default
        // would stay.
        for (i = 0; i < amountFilterUI.Count; i++)
        {
            if (amountFilterUI[i].IsActive())
            {
                transactionFilterParameters.amountFilterType = amountFilterUI[i].filterType;
            }
        }

        for (i = 0; i < finalAmountFilterUI.Count; i++)
        {
            if (finalAmountFilterUI[i].IsActive())
            {
                transactionFilterParameters.finalAmountFilterType = finalAmountFilterUI[i].filterType;
            }
        }

        transactionFilterParameters.startDate = StartDate;
        transactionFilterParameters.endDate = EndDate;

        // The panel closes even when no callback was set.
        callBackMethod?.Invoke(transactionFilterParameters);
        CloseFilters();
    }

    public void OnClickOnDate(bool isSelectFromDate)
    {
        // Only one calendar is open at a time, because the previous one is destroyed first.
        DestroyCalenderObject();

        if (isSelectFromDate)
        {
            // The start pick passes EndDate to the calendar, and the end pick passes DateTime.Now
            // and StartDate. Either result is applied only when the calendar reports success.
            calenderObject = GameManager.instance.ShowCalender(transform, EndDate, (selectedDate, isSucess) =>
           {
               if (isSucess)
               {
                   OnDateSelected(selectedDate, isSelectFromDate);
               }
           });
        }
        else
        {
            calenderObject = GameManager.instance.ShowCalender(transform, DateTime.Now, (selectedDate, isSucess) =>
           {
               if (isSucess)
               {
                   OnDateSelected(selectedDate, isSelectFromDate);
               }
           }, StartDate);
        }
    }

    void OnDateSelected(DateTime? date, bool isSelectFromDate)
    {
        // A null date is ignored and leaves the current date in place.
        if (!date.HasValue)
            return;

        if (isSelectFromDate)
            StartDate = date.Value;
        else
            EndDate = date.Value;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount and the indices stay the same
    /// during the loop and every child is removed.
    /// </summary>
    void DestroyAllChild(Transform container)
    {
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }
}
