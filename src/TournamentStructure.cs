/*
 * Shows a tournament's structure screen. SetData stores the type and summary, and SetUI fills the
 * labels and join button and posts a request whose callback adds one row per round. The join
 * button's label and enabled state depend on the tournament type and on whether the start time has
 * passed. JoinNow hands the data to TournamentUiManager to join or withdraw. A registration
 * countdown runs in Update only when registration closes within a day.
 */
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class TournamentStructure : MonoBehaviour
{
    [SerializeField] private Text tournamentName;
    [SerializeField] private Text entryFee;
    [SerializeField] private Text seats;
    [SerializeField] private Text totalPrizeMoney;
    [SerializeField] private Text registrationTimer;
    [SerializeField] private Text Reglbl;
    [SerializeField] private Text regTimeDaytxt;
    [SerializeField] private Text TournamentStartEndlbl;
    [SerializeField] private Text tourTimeDaytxt;
    [SerializeField] private GameObject tsItemPrefab;
    [SerializeField] private Transform roundContainer;
    [SerializeField] private Button JoinNowBtn;
    private TournamentType tourType;
    private TournamentData tourData;
    private bool startTimer;
    private float totalTime;
    private int hours;
    private int minutes;
    private int seconds;
    private float timeSpeed = 1f;
    List<RoundData> roundDataList;

    private void GetTournamentStructureDetails()
    {
        var requestData = new RequestBody<int>(tourData.tournamentId);
        var parameters = new RequestParameters()
            .SetRequestKey(WebRequestKey.TournamentStructure)
            .SetRequestData(JsonConvert.SerializeObject(requestData))
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack(responseData =>
            {
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters(
                        responseData.errorMessage,
                        null, "Ok"));
                    return;
                }

                var json = JsonMapper.ToObject(responseData.response);
                Debug.Log("Tournament Structure:-" + responseData.response);
                if (json["data"] != null)
                {
                    // Declared outside the loop, so shading alternates across all rows: the first
                    // row is off, the second on, and so on.
                    bool showRowBackground = false;
                    // Each structure entry becomes one four-cell row, in the order received.
                    roundDataList = JsonConvert.DeserializeObject<List<RoundData>>(json["data"]["structure"]
                        .ToJson());
                    foreach (var structure in roundDataList)
                    {

                        var roundItem = Instantiate(tsItemPrefab, roundContainer);
                        var roundIndicator = roundItem.transform.Find("Round");
                        // All four cells of a row share that row's shading state.
                        roundIndicator.GetComponent<Image>().enabled = showRowBackground;
                        roundIndicator.GetComponentInChildren<Text>().text = structure.roundName;
                        var playerIndicator = roundItem.transform.Find("Players");
                        playerIndicator.GetComponent<Image>().enabled = showRowBackground;
                        playerIndicator.GetComponentInChildren<Text>().text = structure.tableAndPlayers;
                        var qualification = roundItem.transform.Find("Qualifications");
                        qualification.GetComponent<Image>().enabled = showRowBackground;
                        qualification.GetComponentInChildren<Text>().text = structure.qualifiers;
                        var deals = roundItem.transform.Find("Deals");
                        deals.GetComponent<Image>().enabled = showRowBackground;
                        deals.GetComponentInChildren<Text>().text = structure.deals;
                        showRowBackground = !showRowBackground;
                    }
                }
            });
        // The rows are added only when the callback runs, after SetUI has filled the labels.
        WebServices.instance.SendWebRequest(parameters);
    }

    /// <summary>
    /// Same countdown as the details screen but without the close-time prefix. Example: 59.5
    /// seconds left gives hours 0, minutes 0 and seconds 59, shown as 00H : 00M : 59S.
    /// </summary>
    private void Update()
    {
        if (startTimer)
        {
            totalTime -= Time.deltaTime * timeSpeed;
            hours = Mathf.FloorToInt(totalTime / 3600f) % 24;
            minutes = Mathf.FloorToInt(totalTime / 60f) % 60;
            seconds = Mathf.FloorToInt(totalTime % 60f);

            if (totalTime > 0)
            {
                registrationTimer.text =
                    string.Format("{0:00}H : {1:00}M : {2:00}S", hours, minutes, seconds);
            }
            else
            {
                registrationTimer.text = string.Format("{0:00}H : {1:00}M : {2:00}S", 0, 0, 0);
            }
        }
    }

    public void SetData(TournamentType _tourType, TournamentData _tourData)
    {
        tourType = _tourType;
        tourData = _tourData;
        SetUI();
    }

    private void SetUI()
    {
        GetTournamentStructureDetails();
        tournamentName.text = tourData.name;
        totalPrizeMoney.text = "₹ " + tourData.totalPrizeMoney;
        entryFee.text = "₹ " + tourData.entryFee;
        seats.text = tourData.joinedSpots + "<b>/" + tourData.totalSpots + "</b>";
        TournamentStartEndlbl.text = "Tournament Starts";
        tourTimeDaytxt.text = UtilityScript.GetUTCToLocalTime(tourData.tournamentStartDate).ToString("hh:mm tt dd MMM");
        // Converted from UTC like the text above, then compared with local now.
        var dateTime = UtilityScript.GetUTCToLocalTime(tourData.tournamentStartDate);
        System.TimeSpan tourTimeDifference = dateTime.Subtract(System.DateTime.Now);
        // Registered tournaments read TAKE SEAT once the start time is reached (GetTotalTime of
        // the difference at or below zero) and WITHDRAW before that. Every other type reads JOIN
        // NOW.
        JoinNowBtn.GetComponentInChildren<Text>().text = tourType == TournamentType.Registered
            ? UtilityScript.GetTotalTime(tourTimeDifference) <= 0
                ? "TAKE SEAT"
                : "WITHDRAW"
            : "JOIN NOW";
        if (tourType == TournamentType.ComingSoon)
        {
            Reglbl.text = "Registration Opens";
            regTimeDaytxt.text = UtilityScript.GetUTCToLocalTime(tourData.registerationStartDate)
                .ToString("hh:mm tt dd MMM");
            // A ComingSoon tournament cannot be joined yet, so the button is disabled, its label
            // tinted and the timer text hidden.
            JoinNowBtn.interactable = false;
            Color color;
            ColorUtility.TryParseHtmlString("#433B32", out color);
            JoinNowBtn.GetComponentInChildren<Text>().color = color;
            registrationTimer.enabled = false;
        }
        else if (tourType == TournamentType.Registered)
        {
            // Registered shows only the close date. startTimer stays false, so registrationTimer
            // keeps its prefab text.
            Reglbl.text = "Registration Closes";
            regTimeDaytxt.text = UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate)
                .ToString("hh:mm tt dd MMM");
        }
        else
        {
            var dateTimeReg = UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate);
            System.TimeSpan regTimeDifference = dateTimeReg.Subtract(System.DateTime.Now);
            Reglbl.text = "Registration Closes";
            regTimeDaytxt.text = UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate)
                .ToString("hh:mm tt dd MMM");
            // A close that is still ahead and less than a day away starts the countdown. Otherwise
            // the timer text is hidden and only the date shows.
            if (regTimeDifference.Days < 1 && regTimeDifference.TotalSeconds >= 0)
            {
                totalTime = UtilityScript.GetTotalTime(regTimeDifference);
                // A total of zero leaves startTimer false while the timer text stays visible.
                startTimer = totalTime > 0 ? true : false;
            }
            else
            {
                registrationTimer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Registered routes to withdraw, and every other type routes to join.
    /// </summary>
    public void JoinNow()
    {
        SoundController.PlaySound(SoundType.Click);
        if (tourType == TournamentType.Registered)
        {
            TournamentUiManager.Instance().OnWithdrawTournament(tourData);
        }
        else
        {
            TournamentUiManager.Instance().OnJoinTournament(tourData);
        }
    }

    public void CloseBtnClicked()
    {
        SoundController.PlaySound(SoundType.Click);
        Destroy(gameObject);
    }

    /// <summary>
    /// The field names match the keys of each structure entry. All values are text and are shown as
    /// received.
    /// </summary>
    public class RoundData
    {
        public string roundName;
        public string tableAndPlayers;
        public string qualifiers;
        public string deals;
    }
}
