/*
 * Drives the in-game add-room screen, a lobby variant opened during a game. It fills its room list
 * from the add-room prefab. When a room is chosen, it checks the cash balance, reports the join to
 * analytics and loads the in-game scene with a new GameData. It then closes itself through the
 * same path as the back button, which has the in-game UI manager destroy the AddGame screen.
 */
using System.Collections.Generic;
using UnityEngine;


public class AddGameUiManager : LobbyUIManager
{
    /// <summary>
    /// Loads the add-room prefab details first, then lets the base lobby start run.
    /// </summary>
    private void Start()
    {
        UpdateDetails(PrefabsContainer.Prefabs.inGame.ChildPrefab.addRoom, true);

        base.Start();
    }

    public override void OnClickOnBack()
    {
        SoundController.PlaySound(SoundType.Click);
        GetInstance().InGame.inGameUiManager.DestroyScreen(GameConstants.ScreenName.InGame.AddGame);
    }

    public override void OnClickOnRoom(RoomData roomData)
    {
        // The selected mode is written into the room first, so the cash check, the event names and
        // the GameData below all read the same mode.
        roomData.gameMode = GetSelectedMode();
        bool isInsufficientBalance = false;

        // In cash mode the join is blocked when the amount already invested in running games
        // exceeds the total balance. The message offers an ADD CASH button that opens the main
        // menu's add-cash screen, and nothing else happens on this path.
        if (GetSelectedMode() == GameMode.Cash && GameManager.instance.GetTotalAmountInvestedInGame() > PlayerDataManager.GetPlayerData().GetTotalBalance())
        {
            isInsufficientBalance = true;
            SoundController.PlaySound(SoundType.Click);
            GetInstance().InGame.inGameUiManager.ShowMessage(new MessageParameters("Recharge your wallet now to play.", () => {
                MainMenuController.instance.LoadScreen(GameConstants.ScreenName.MainMenu.AddCash, null);
            }, "ADD CASH"));
            return;
        }

        GameManager.instance.HideAllGames();

        GameData gameData = new GameData(roomData);

        // Defaults to the points name; only cash rooms pick a per-type name, and the name is used
        // only by the cash-only event further down.
        string eventName = "Points_Cash_Game_Initiated";

        if (roomData.gameMode == GameMode.Cash)
        {
            if (roomData.type == GameType.Point)
            {
                eventName = "Points_Cash_Game_Initiated";
            }
            else if (roomData.type == GameType.Deal)
            {
                eventName = "Deal_Cash_Game_Initiated";
            }
            else if (roomData.type == GameType.Pool)
            {
                eventName = "Pool_Cash_Game_Initiated";
            }
        }

        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("userId", PlayerDataManager.GetPlayerData().userId);
        eventValues.Add("userName", PlayerDataManager.GetPlayerData().userName);
        // Both the mode and type values append gameOrpoint after a space.
        eventValues.Add("mode", roomData.gameMode.ToString() + " " + roomData.gameOrpoint.ToString());
        eventValues.Add("type", roomData.type.ToString() + " " + roomData.gameOrpoint.ToString());
        eventValues.Add("entry", UtilityScript.GetRound(roomData.entryFee) + "");
        eventValues.Add("players", roomData.players.ToString() + "");

        AppsFlyerIntegration.instance.LogEvent("Table_Join", eventValues);
       
        if (roomData.gameMode == GameMode.Cash)
        {
            Dictionary<string, string> eventValuesCleverTap = new Dictionary<string, string>();
            eventValuesCleverTap.Add("Identity", PlayerDataManager.GetPlayerData().userId);
            eventValuesCleverTap.Add("Name", PlayerDataManager.GetPlayerData().userName);
            eventValuesCleverTap.Add("Max_Players", roomData.players.ToString());
            eventValuesCleverTap.Add("Point_Value", roomData.GetPointOrEntry().ToString());
            eventValuesCleverTap.Add("Min_Entry", roomData.GetEntryAmount().ToString());
            eventValuesCleverTap.Add("Play_Not_Initiated", isInsufficientBalance ? "Insufficient_balance" : "false");
            eventValuesCleverTap.Add("Added_Game", "Yes");

            CleverTapUnity.SharedInstance.LogEvent(eventName, eventValuesCleverTap);
        }


        // The scene is loaded with the new GameData before this screen is destroyed through
        // OnClickOnBack, which also plays the click sound.
        SceneManager.instance.LoadScene((int)GameConstants.ScreenName.Scenes.InGame, gameData);
        OnClickOnBack();
    }
}
