/*
 * The tournament round intro screen is filled from a socket payload: a JSON array whose first
 * element holds the round name, deal details, qualifiers, prize count and start timer.
 * SetGameStartText shows the seconds left and, at one second or less, asks the in-game UI manager
 * to destroy this screen by its int screen id. Awake keeps the latest instance in a static field
 * so other code can reach it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentStartScreen : MonoBehaviour
{
    public static TournamentStartScreen instance;
    [SerializeField] private Text roundNametxt, dealToPlaytxt, qualifierstxt, prizestxt, gameStarttxt;

    private void Awake()
    {
        instance = this;
    }

    public void Initialize(string socketData)
    {
        // Only element 0 of the array is read; any missing key fails here before the texts are
        // set.
        var jsonData = LitJson.JsonMapper.ToObject(socketData);
        roundNametxt.text = jsonData[0]["roundName"].ToString();
        dealToPlaytxt.text = jsonData[0]["currentRoundDeails"].ToString();
        qualifierstxt.text = jsonData[0]["qualifier"].ToString();
        prizestxt.text = jsonData[0]["noOfPrizes"].ToString();
        gameStarttxt.text = "Game will start in ~" + jsonData[0]["gameStartTimer"].ToString() + " seconds.";
        // int.Parse throws when the timer text is not a plain integer. The label set just above is
        // written again by this call.
        SetGameStartText(int.Parse(jsonData[0]["gameStartTimer"].ToString()));
    }

    public void SetGameStartText(int startTime)
    {
        gameStarttxt.text = "Game will start in ~" + startTime + " seconds.";
        // At 1 or below, the label shows 0 and the screen is closed through the in-game UI
        // manager.
        if (startTime <= 1)
        {
            gameStarttxt.text = "Game will start in 0 seconds.";

            InGameManager.Instance._gameInstances.InGame.inGameUiManager.DestroyScreen((int)GameConstants.ScreenName.InGame.TournamentStartScreen);
        }
    }
}
