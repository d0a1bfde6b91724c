/*
 * Maintains a Socket.IO connection to the cash-mode socket URL and passes each "onlinePlayers"
 * event to a single callback as a JSON string. The library's own reconnection is off. Disconnects,
 * errors and the loss signal from InternetCheckRoutine all lead to Reconnect, which starts at most
 * one WaitForReconnection coroutine, guarded by isReConnectRoutineRunning. Connect discards the
 * previous manager before building a new one. Start registers with InternetCheckRoutine.instance,
 * so that component must have run Awake first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.JSON;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

public class MainMenuSocketController : MonoBehaviour
{
    #region SocketController

    public static MainMenuSocketController instance;
    private SocketManager socketManager;
    /// <summary>
    /// Only one listener is kept; SetCallBack replaces any earlier one.
    /// </summary>
    private Action<string> callBackMethod;
    
    private bool isReConnectRoutineRunning;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Connect();
        InternetCheckRoutine.instance.Register(InternetConnectionLostRoutine);
    }

    public void SetCallBack(Action<string> callBack)
    {
        callBackMethod = callBack;
    }

    private void OnDestroy()
    {
        InternetCheckRoutine.instance.UnRegister(InternetConnectionLostRoutine);
        if (socketManager != null)
        {
            socketManager.Socket.Disconnect();
        }
    }

    private void InternetConnectionLostRoutine()
    {
        // Does nothing before the first Connect. Otherwise the old socket is closed before the
        // reconnect loop starts.
        if (socketManager != null)
        {
            socketManager.Close();
            Reconnect();
        }
    }
    
    private void Reconnect()
    {
        if (!isReConnectRoutineRunning)
        {
            StartCoroutine(WaitForReconnection());
        }
    }

    private IEnumerator WaitForReconnection()
    {
        isReConnectRoutineRunning = true;
        // The counter starts at 5 and is raised before the modulo test, so while the socket stays
        // closed the passes see 6, 7, 8, 9, 10. The first Connect happens on the fifth pass, about
        // 4 seconds in. After that it repeats every 5 passes, about 5 seconds, until the socket
        // reports open.
        int counter = 5;
        bool isConnected = false;
        while (!isConnected)
        {
            counter++;
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                isConnected = true;
                break;
            }
            else
            {
                if (counter % 5 == 0)
                {
                    Connect();
                }
            }
            yield return new WaitForSeconds(1);
        }

        isReConnectRoutineRunning = false;
    }

    private void Connect()
    {
        if (socketManager != null)
        {
            socketManager.Close();
        }

        socketManager = null;
        SocketOptions options = new SocketOptions();
        options.Timeout = new TimeSpan(0, 0, 4);  
        options.Reconnection = false;
        // With AutoConnect off, nothing connects until Open below, so every handler is attached
        // before the first connect attempt.
        options.AutoConnect = false;
        options.ReconnectionDelayMax = new TimeSpan(0, 0, 4);  
        socketManager = new SocketManager(GameConstants.Web.Get_Socket_URL(GameMode.Cash),options);
        socketManager.Socket.On(SocketIOEventTypes.Connect, OnServerConnect);
        socketManager.Socket.On(SocketIOEventTypes.Disconnect, OnServerDisconnect);
        socketManager.Socket.On("onlinePlayers", OnOnlinePlayers);
        socketManager.Socket.On(SocketIOEventTypes.Error, OnError);
        socketManager.Open();
    }

    private void OnOnlinePlayers(Socket socket, Packet packet, params object[] args)
    {
        // The whole args array is serialized, so the callback receives a JSON array wrapping the
        // server payload.
        string strJson = JsonMapper.ToJson(args);
        callBackMethod?.Invoke(strJson);
    }

    private void OnServerConnect(Socket socket, Packet packet, params object[] args)
    {
    }

    private void OnServerDisconnect(Socket socket, Packet packet, params object[] args)
    {
        Reconnect();
    }

    private void OnError(Socket socket, Packet packet, params object[] args)
    {
        string json = JsonConvert.SerializeObject(args);
        // A failed or timed-out connect reports an error, not a disconnect; both reconnect.
        Reconnect();
    }

    public void GetUpdatedOnlinePlayersCount()
    {
        if (socketManager != null && socketManager.Socket.IsOpen)
        {
            // Sends an empty object only while the socket is open; otherwise the request is
            // dropped silently. Any server reply on this event name arrives in OnOnlinePlayers.
            socketManager.Socket.Emit("onlinePlayers", Json.Decode("{}"));
        }
    }

    #endregion
}
