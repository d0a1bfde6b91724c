/*
 * A single tournament card in the lobby. SetUI fills the texts, the seat slider, the ribbon banner
 * and the join button from a TournamentData and its tournament type, converting the UTC date
 * strings to local time. For registered tournaments that have not started, SetUI also sets a
 * countdown that Update runs down, switching the button label to TAKE SEAT at zero. Button clicks
 * go to whatever action AddListner was last given. Tapping the card's detail opens a detail panel
 * under the lobby while the start time has not passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tournament : MonoBehaviour
{
    [SerializeField] private Text tournamentName, totalPrizeMoney, registrationStatus, entryFee, seats, tournamentStartDate;
    [SerializeField] private Slider slider;
    [SerializeField] private Button JoinButton;
    [SerializeField] private Image leftBanner;

    private float timeSpeed = 1;
    private TournamentType tournamentType;
    private TournamentData tourData;
    private bool startTimer;
    private float totalTime;
    /// <summary>
    /// These fields are declared without being read or written here.
    /// </summary>
    private int hours, minutes, seconds;

    public void SetUI(TournamentData tournamentData, TournamentType tourType)
    {
        tournamentType = tourType;
        tourData = tournamentData;
        tournamentName.text = tournamentData.name;
        // Prizes of 10000 or more get group separators: 25000 shows as "25,000" in a culture that
        // uses commas, while 9999 shows as "9999".
        var prizeText = (tournamentData.totalPrizeMoney >= 10000) ? tournamentData.totalPrizeMoney.ToString("#,##0") : tournamentData.totalPrizeMoney.ToString();
        totalPrizeMoney.text = "<color=#FFB416>₹</color>" + prizeText;
        entryFee.text = "Entry: <b><color=#FFB416>₹</color>" + tournamentData.entryFee + "</b>";
        seats.text = "Seats: " + tournamentData.joinedSpots + "<b>/" + tournamentData.totalSpots + "</b>";
        // The slider shows the fraction of seats taken; 30 joined of 50 gives 0.6.
        slider.value = (float)tournamentData.joinedSpots / tournamentData.totalSpots;
        // The label and the countdown below both convert from UTC; the countdown compares the local
        // time with DateTime.Now.
        tournamentStartDate.text = "Starts: " + UtilityScript.GetUTCToLocalTime(tournamentData.tournamentStartDate).ToString("hh:mm tt - dd MMM");
        System.DateTime startTime = UtilityScript.GetUTCToLocalTime(tourData.tournamentStartDate);
        System.TimeSpan diff = startTime.Subtract(System.DateTime.Now);
        // Registered tournaments show TAKE SEAT once the start time has passed and WITHDRAW before
        // it. Every other type shows JOIN NOW, which the WAITLIST check below can replace.
        JoinButton.GetComponentInChildren<Text>().text = (tourType == TournamentType.Registered) ? (UtilityScript.GetTotalTime(diff) <= 0 ? "TAKE SEAT" : "WITHDRAW") : "JOIN NOW";

        // A null ribbon URL hides the banner. Otherwise the banner stays as it is until the image
        // callback arrives and enables it with the loaded sprite.
        if (tourData.ribbonUrl != null)
        {
            GameManager.instance.LoadImage(tourData.ribbonUrl, "ribbonURL", (sprite) =>
            {
                leftBanner.sprite = sprite;
                leftBanner.enabled = true;
            });

        }
        else
        {
            leftBanner.enabled = false;
        }
        // Coming-soon cards show when registration opens and get a grey, non-clickable button.
        // Every other type shows when registration closes and gets a clickable button.
        if (tourType == TournamentType.ComingSoon)
        {
            registrationStatus.text = "Registration Opens at <color=#DEC89C>" + UtilityScript.GetUTCToLocalTime(tournamentData.registerationStartDate).ToString("hh:mm tt dd MMM") + "</color>";
            Color color;
            ColorUtility.TryParseHtmlString("#8A8585", out color);
            JoinButton.GetComponentInChildren<Text>().color = color;
            JoinButton.GetComponent<Image>().color = color;
            JoinButton.interactable = false;

        }
        else
        {
            registrationStatus.text = "Registration Closes at <color=#DEC89C>" + UtilityScript.GetUTCToLocalTime(tournamentData.registerationCloseDate).ToString("hh:mm tt dd MMM") + "</color>";
            JoinButton.interactable = true;
            // A full tournament that is open for registration offers WAITLIST instead of JOIN NOW.
            if (tourType == TournamentType.RegistrationOpen && tournamentData.joinedSpots == tournamentData.totalSpots)
            {
                JoinButton.GetComponentInChildren<Text>().text = "WAITLIST";
            }
            if (tourType == TournamentType.Registered)
            {
                System.DateTime countdownStartTime = UtilityScript.GetUTCToLocalTime(tourData.tournamentStartDate);
                System.TimeSpan countdownDiff = countdownStartTime.Subtract(System.DateTime.Now);
                totalTime = UtilityScript.GetTotalTime(countdownDiff);
                // The countdown runs only when the start is still ahead. Otherwise the label set
                // above already reads TAKE SEAT.
                startTimer = (totalTime > 0) ? true : false;
            }
        }
    }

    private void Update()
    {
        if (startTimer)
        {
            // timeSpeed scales the countdown; at 1 it drops by one unit per second of frame time.
            // startTimer stays true after zero, so the label is set again on each later frame.
            totalTime -= Time.deltaTime * timeSpeed;
            if (totalTime <= 0)
            {
                JoinButton.GetComponentInChildren<Text>().text = "TAKE SEAT";
            }
        }
    }

    public void AddListner(System.Action method)
    {
        if (JoinButton)
        {
            // Clearing first means a card that is set up again holds only the latest action. A
            // null action makes the click do nothing.
            JoinButton.onClick.RemoveAllListeners();
            JoinButton.onClick.AddListener(() => method?.Invoke());
        }
    }

    public void OnTourDetilClicked()
    {
        System.DateTime startTime = UtilityScript.GetUTCToLocalTime(tourData.tournamentStartDate);
        System.TimeSpan diff = startTime.Subtract(System.DateTime.Now);
        // The detail panel opens only while the start time has not passed; later taps do nothing.
        if (UtilityScript.GetTotalTime(diff) >= 0)
        {
            SoundController.PlaySound(SoundType.Click);
            Transform trans = GetComponentInParent<LobbyUIManager>().transform;
            // The panel is parented to the enclosing LobbyUIManager and then given this card's
            // type and data.
            Instantiate(PrefabsContainer.Prefabs.mainMenu.ChildPrefab.tournamentDetail, trans).GetComponent<TournamentDetails>().SetData(tournamentType, tourData);
        }

    }
}
