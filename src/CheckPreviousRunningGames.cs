/*
 * Checks whether a previous game can be resumed. It opens a Socket.IO connection for the stored
 * room's game mode and sends a userReconnect request once the socket connects. The reply decides
 * whether to leave the main menu and load the in-game scene. Either way, the helper object then
 * closes its socket and destroys itself. CheckIfGameRunnig must be called first, because Connect
 * reads the stored game data.
 */
using System.Collections;
using UnityEngine;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using static GameData;

public class CheckPreviousRunningGames : MonoBehaviour
{
    private SocketManager socketManager;
    /// <summary>
    /// Set only by the Connect socket callback. The retry coroutine checks it every three seconds.
    /// </summary>
    private bool isConnectedToSocket;
    private SerializableData gameData;

    public void CheckIfGameRunnig(SerializableData game)
    {
        gameData = game;
        // Connect runs at once and then again every three seconds until a connect event arrives.
        // Each retry replaces the previous SocketManager.
        StartCoroutine(WaitAndConnectSocket());
    }

    #region UNITY_CALLBACKS

    private void OnDestroy()
    {
        CloseConnection();
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// With an open socket, destruction waits three seconds after Close. Otherwise the object goes
    /// at once.
    /// </summary>
    private void DisconnectAndDestroy()
    {
        if (CloseConnection())
        {
            Destroy(this.gameObject, 3f);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private bool CloseConnection()
    {
        if (socketManager != null)
        {
            socketManager.Close();
            return true;
        }
        return false;
    }

    IEnumerator WaitAndConnectSocket()
    {
        while (!isConnectedToSocket)
        {
            Connect();
            yield return new WaitForSeconds(3f);
        }

        yield return new WaitForEndOfFrame();
    }

    private void Connect()
    {
        // Closes any earlier attempt so that only the newest manager keeps its handlers.
        if (socketManager != null)
        {
            socketManager.Close();
        }

        socketManager = null;

        socketManager = new SocketManager(GameConstants.Web.Get_Socket_URL(gameData.roomData.gameMode));
        socketManager.Socket.On(SocketIOEventTypes.Connect, OnServerConnect);
        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_RECONNECTED), OnReconnected);
        socketManager.Open();
    }

    private void OnServerConnect(Socket socket, Packet packet, params object[] args)
    {
        isConnectedToSocket = true;
        SendReconnectRequest();
    }

    private void SendReconnectRequest()
    {
        var passData = LitJson.JsonMapper.ToJson(new
        {
            userId = PlayerDataManager.GetPlayerData().userId,
            roomId = gameData._socketTableId
        });

        // Json.Decode turns the JSON string into object data for Emit, carrying the player id and
        // the stored socket table id.
        socketManager.Socket.Emit("userReconnect", BestHTTP.JSON.Json.Decode(passData));
    }

    private void OnReconnected(Socket socket, Packet packet, params object[] args)
    {
        // The whole argument array is serialized and searched for the text, so the phrase matches
        // anywhere in the payload.
        if (LitJson.JsonMapper.ToJson(args).Contains("Reconnect Success"))
        {
            OnRoomUpdated(true);
        }
        else
        {
            OnRoomUpdated(false);
        }
    }

    void OnRoomUpdated(bool isReconnected)
    {
        if (isReconnected && MainMenuController.instance != null)
        {
            MainMenuController.instance.DestroyScene();
            // A copy of the stored data, marked as reconnecting, is handed to the in-game scene.
            GameData.SerializableData gameDataModel = new GameData.SerializableData(gameData);
            gameDataModel.IsReconnecting = true;
            SceneManager.instance.LoadScene((int)GameConstants.ScreenName.Scenes.InGame, new GameData(gameDataModel));
        }
        DisconnectAndDestroy();
    }

    #endregion
}
