/*
 * Lets the player pick an entry-fee bracket and a prize type, holding the choice in a FilterData
 * that is persisted in PlayerPrefs. Start restores the saved filter into the toggles and then
 * wires listeners that update filterData as the toggles change. Nothing is saved until Apply,
 * which writes to PlayerPrefs and then passes filterData to the callback registered through
 * AddListnerApplyBtn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentFilterScreen : MonoBehaviour
{
    [SerializeField] private ToggleGroup tgEntryFee;
    [SerializeField] private Toggle tfree, tMedium, tSmall, tHigh;
    [SerializeField] private ToggleGroup tgPrizes;
    [SerializeField] private Toggle tCash;
    [SerializeField] private Button resetBtn;
    [SerializeField] private Button applyBtn;
    [SerializeField] private Button closeBtn;

    private FilterData filterData = new FilterData();
    public Action<FilterData> action;

    private void Start()
    {
        // The toggles are set before their listeners are added, so restoring them does not rewrite
        // filterData.
        filterData = LoadFilter();
        tfree.isOn = filterData.entryFeeFilter == EntryFeeFilterType.Free;
        tMedium.isOn = filterData.entryFeeFilter == EntryFeeFilterType.Medium;
        tSmall.isOn = filterData.entryFeeFilter == EntryFeeFilterType.Small;
        tHigh.isOn = filterData.entryFeeFilter == EntryFeeFilterType.High;
        tCash.isOn = filterData.prizesFilter == PrizesFilterType.Cash;
        // The bool is ignored: whichever toggle raises the event sets its own bracket, whether it
        // was turned on or off.
        tfree.onValueChanged.AddListener((bool a) => { OnToggleValueChanged(tfree); });
        tMedium.onValueChanged.AddListener((bool a) => { OnToggleValueChanged(tMedium); });
        tSmall.onValueChanged.AddListener((bool a) => { OnToggleValueChanged(tSmall); });
        tHigh.onValueChanged.AddListener((bool a) => { OnToggleValueChanged(tHigh); });
        tCash.onValueChanged.AddListener((bool a) => { OnTogglePrizeValueChanged(tCash); });

        // Clears listeners added at runtime before adding Apply, so each click runs Apply once.
        // Listeners set in the Inspector are not removed by this call.
        applyBtn.onClick.RemoveAllListeners();
        applyBtn.onClick.AddListener(() => { ApplyBtnClicked(); });
    }

    private void OnToggleValueChanged(Toggle toggle)
    {
        if (toggle == tfree)
            filterData.entryFeeFilter = EntryFeeFilterType.Free;
        else if (toggle == tMedium)
            filterData.entryFeeFilter = EntryFeeFilterType.Medium;
        else if (toggle == tSmall)
            filterData.entryFeeFilter = EntryFeeFilterType.Small;
        else if (toggle == tHigh)
            filterData.entryFeeFilter = EntryFeeFilterType.High;
        else
            filterData.entryFeeFilter = EntryFeeFilterType.No;
    }

    private void OnTogglePrizeValueChanged(Toggle toggle)
    {
        if (toggle == tCash)
            filterData.prizesFilter = PrizesFilterType.Cash;
    }

    public void ResetBtnClicked()
    {
        SoundController.PlaySound(SoundType.Click);
        // Passing true sends notifications, so the entry-fee listeners fire here. That is why the
        // bracket is set to No only after this call.
        tgEntryFee.SetAllTogglesOff(true);
        tCash.isOn = true;
        filterData.entryFeeFilter = EntryFeeFilterType.No;
        filterData.prizesFilter = PrizesFilterType.Cash;
    }

    /// <summary>
    /// Replaces any previous callback rather than adding to it.
    /// </summary>
    public void AddListnerApplyBtn(Action<FilterData> method)
    {
        action = method;
    }

    public void ApplyBtnClicked()
    {
        // Saving first means the stored filter matches what the callback receives.
        SaveFilter();
        action?.Invoke(filterData);
    }

    public void CloseBtnClicked()
    {
        SoundController.PlaySound(SoundType.Click);
        Destroy(gameObject);
    }

    public FilterData GetFilterData()
    {
        return filterData;
    }

    private void SaveFilter()
    {
        PlayerPrefs.SetInt("EntryFeeFilter", (int) filterData.entryFeeFilter);
        PlayerPrefs.SetInt("PrizesFilter", (int) filterData.prizesFilter);
    }

    /// <summary>
    /// Static, so callers can read the saved filter without creating this screen. A key that was
    /// never saved reads as 0 and is cast to the enum as that value.
    /// </summary>
    public static FilterData LoadFilter()
    {
        FilterData filterData = new FilterData();
        filterData.entryFeeFilter = (EntryFeeFilterType) PlayerPrefs.GetInt("EntryFeeFilter");
        filterData.prizesFilter = (PrizesFilterType) PlayerPrefs.GetInt("PrizesFilter");
        return filterData;
    }
}

public class FilterData
{
    public EntryFeeFilterType entryFeeFilter;
    public PrizesFilterType prizesFilter;
}
