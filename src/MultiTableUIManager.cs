/*
 * Shows a strip of small tiles, one for each running game table, refreshed every second.
 * UpdateDetails first matches GameManager's games to tiles by socket table id, updating the tiles
 * it finds and adding missing ones. It then removes tiles whose table is no longer listed. The
 * strip is visible only when there is more than one tile. Clicking a tile switches GameManager to
 * that table and refreshes at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiTableUIManager : MonoBehaviour
{
    [SerializeField] private GameInstance _gameInstances;
    [SerializeField] private Transform container;

    /// <summary>
    /// Holds one tile's UI references and the GameData it mirrors. The GameObject constructor finds
    /// children by path, so the tile prefab must contain TimerMask/Bar, CountDown/Text,
    /// NameBg/Text, HideImage and CountDown.
    /// </summary>
    [System.Serializable]
    public class Game
    {
        public Image bg;
        public Image timerBar;
        public Text countDownText;
        public Text gameName;
        public GameObject hideImage,countDownBg;

        public GameData gameData;

        public void UpdateDetails()
        {
            // A table that is not visible gets a transparent background with the hide image shown
            // over it.
            bg.color = gameData.isTableVisible ? bg.color.ChangeAlpha(1) : bg.color.ChangeAlpha(0);
            hideImage.SetActive(!gameData.isTableVisible);

            gameName.text = gameData.roomData.GetRoomName();
            // The countdown shows only when both the current and the max count are positive. The
            // fill is their ratio; for example, 5 of 20 gives 0.25.
            if(gameData.countDown != null && gameData.countDown.currentCountDown > 0 && gameData.countDown.maxCountDown > 0)
            {
                countDownBg.SetActive(true);
                timerBar.fillAmount = (float)gameData.countDown.currentCountDown / (float)gameData.countDown.maxCountDown;
                countDownText.text = gameData.countDown.currentCountDown.ToString();
            }
            else
            {
                countDownBg.SetActive(false);
                timerBar.fillAmount = 0;
            }
        }

        public Game(GameObject runningGameObject, GameData data)
        {
            bg = runningGameObject.GetComponent<Image>();
            timerBar = runningGameObject.transform.Find("TimerMask/Bar").GetComponent<Image>();
            countDownText = runningGameObject.transform.Find("CountDown/Text").GetComponent<Text>();
            gameName = runningGameObject.transform.Find("NameBg/Text").GetComponent<Text>();
            hideImage = runningGameObject.transform.Find("HideImage").gameObject;
            countDownBg = runningGameObject.transform.Find("CountDown").gameObject;
            gameData = data;
        }

        public Game()
        {
        }
    }
    [SerializeField] private List<Game> runnigGames = new List<Game>();

    void Start()
    {
        // First refresh after 0.1 seconds, then once every second.
        InvokeRepeating(nameof(UpdateDetails), .1f, 1);
    }

    public void UpdateDetails()
    {
        container.gameObject.SetActive(runnigGames.Count > 1);
        var allGames = GameManager.instance.GetAllGames();
        for (var i = 0; i < allGames.Count; i++)
        {
            bool isGameFound = false;
            for (int j = 0; j < runnigGames.Count; j++)
            {
                // Tiles without game data are destroyed and removed; j is decremented so the tile
                // that shifts into this index is not skipped.
                if(runnigGames[j].gameData == null)
                {
                    if (runnigGames[j].bg != null)
                    {
                        Destroy(runnigGames[j].bg.gameObject);
                    }

                    runnigGames.RemoveAt(j);
                    j--;
                    continue;
                }

                if (runnigGames[j].gameData.GetSocketTableId()== allGames[i].GetSocketTableId())
                {
                    isGameFound = true;
                    runnigGames[j].UpdateDetails();
                }
            }
            // No tile matched this table id, so a new tile is created for it.
            if (!isGameFound)
            {
                AddGame(allGames[i]);
            }
        }

        for (int i = 0; i < runnigGames.Count; i++)
        {
            var isGameFound = false;
            // The second pass drops tiles whose table id is empty or missing from allGames. Tiles
            // without a background object are kept.
            if (runnigGames[i].gameData != null && !string.IsNullOrEmpty(runnigGames[i].gameData.GetSocketTableId()))
            {
                for (var j = 0; j < allGames.Count; j++)
                {
                    if (allGames[j].GetSocketTableId() == runnigGames[i].gameData.GetSocketTableId())
                    {
                        isGameFound = true;
                        break;
                    }
                }
            }
            if (!isGameFound && runnigGames[i].bg != null)
            {
                Destroy(runnigGames[i].bg.gameObject);
                runnigGames.RemoveAt(i);
                i--;
            }
        }
        container.gameObject.SetActive(runnigGames.Count > 1);
    }

    public void AddGame(GameData gameData)
    {
        var runningGameObject = Instantiate(PrefabsContainer.Prefabs.inGame.ChildPrefab.runningGames, container);
        var game = new Game(runningGameObject, gameData);
        
        game.UpdateDetails();
        runnigGames.Add(game);
        // The id is captured as a string now, so the click targets this table even if the tile's
        // GameData changes later.
        var tableId = gameData.GetSocketTableId();
        runningGameObject.GetComponent<Button>().onClick.AddListener(()=> OnClickOnGame(tableId) );
        container.gameObject.SetActive(runnigGames.Count > 1);
    }
    public void OnClickOnGame(string tableId)
    {
        GameManager.instance.SwitchTable(tableId);
        UpdateDetails();
    }
}
