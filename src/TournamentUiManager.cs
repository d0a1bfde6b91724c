/*
 * Shows tournaments under three tabs: coming soon, registration open and registered. A tab click
 * highlights that tab and asks the server for its list. The response is cached, the three header
 * counters are set and the rows are rebuilt through the saved entry-fee filter. The `_type` field
 * is shared by the request callback, the row builder, the listener choice and the counter update,
 * so each of them follows the tab last requested. Rows on the open tab start a join, with checks
 * for balance, full spots and confirmation. Rows on the registered tab start a withdraw or take a
 * seat. After a successful join or withdraw the wallet is refreshed and another tab is reloaded.
 * Filters only re-slice the cached list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using LitJson;
using System.Linq;
 
public class TournamentUiManager : ClickListner
{
    /// <summary>
    /// Cache of the last accepted list for the current tab, which the filters read from.
    /// `ClearContainer` empties it before a new response replaces it.
    /// </summary>
    List<TournamentData> tournamentDataList = new List<TournamentData>();
    /// <summary>
    /// Set on every `Awake`, so it points at the most recently woken manager.
    /// </summary>
    private static TournamentUiManager instance;
    /// <summary>
    /// Index 0 is coming soon, 1 is registration open and 2 is registered, the same as `selectors`.
    /// Both loops below assume each array has at least three entries.
    /// </summary>
    public GameObject[] highlighters;
    public GameObject[] selectors;
    /// <summary>
    /// Parent of the instantiated rows. It is emptied before every rebuild, because
    /// `ShowTournament` only adds rows.
    /// </summary>
    public Transform container;
    public GameObject tourPrefab;
    public GameObject noTournamentTxt;

    /// <summary>
    /// Server totals from the last accepted response. Filtering overwrites only the label of the
    /// current tab, never this object.
    /// </summary>
    TournamentCounters tournamentCounters;

    /// <summary>
    /// This holds the tab last requested. A list response for any other tab comes too late and is
    /// dropped, so the rows, labels and listeners are always those of the tab now open.
    /// </summary>
    TournamentType _type;

    /// <summary>
    /// Calls `Init` at once, so the coming-soon request goes out when the object wakes.
    /// </summary>
    void Awake()
    {
        instance = this;
        Init();
    }

    /// <summary>
    /// Both branches give the same result: the stored instance, or null before any `Awake` has run.
    /// </summary>
    public static TournamentUiManager Instance()
    {
        if (instance != null)
        {
            return instance;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Puts the screen on the coming-soon tab and sends its request. The empty-list text is then
    /// set to the coming-soon message and hidden. A later empty response shows it again.
    /// </summary>
    void Init()
    {
        SoundController.PlaySound(SoundType.Click);
        // Switches every tab off first so that only index 0 stays lit afterwards.
        for (int i = 0; i < 3; i++)
        {
            highlighters[i].SetActive(false);
            selectors[i].SetActive(false);
        }

        highlighters[0].SetActive(true);
        selectors[0].SetActive(true);
        RequeatForTournament(TournamentType.ComingSoon);

        noTournamentTxt.GetComponent<Text>().text = GameConstants.tournamentMasterData.tournamentComSoonListMsg;
        noTournamentTxt.SetActive(false);
    }


	/// <summary>
	/// `_type` is set before sending, so a response for a tab asked for earlier fails the `type ==
	/// _type` check and is ignored. The request carries the user id and the enum value as an int.
	/// </summary>
	public void RequeatForTournament(TournamentType type)
	{
        _type = type;
        TournamentRequestData requestData = new TournamentRequestData(PlayerDataManager.GetPlayerData().userId, (int)type);
        // Without a downloaded token no request is sent and nothing retries here. Rows and
        // counters stay as they were.
        if (WebServices.instance.IsTokenDownloaded())
        {
            WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.Tournaments).SetRequestData(JsonConvert.SerializeObject(requestData)).SetMethodType(WebRequestMethod.Post).SetCallBack(responseData =>
            {
                // A response with an error message, or for a tab no longer open, is dropped without
                // any popup, and the previous list remains.
                if(string.IsNullOrEmpty(responseData.errorMessage) && type == _type)
                {
                    // Parsed with LitJson, then the `tournaments` and `tournamentCounters` parts
                    // are written back to JSON and deserialized with Newtonsoft. If `data` is null
                    // the old rows and cache remain.
                    JsonData data = JsonMapper.ToObject(responseData.response);
                    if(data["data"] != null)
                    {
                        // Clears the old cache and rows before assigning the new list, so rows
                        // from the previous tab never mix with the new ones.
                        ClearContainer();
                        tournamentDataList = JsonConvert.DeserializeObject<List<TournamentData>>(data["data"]["tournaments"].ToJson());
                        tournamentCounters = JsonConvert.DeserializeObject<TournamentCounters>(data["data"]["tournamentCounters"].ToJson());
                        // The three labels get the server totals here. For a non-empty list the
                        // filter step below then overwrites the current tab's label with the
                        // filtered count.
                        transform.Find("Head/TournamentDetail/ComingSoon/ImageCount/Counttxt").GetComponent<UnityEngine.UI.Text>().text = tournamentCounters.comingSoonCount.ToString();
                        transform.Find("Head/TournamentDetail/RegistrationOpen/ImageCount/Counttxt").GetComponent<UnityEngine.UI.Text>().text = tournamentCounters.registerationOpenCount.ToString();
                        transform.Find("Head/TournamentDetail/Registered/ImageCount/Counttxt").GetComponent<UnityEngine.UI.Text>().text = tournamentCounters.registeredCount.ToString();
                        if (tournamentDataList.Count > 0)
                        {
                            // Re-applies the stored filter instead of drawing rows directly. That
                            // filter call plays a second click sound.
                            FilterApplyButtonClicked(TournamentFilterScreen.LoadFilter());
                        }
                        else
                        {
                            // With an empty list the text is chosen by the open tab. A `_type`
                            // outside these three keeps the previous text.
                            if(_type == TournamentType.ComingSoon)
                            {
                                noTournamentTxt.GetComponent<Text>().text = GameConstants.tournamentMasterData.tournamentComSoonListMsg;
                            }
                            else if (_type == TournamentType.Registered)
                            {
                                noTournamentTxt.GetComponent<Text>().text = GameConstants.tournamentMasterData.tournamentRegisteredListMsg;
                            }
                            else if (_type == TournamentType.RegistrationOpen)
                            {
                                noTournamentTxt.GetComponent<Text>().text = GameConstants.tournamentMasterData.tournamentRegOpenListMsg;
                            }
                            noTournamentTxt.SetActive(true);
                        }
                    }
                }
            }));
        }
    }

    /// <summary>
    /// Also called in code after a join or withdraw to switch tabs. An event other than the three
    /// tabs leaves every tab switched off and sends nothing.
    /// </summary>
    public override void OnClickOnButton(ClickEvents clickEvents)
	{
        SoundController.PlaySound(SoundType.Click);
        for (int i=0;i<3;i++)
		{
            highlighters[i].SetActive(false);
            selectors[i].SetActive(false);
        }

        if (clickEvents == ClickEvents.ComingSoon)
        {
            highlighters[0].SetActive(true);
            selectors[0].SetActive(true);
            RequeatForTournament(TournamentType.ComingSoon);
        }
        else if (clickEvents == ClickEvents.RegistrationOpen)
        {
            highlighters[1].SetActive(true);
            selectors[1].SetActive(true);
            RequeatForTournament(TournamentType.RegistrationOpen);
        }
        else if (clickEvents == ClickEvents.Registered)
        {
            highlighters[2].SetActive(true);
            selectors[2].SetActive(true);
            RequeatForTournament(TournamentType.Registered);
        }
    }

    /// <summary>
    /// Sorts a copy by `sortOrder` ascending, keeping the input order for equal values, then adds
    /// one row per item without clearing first. Coming-soon rows get no click listener.
    /// </summary>
    void ShowTournament(List<TournamentData> _filteredList)
	{
        _filteredList = _filteredList.OrderBy(o => o.sortOrder).ToList();
        if (_filteredList.Count > 0)
        {
            noTournamentTxt.SetActive(false);
            int count = _filteredList.Count;
            for (int i = 0; i < count; i++)
            {
                // A fresh local on each pass, so each listener captures its own row's data rather
                // than the last item.
                TournamentData tourData = _filteredList[i];
                Tournament tour = Instantiate(tourPrefab, container.transform).GetComponent<Tournament>();
                tour.SetUI(tourData, _type);
                if (_type == TournamentType.Registered)
                {                    
                    tour.AddListner(() =>
                    {
                        OnWithdrawTournament(tourData);
                    }
                    );
                }
                else if (_type == TournamentType.RegistrationOpen)
                {
                    tour.AddListner(() =>
                    {
                        OnJoinTournament(tourData);
                    }
                    );
                }
            }
        }
        else
        {
            noTournamentTxt.SetActive(true);
        }
	}

    /// <summary>
    /// Runs three stages in order, each returning early: a balance check, a full-spots check that
    /// offers the waitlist, and finally the join confirmation.
    /// </summary>
    public void OnJoinTournament(TournamentData tourData)
    {
        Debug.Log("OnJoinTournament....");
        SoundController.PlaySound(SoundType.Click);
        // Only a fee strictly above the total balance is refused. A fee of 50 with a balance of 50
        // goes on to the next check.
        if(tourData.entryFee > PlayerDataManager.GetPlayerData().GetTotalBalance())
        {
            MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(GameConstants.tournamentMasterData.unsufficientFundMessage, null, () =>
                                {
                                    AddCashParameters addCashParameters = new AddCashParameters();
                                    addCashParameters.comingFromScreen = GameConstants.ScreenName.MainMenu.Lobby;
                                    MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.AddCash, addCashParameters);
                                }, null, "ADD CASH", "No"));
            return;
        }
        // Only an exact match counts as full. A `joinedSpots` of 9 with 10 total spots goes to the
        // join dialog.
        if (tourData.joinedSpots == tourData.totalSpots)
        {
            MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(tourData.name, GameConstants.tournamentMasterData.waitList, ()=>
            {
                // Reuses the join payload under the `Waitlist` key. Unlike the join below, no
                // loading screen is shown while this request runs.
                TournamentJoin tourWaitList = new TournamentJoin(PlayerDataManager.GetPlayerData().userId, PlayerDataManager.GetPlayerData().userName, tourData.tournamentId);
                WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.Waitlist).SetRequestData(JsonConvert.SerializeObject(tourWaitList)).SetMethodType(WebRequestMethod.Post).SetCallBack(responseData =>
                {
                    if (!string.IsNullOrEmpty(responseData.errorMessage))
                    {
                        MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(responseData.errorMessage, null, null, null, "Yes", "No"));
                        return;
                    }

                    JsonData data = JsonMapper.ToObject(responseData.response);
                    Debug.Log("Tournament :-" + responseData.response);
                    // On Ok the wallet is refetched and the registered tab is opened, which resets
                    // `_type` and reloads that list.
                    MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(() =>
                    {
                                    MainMenuController.instance.FetchWalletDetail();
                                    OnClickOnButton(ClickEvents.Registered);
                    }
                    , GameConstants.tournamentMasterData.joinedWaitList, "Message", "Ok"));
                }));
                

            }, null, "Yes", "No"));
            return;
        }

        // The cash line shows the entry fee. The reward-points line is a fixed string for every
        // tournament.
        MainMenuController.instance.ShowTournamentMessage(TournamentMessageParameters.JoinTournament(tourData.name, GameConstants.tournamentMasterData.joinTournament,
                                    "CASH: " + tourData.entryFee.ToString(), "Reward Points: 10,000 RPs", () =>
                                    {
                                        TournamentJoin tourJoin = new TournamentJoin(PlayerDataManager.GetPlayerData().userId, PlayerDataManager.GetPlayerData().userName, tourData.tournamentId);

                                        // Shown before the request and hidden first thing in the
                                        // callback, so it clears on both success and error.
                                        MainMenuController.instance.ShowLoadingScreen(true);
                                        WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.TournamentJoin).SetRequestData(JsonConvert.SerializeObject(tourJoin)).SetMethodType(WebRequestMethod.Post).SetCallBack(responseData =>
                                        {
                                            MainMenuController.instance.ShowLoadingScreen(false);
                                            if (!string.IsNullOrEmpty(responseData.errorMessage))
                                            {                                                
                                                MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(responseData.errorMessage, null, null, null, "Yes", "No"));
                                                return;
                                            }

                                            JsonData data = JsonMapper.ToObject(responseData.response);
                                            Debug.Log("Tournament :-" + responseData.response);
                                            MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(() =>
                                            {
                                                MainMenuController.instance.FetchWalletDetail();
                                                OnClickOnButton(ClickEvents.Registered);
                                            }
                                            , data["message"].ToString(), "Message", "Ok"));
                                        }));
                                    }, 
                                    null, "Yes", "No"));
    }

    /// <summary>
    /// Withdrawing sends the registration id, not the tournament id. After success the
    /// registration-open tab is reloaded.
    /// </summary>
    public void OnWithdrawTournament(TournamentData tourData)
    {
        Debug.Log("OnWithdrawTournament....");
        // The UTC start string is parsed in the device culture, converted to local time and compared
        // with local time. Once the remaining time is zero or less, the click takes a seat instead of
        // withdrawing. For a start of 10:00 and a current time of 10:05, the subtraction is minus
        // five minutes.
        if(UtilityScript.GetTotalTime(UtilityScript.GetUTCToLocalTime(tourData.tournamentStartDate).Subtract(DateTime.Now))<=0)
        {
            // Takes a seat with the tournament id as a string, and shows no withdraw dialog.
            LobbyUIManager.instance.TournamentTakeSeat(tourData.tournamentId.ToString());
            return;
        }
        MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters("Withdraw Tournament", GameConstants.tournamentMasterData.withdrawTournament, () =>
        {

            Debug.Log("User clicked button");
            TournamentWithdrawRequestData tourWithdrawRequestData = new TournamentWithdrawRequestData(PlayerDataManager.GetPlayerData().userId, tourData.registerationId);

            MainMenuController.instance.ShowLoadingScreen(true);
            WebServices.instance.SendWebRequest(new RequestParameters().SetRequestKey(WebRequestKey.TournamentWithdraw).SetRequestData(JsonConvert.SerializeObject(tourWithdrawRequestData)).SetMethodType(WebRequestMethod.Post).SetCallBack(responseData =>
            {
                MainMenuController.instance.ShowLoadingScreen(false);
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(responseData.errorMessage, null, null, null, "Yes", "No"));
                    return;
                }

                JsonData data = JsonMapper.ToObject(responseData.response);
                Debug.Log("Tournament :-" + responseData.response);
                // On Ok the wallet is refetched and the registration-open tab is opened, where the
                // tournament can be joined again.
                MainMenuController.instance.ShowTournamentMessage(new TournamentMessageParameters(() =>
                {
                                        MainMenuController.instance.FetchWalletDetail();
                                        OnClickOnButton(ClickEvents.RegistrationOpen);
                }
                , data["message"].ToString(), "Message", "Ok"));
            }));
        }, null, "Yes", "No"));
    }

    /// <summary>
    /// Used only when a fresh response arrives. The filters empty just the rows and keep the cache.
    /// </summary>
    void ClearContainer()
    {
        tournamentDataList.Clear();
        UtilityScript.EmptyContainer(container);
    }

    #region Filter

    /// <summary>
    /// Opens the filter screen under the parent `LobbyUIManager`, so one must exist on this object
    /// or above it. Its apply button feeds `FilterApplyButtonClicked`.
    /// </summary>
    public void OnFilterButton()
    {
        SoundController.PlaySound(SoundType.Click);
        Transform parent = GetComponentInParent<LobbyUIManager>().transform;

        Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.TournamentFilter, parent).GetComponent<TournamentFilterScreen>().AddListnerApplyBtn((FilterData filterData) => { FilterApplyButtonClicked(filterData); });
    }

    /// <summary>
    /// Filters work only on the cached list of the current tab and send no request. The bands are
    /// Free at 0, Small at 0 to 15, Medium above 15 and below 100, and High at 100 and above.
    /// </summary>
    public void FilterApplyButtonClicked(FilterData filterData)
    {
        SoundController.PlaySound(SoundType.Click);

        // Each branch empties the rows, rebuilds them from a slice of the cache and updates the
        // current tab's counter. A fee of 0 matches both Free and Small, 15 matches Small, 15.5
        // matches Medium and 100 matches High. A filter value not listed here changes nothing.
        if (filterData.entryFeeFilter == EntryFeeFilterType.Free)
        {
            List<TournamentData> list = tournamentDataList.Where(o => o.entryFee == 0).ToList();

            UtilityScript.EmptyContainer(container);
            ShowTournament(list);
            UpdateCountAfterFilter(list);
        }
        else if (filterData.entryFeeFilter == EntryFeeFilterType.High)
        {
            List<TournamentData> list = tournamentDataList.Where(o => o.entryFee >= 100).ToList();

            UtilityScript.EmptyContainer(container);
            ShowTournament(list);
            UpdateCountAfterFilter(list);
        }
        else if (filterData.entryFeeFilter == EntryFeeFilterType.Medium)
        {
            List<TournamentData> list = tournamentDataList.Where(o => o.entryFee > 15 && o.entryFee < 100).ToList();

            UtilityScript.EmptyContainer(container);
            ShowTournament(list);
            UpdateCountAfterFilter(list);
        }
        else if (filterData.entryFeeFilter == EntryFeeFilterType.Small)
        {
            List<TournamentData> list = tournamentDataList.Where(o => o.entryFee >= 0 && o.entryFee <= 15).ToList();

            UtilityScript.EmptyContainer(container);
            ShowTournament(list);
            UpdateCountAfterFilter(list);
        }
        else if (filterData.entryFeeFilter == EntryFeeFilterType.ALL || filterData.entryFeeFilter == EntryFeeFilterType.No)
        {
            // Passes the cache itself. `ShowTournament` sorts into a new list, so the cache order
            // is left unchanged.
            List<TournamentData> list = tournamentDataList;

            UtilityScript.EmptyContainer(container);
            ShowTournament(list);
            UpdateCountAfterFilter(list);
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name. Only the open tab's label changes, and the
    /// other two keep server totals. If the server reports 8 open tournaments and Free leaves 3,
    /// the registration-open label shows 3.
    /// </summary>
    public void UpdateCountAfterFilter(List<TournamentData> tournamentDataList)
    {
        if (_type == TournamentType.ComingSoon)
        {
            transform.Find("Head/TournamentDetail/ComingSoon/ImageCount/Counttxt").GetComponent<UnityEngine.UI.Text>().text = tournamentDataList.Count().ToString();
        }
        else if (_type == TournamentType.RegistrationOpen)
        {
            transform.Find("Head/TournamentDetail/RegistrationOpen/ImageCount/Counttxt").GetComponent<UnityEngine.UI.Text>().text = tournamentDataList.Count().ToString();
        }
        else if (_type == TournamentType.Registered)
        {
            transform.Find("Head/TournamentDetail/Registered/ImageCount/Counttxt").GetComponent<UnityEngine.UI.Text>().text = tournamentDataList.Count().ToString();
        }
    }
    
    #endregion
}
