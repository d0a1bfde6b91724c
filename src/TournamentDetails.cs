/*
 * Shows one tournament's details popup. SetData stores the tournament type and summary. SetUI
 * fills the header labels from that summary and posts a detail request; the request's callback
 * builds the per-round prize rows. When a tournament is neither ComingSoon nor Registered and its
 * registration closes within a day, SetUI also arms a countdown that Update redraws every frame
 * into registrationStatus. OpenTournamentStructure passes the same type and data to the structure
 * screen, and CloseBtnClicked destroys the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentDetails : MonoBehaviour
{
    #region Variable Declaration
    [SerializeField] private Text tournamentName;
    [SerializeField] private Text tournamentId;
    [SerializeField] private Text totalPrizeMoney;
    [SerializeField] private Text registrationStatus;
    [SerializeField] private Text entryFee;
    [SerializeField] private Text seats;
    [SerializeField] private Text tournamentEndStartDate;
    [SerializeField] private GameObject roundPrefab;
    [SerializeField] private GameObject roundItemPrefab;
    [SerializeField] private GameObject gameRoundPrefab;
    [SerializeField] private Transform roundDetailContainer;
    [SerializeField] private Transform gameRoundContainer;
    private TournamentType tourType;
    private TournamentData tourData;
    /// <summary>
    /// Set only by SetUI. Once true it is never cleared, so Update keeps redrawing the label even
    /// after the countdown reaches zero.
    /// </summary>
    private bool startTimer;
    /// <summary>
    /// Remaining time, which Update treats as seconds. Each frame it drops by the frame time scaled
    /// by timeSpeed.
    /// </summary>
    private float totalTime;
    private int hours;
    private int minutes;
    private int seconds;
    private float timeSpeed = 1f;
    /// <summary>
    /// Bold local close time that is prefixed to every countdown frame.
    /// </summary>
    private string endDateStr;
    private List<PositionData> positionList;
    private List<RoundPrizes> roundPrizes;
    #endregion

    #region API Handling

    private void FetchTournamentDetail()
    {
        // The request body carries only the tournament id.
        var requestData = new RequestBody<int>(tourData.tournamentId);
        var parameters = new RequestParameters()
            .SetRequestKey(WebRequestKey.TournamentDetails)
            .SetRequestData(JsonConvert.SerializeObject(requestData))
            .SetMethodType(WebRequestMethod.Post)
            .SetCallBack(responseData =>
            {
                // On a server error the popup shows the message and builds no rows.
                if (!string.IsNullOrEmpty(responseData.errorMessage))
                {
                    MainMenuController.instance.ShowMessage(new MessageParameters(
                        responseData.errorMessage,
                        null, "Ok"));
                    return;
                }

                var json = JsonMapper.ToObject(responseData.response);
                Debug.Log("Tournament Details:-" + responseData.response);
                if (json["data"] != null)
                {
                    // positions holds one entry per prize position, each tagged with its round.
                    // roundPrizes holds one summary per round and drives the game-round strip.
                    positionList = JsonConvert.DeserializeObject<List<PositionData>>(json["data"]["positions"].ToJson());
                    roundPrizes = JsonConvert.DeserializeObject<List<RoundPrizes>>(json["data"]["roundPrizes"].ToJson());
                    // One section header is built per distinct round value found in positions,
                    // whether or not roundPrizes lists that round.
                    List<int> rounds = positionList.Select(o => o.round).Distinct().ToList();
                    // Each roundPrizes entry becomes one tile showing its round number and its
                    // prize count text as received.
                    for (int i = 0; i < roundPrizes.Count; i++)
                    {
                        var gameRound = Instantiate(gameRoundPrefab, gameRoundContainer);
                        gameRound.transform.Find("RoundImage/RoundNumber").GetComponent<Text>().text =
                            roundPrizes[i].round.ToString();
                        gameRound.transform.Find("Prize").GetComponent<Text>().text = roundPrizes[i].noOfPrizes;
                    }

                    // Every round rescans the full position list, so each section holds exactly
                    // the positions whose round matches, in list order. Example: positions with
                    // rounds 1, 1, 2 give a Round - 1 header with two rows, then a Round - 2
                    // header with one row.
                    foreach (int round in rounds)
                    {
                        // Restarted for each round, so the first row under every header has its
                        // background off, the second on, and so on.
                        bool showRowBackground = false;
                        var roundHeader = Instantiate(roundPrefab, roundDetailContainer);
                        roundHeader.transform.Find("Round").GetComponent<Text>().text = "Round - " + round;
                        foreach (var position in positionList)
                        {
                            if (position.round == round)
                            {
                                var roundItem = Instantiate(roundItemPrefab, roundDetailContainer);
                                roundItem.transform.Find("position").GetComponent<Text>().text = position.position;
                                roundItem.transform.Find("noOfPrizes").GetComponent<Text>().text = position.noOfPrizes;
                                // The 0.## format drops trailing zeros, so 200 shows as ₹200 and
                                // 12.5 as ₹12.5.
                                roundItem.transform.Find("prizeAmount").GetComponent<Text>().text =
                                    "₹" + (position.prizeAmount.ToString("0.##"));
                                roundItem.transform.GetComponent<Image>().enabled = showRowBackground;
                                showRowBackground = !showRowBackground;
                            }
                        }
                    }
                }
            });
        // The rows appear only when the callback runs. SetUI fills the header labels without
        // waiting for it.
        WebServices.instance.SendWebRequest(parameters);
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Only the countdown armed by SetUI is driven here. ComingSoon, Registered and closes more
    /// than a day away leave startTimer false.
    /// </summary>
    private void Update()
    {
        if (startTimer)
        {
            totalTime -= Time.deltaTime * timeSpeed;
            // Worked example: a totalTime of 5000 gives hours 1, minutes 83 % 60 = 23 and seconds
            // 20, shown as 01H : 23M : 20S. The % 24 never trims anything, because the timer is
            // only armed for less than a day.
            hours = Mathf.FloorToInt(totalTime / 3600f) % 24;
            minutes = Mathf.FloorToInt(totalTime / 60f) % 60;
            seconds = Mathf.FloorToInt(totalTime % 60f);
            if (totalTime > 0)
            {
                registrationStatus.text = endDateStr +
                                          string.Format("{0:00}H : {1:00}M : {2:00}S", hours, minutes, seconds);
            }
            else
            {
                // Once time runs out the label drops the close time and holds at all zeros.
                registrationStatus.text = string.Format("{0:00}H : {1:00}M : {2:00}S", 0, 0, 0);
            }
        }
    }

    #endregion

    #region Menu Button Methods

    /// <summary>
    /// Entry point for whoever opens the popup. Every other method relies on tourData having been
    /// set here first.
    /// </summary>
    public void SetData(TournamentType _tourType, TournamentData _tourData)
    {
        tourType = _tourType;
        tourData = _tourData;
        SetUI();
    }

    private void SetUI()
    {
        FetchTournamentDetail();
        tournamentName.text = tourData.name;
        tournamentId.text = tourData.tournamentId.ToString();
        totalPrizeMoney.text = "₹ " + tourData.totalPrizeMoney;
        entryFee.text = "₹" + tourData.entryFee;
        // The seat count renders as joined/total, with the total part bolded through rich text.
        seats.text = tourData.joinedSpots + "<b>/" + tourData.totalSpots + "</b>";
        // ComingSoon shows the opening time and Registered shows the closing time. Any other type
        // shows the closing time or a live countdown.
        if ( tourType == TournamentType.ComingSoon)
        {
            tournamentEndStartDate.text = "Registration Opens at ";
            registrationStatus.text =
                UtilityScript.GetUTCToLocalTime(tourData.registerationStartDate).ToString("hh:mm tt dd MMM");
        }
        else if (tourType == TournamentType.Registered)
        {
            tournamentEndStartDate.text = "Registration Closes at ";
            registrationStatus.text = UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate)
                .ToString("hh:mm tt dd MMM");
        }
        else
        {
            // Converted from UTC like the shown text, then compared with local DateTime.Now.
            var dateTime = UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate);
            System.TimeSpan difference = dateTime.Subtract(DateTime.Now);
            tournamentEndStartDate.text = "Registration Closes at ";
            endDateStr = "<b>" + UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate)
                                   .ToString("hh:mm tt ") +
                         "</b>";
            // The countdown runs only when the close is still ahead and less than a whole day
            // away. Example: 3 hours left starts the timer, while 2 days left or an already past
            // close shows the static date.
            if (difference.Days < 1 && difference.TotalSeconds >= 0)
            {
                totalTime = UtilityScript.GetTotalTime(difference);
                // A total of zero leaves the timer off, so registrationStatus keeps whatever text
                // it held before.
                startTimer = totalTime > 0 ? true : false;
            }
            else
            {
                registrationStatus.text = UtilityScript.GetUTCToLocalTime(tourData.registerationCloseDate)
                    .ToString("hh:mm tt dd MMM");
            }
        }
    }

    public void OpenTournamentStructure()
    {
        SoundController.PlaySound(SoundType.Click);
        // The structure screen is parented to the enclosing LobbyUIManager rather than to this
        // popup, so destroying this popup does not remove it.
        var parent = GetComponentInParent<LobbyUIManager>().transform;
        var tournamentStructure =
            Instantiate(PrefabsContainer.Prefabs.mainMenu.ChildPrefab.tournamentStructure, parent);
        tournamentStructure.GetComponent<TournamentStructure>().SetData(tourType, tourData);
    }

    public void CloseBtnClicked()
    {
        SoundController.PlaySound(SoundType.Click);
        Destroy(gameObject);
    }

    /// <summary>
    /// The field names match the keys of each positions entry, which is how Newtonsoft fills them.
    /// </summary>
    public class PositionData
    {
        public string position;
        public int round;
        public double prizeAmount;
        public string noOfPrizes;
    }

    /// <summary>
    /// Matches one roundPrizes entry. noOfPrizes is text and is shown exactly as received.
    /// </summary>
    public class RoundPrizes
    {
        public int round;
        public string noOfPrizes;
    }

    #endregion
}
