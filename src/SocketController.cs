/*
 * Maintains the Socket.IO connection for an in-game table. It opens the socket, turns the
 * subscribed connection and game events into queued JSON text, and hands queued items to the
 * in-game manager one at a time on a fixed timer. Lost connections, app resume and disconnect
 * events during active play set the shared socket state to ReConnecting. They then start a
 * coroutine that keeps reconnecting for up to 30 seconds before offering a retry prompt. Init must
 * run first, since every path reads the game instance it stores. No socket work starts unless
 * GameManager.TutorialState is zero or below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;
using Newtonsoft.Json;

using LitJson;

public class SocketController : MonoBehaviour
{
    /// <summary>
    /// Rebuilt on every Connect and null until the first one. Every reader checks it for null,
    /// because Init may skip connecting.
    /// </summary>
    private SocketManager socketManager;

    private GameInstance _gameInstances;

    /// <summary>
    /// Shown in the Inspector through SerializeField. Only Game_Running, InitializingCards and
    /// WaitingForOpponent count as active play, and those states gate every automatic reconnect.
    /// </summary>
    [SerializeField]
    private SocketState _socketState;

    /// <summary>
    /// Interval in seconds between queue reads, so at most five responses are handed on per second.
    /// For example, a burst of 10 events takes about two seconds to deliver.
    /// </summary>
    private const float SOCKET_RESPONSE_READ_DELAY = 0.2f;
    /// <summary>
    /// Events in arrival order. The socket handlers fill it and HandleSocketResponse drains it from
    /// the front, with no size limit.
    /// </summary>
    private List<SocketResponse> socketResponse = new List<SocketResponse>();
    /// <summary>
    /// Captured once in Init. Connect reads the mode again from the game data rather than from this
    /// field.
    /// </summary>
    private GameMode _gameMode;

    private void Start ()
    {
        // The connection-loss callback is registered only when TutorialState is zero or below,
        // which is the same check Init uses.
        if(GameManager.TutorialState <= 0)
        {
            InternetCheckRoutine.instance.Register(InternetConnectionLostRoutine);
        }
    }

    private void OnDestroy()
    {
        // Closes the socket and stops the queue timer, then removes the connection-loss callback.
        DisconnectSocket();
        InternetCheckRoutine.instance.UnRegister(InternetConnectionLostRoutine);
    }

    public void Init(GameInstance gameInstances)
    {
        _gameInstances = gameInstances;
        // Reads room data through the game instance, so its in-game manager must already hold game
        // data when Init is called.
        _gameMode = _gameInstances.InGame.inGameManager.GetGameData().roomData.gameMode;
        if(GameManager.TutorialState <= 0)
        {
            // The initial state only labels the attempt; both branches connect the same way.
            if(_gameInstances.InGame.inGameManager.GetGameData().IsReconnecting)
            {
                SetSocketState(SocketState.ReConnecting);
            }else
            {
                SetSocketState(SocketState.Connecting);
            }

            // Without a SceneManager no connection is opened here, but the watchdog coroutine
            // below still connects after its first three-second wait.
            if (SceneManager.instance != null)
            {
                Connect();
            }
            StartCoroutine(WaitUntillConnectionEstablished());
        }

    }

    IEnumerator WaitUntillConnectionEstablished()
    {
        // The first check waits three seconds so the Connect above has time to open before it is
        // replaced.
        yield return new WaitForSeconds(3f);

        // Each pass shows "Connecting..." and builds a fresh manager, since Connect closes the
        // previous one. The loop ends only once a socket reports open, so it keeps retrying every
        // three seconds for as long as the server cannot be reached.
        while (socketManager == null || !socketManager.Socket.IsOpen)
        {
            _gameInstances.InGame.inGameUiManager.GetTableText().SetText("Connecting...");
            Connect();  
            yield return new WaitForSeconds(3.0f);
        }
    }

    private void InternetConnectionLostRoutine()
    {
        // Reacts only during active play; in any other state a lost connection is left alone.
        if (GetSocketState() == SocketState.Game_Running || GetSocketState() == SocketState.InitializingCards || GetSocketState() == SocketState.WaitingForOpponent)
        {
            
            SetSocketState(SocketState.ReConnecting);

            if (socketManager != null)
            {
                // Closing first makes the reconnect loop see a closed socket and connect again,
                // instead of stopping at once on an open flag.
                socketManager.Close();
                Reconnect();
            }

        }
    }



    private void OnApplicationPause(bool pause)
    {
        Debug.Log("Enter in OnPause is Paused = " + pause);
        // Only resuming (pause is false) is handled. The socket is closed and rebuilt exactly as
        // for a lost connection.
        if (!pause)
        {
            if (GetSocketState() == SocketState.Game_Running || GetSocketState() == SocketState.InitializingCards || GetSocketState() == SocketState.WaitingForOpponent)
                {
                    SetSocketState(SocketState.ReConnecting);
                    if (socketManager != null)
                    {
                        socketManager.Close();
                        Reconnect();
                    }
                }
        }
    }

    private void Reconnect()
    {
        // The flag stops a second reconnect loop from starting while one runs, for example when a
        // disconnect event arrives after a connection-loss callback.
        if(!isReConnectRoutineRunning)
            StartCoroutine(WaitForReconnection());
    }

    /// <summary>
    /// Set when WaitForReconnection starts and cleared one frame after it finishes.
    /// </summary>
    bool isReConnectRoutineRunning = false;

    IEnumerator WaitForReconnection()
    {
        // Marks the running game as reconnecting before the loading screen covers the table.
        _gameInstances.InGame.inGameManager.Flags().IsReconnectingWhileGameIsRunning = true;

        _gameInstances.InGame.inGameUiManager.LoadScreen(GameConstants.ScreenName.InGame.Loading, "Connecting...");

        isReConnectRoutineRunning = true;

        int maxWaitingTimeInSeconds = 30;
        int maxWaitingTimeToConnect = 5;
        // Polls once per second for up to 30 seconds and calls Connect every fifth second, at i =
        // 0, 5, 10, 15, 20 and 25. That makes six attempts, each with about five seconds before it
        // is replaced.
        for (int i = 0; i < maxWaitingTimeInSeconds; i++)
        {
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                break;
            }
            if (i % maxWaitingTimeToConnect == 0)
            {
                Connect();
            }
            yield return new WaitForSeconds(1f);
        }

        // If the socket is still closed after the loop, a prompt appears. Retry restarts this
        // routine directly and Cancel does nothing, which leaves the state at ReConnecting.
        if (socketManager == null || (!socketManager.Socket.IsOpen))
        {
            if (_gameMode == GameMode.Tournament)
            {
                _gameInstances.InGame.inGameUiManager.ShowMessage(new MessageParameters("Unable to connect Please check your internet connection and retry", () =>
                 {
                     StartCoroutine(WaitForReconnection());
                 },
                 () =>
                 {
                 }
                 , "Retry", "Cancel"));

            }else
            {
                _gameInstances.InGame.inGameUiManager.ShowMessage(new MessageParameters("Unable to connect Please check your internet connection and retry", () =>
                {
                    StartCoroutine(WaitForReconnection());
                },
                 () =>
                 {
                 }
                    , "Retry", "Cancel"));
            }
        }
        // Because the flag clears only after one more frame, a Reconnect call made in this frame
        // is still ignored.
        yield return new WaitForEndOfFrame();
        isReConnectRoutineRunning = false;
    }

    //========================
    //Socket Function
    //========================

    void Connect()
    {
        // Any existing manager is closed and dropped, so each call starts from a new SocketManager
        // with freshly registered handlers.
        if(socketManager!=null)
        {
            socketManager.Close();
        }
        socketManager = null;
        SocketOptions socketOptions = new SocketOptions();
        // Four-second timeout. The library's own reconnection is off, so reconnecting is driven
        // only by this class's coroutines.
        socketOptions.Timeout = new System.TimeSpan(0, 0, 4);
        socketOptions.Reconnection = false;
        // AutoConnect is off, so the socket opens only after every handler below is registered.
        socketOptions.AutoConnect = false;
        socketOptions.ReconnectionDelayMax = new System.TimeSpan(0, 0, 4);
        
        // The server URL depends on the room's game mode.
        socketManager = new SocketManager(GameConstants.Web.Get_Socket_URL(_gameInstances.InGame.inGameManager.GetGameData().roomData.gameMode), socketOptions);


        /********************
        * Event Listeners
        ********************/
        socketManager.Socket.On(SocketIOEventTypes.Connect, (socket, packet, args) =>
        {
            // Each handler encodes the event arguments as a JSON string and queues it with its
            // SocketEvents value. Nothing is processed inside the callback itself.
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.CONNECT, response);
        });

        socketManager.Socket.On(SocketIOEventTypes.Disconnect, (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.DISCONNECT, response);
        });

        socketManager.Socket.On(SocketIOEventTypes.Error, (socket, packet, args) =>
        {
        });

        // Game events are subscribed under names looked up from their SocketEvents value, so
        // GameConstants.Socket.GetEventName must match the server's event names.
        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.JOIN_ROOM_MESSAGE_FOUND), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.JOIN_ROOM_MESSAGE_FOUND, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.PLAYER_OBJECT), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.PLAYER_OBJECT, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_TURN_CHANGE), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.ON_TURN_CHANGE, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.MATCH_MAKING_COUNT_DOWN), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.MATCH_MAKING_COUNT_DOWN, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.PLAYER_TURN_COUNT_DOWN), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.PLAYER_TURN_COUNT_DOWN, response);
        }); 

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.JOKER_CARD_DETAILS), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.JOKER_CARD_DETAILS, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.SHOW_CARD_TIME), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.SHOW_CARD_TIME, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.CHECK_CORRECT_SHOW_COUNT_DOWN), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.CHECK_CORRECT_SHOW_COUNT_DOWN, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.TABLE_RESULT), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.TABLE_RESULT, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.NEXT_ROUND_COUNT_DOWN), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.NEXT_ROUND_COUNT_DOWN, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.GAME_OVER_COUNT_DOWN), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.GAME_OVER_COUNT_DOWN, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.DISCARDED_CARD_DATA), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.DISCARDED_CARD_DATA, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_RECONNECTED), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.ON_RECONNECTED, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.BOTS_DETAILS), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.BOTS_DETAILS, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.TOSS_DATA), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.TOSS_DATA, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_CHAT_RESPONSE_FOUND), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.ON_CHAT_RESPONSE_FOUND, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_PRIVATE_ROOM_DETAILS_FOUND), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.ON_PRIVATE_ROOM_DETAILS_FOUND, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_REMATCH_DETAILS_FOUND), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.ON_REMATCH_DETAILS_FOUND, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.ON_FORCE_LEFT_RESPONSE_FOUND), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.ON_FORCE_LEFT_RESPONSE_FOUND, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.TOSS_TIMER), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.TOSS_TIMER, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.TOURNAMENT_START_TIMER), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.TOURNAMENT_START_TIMER, response);
        });

        socketManager.Socket.On(GameConstants.Socket.GetEventName(SocketEvents.TOURNAMENT_ROUND_DETAILS), (socket, packet, args) =>
        {
            string response = BestHTTP.JSON.Json.Encode(args);
            OnSocketResponseFound(SocketEvents.TOURNAMENT_ROUND_DETAILS, response);
        });


        /*********************
        * Start Connection
        *********************/
        socketManager.Open();
        Debug.Log("----------- Opening Socket ");

        // Connect runs again and again during retries. The IsInvoking check keeps a single
        // repeating timer, which first fires 0.2 seconds after the first connect.
        if (!IsInvoking("HandleSocketResponse"))
        {
            InvokeRepeating("HandleSocketResponse", SOCKET_RESPONSE_READ_DELAY, SOCKET_RESPONSE_READ_DELAY);
        }
    }

    private void HandleSocketResponse()
    {
        // Takes one item from the front on each tick, so events reach the in-game manager in
        // arrival order.
        if (socketResponse.Count > 0)
        {
            var response = socketResponse[0];
            socketResponse.RemoveAt(0);

            // A disconnect during active play starts reconnecting. The event is still passed on
            // below, so the in-game manager receives it too.
            if(response.eventType == SocketEvents.DISCONNECT)
            {
                if (GetSocketState() == SocketState.Game_Running || GetSocketState() == SocketState.InitializingCards || GetSocketState() == SocketState.WaitingForOpponent)
                {
                    SetSocketState(SocketState.ReConnecting);
                    Reconnect();
                }
            }
            _gameInstances.InGame.inGameManager.OnSocketResponseFound(response);
        }
    }

    void OnSocketResponseFound(SocketEvents eventName, string responseText)
    {
        // Only enqueues; delivery waits for the next HandleSocketResponse tick.
        socketResponse.Add(new SocketResponse(eventName, responseText));
    }

    public void SendToSocketServer(string eventName, string dataToSend)
    {
        // Messages are dropped without notice when there is no socket or it is not open. The JSON
        // string is decoded into BestHTTP JSON objects, so the payload is emitted as structured
        // data rather than as one string.
        if (socketManager != null)
        {
            if (socketManager.Socket.IsOpen)
            {
                socketManager.Socket.Emit(eventName, BestHTTP.JSON.Json.Decode(dataToSend));
            }
        }
    }

    public void LeaveTable()
    {
        // Builds the leave request from the socket table id and the local user id. It is sent only
        // if the socket is open.
        RequestRoomLeft r = new RequestRoomLeft(_gameInstances.InGame.inGameManager.GetGameData().GetSocketTableId(),PlayerDataManager.GetPlayerData().userId);
        SendToSocketServer(GameConstants.Socket.GetRequestEvent(RequestEvents.LEAVE_TABLE), JsonConvert.SerializeObject(r));
    }

    public void DisconnectSocket()
    {
        // Closes only an open socket, then stops the queue timer. Items still queued stay in the
        // list and are handed on if a later Connect restarts the timer.
        if (socketManager != null)
        {
            if (socketManager.Socket.IsOpen)
            {
                socketManager.Close();
            }
        }
        if (IsInvoking("HandleSocketResponse"))
        {
            CancelInvoke("HandleSocketResponse");
        }
    }

    /// <summary>
    /// The three active-play states set through here decide whether a disconnect or lost connection
    /// starts reconnecting.
    /// </summary>
    public void SetSocketState(SocketState state)
    {
        _socketState = state;
    }

    public SocketState GetSocketState()
    {
        return _socketState;
    }

}


/// <summary>
/// One queued socket event: its SocketEvents type and the JSON text of its arguments.
/// </summary>
[System.Serializable]
public class SocketResponse
{
    public SocketEvents eventType;

    public string data;

    public SocketResponse(SocketEvents eventType, string data)
    {
        this.eventType = eventType;
        this.data = data;
    }

    /// <summary>
    /// Leaves data null.
    /// </summary>
    public SocketResponse(SocketEvents eventType)
    {
        this.eventType = eventType;
    }


    public SocketResponse()
    { }

}
