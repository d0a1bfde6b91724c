/*
 * Keeps one Socket.IO connection to the private-table server and passes its events to the UI.
 * Socket callbacks only append to a queue. A repeating timer drains that queue one entry every
 * half second: room details go to PrivateTableUiManager, and disconnects and errors start a
 * reconnect loop. Connect rebuilds the SocketManager from scratch each time. Outgoing requests
 * wait until the socket is open, and only the latest one stays pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;
using BestHTTP.JSON;
using LitJson;
using System;
using Newtonsoft.Json;

public class LobbySocketController : MonoBehaviour {
	/// <summary>
	/// First-in, first-out list written by the socket callbacks and read by HandleSocketResponse,
	/// with index 0 the oldest.
	/// </summary>
	private List<SocketResponse> socketResponse = new List<SocketResponse>();
	public static LobbySocketController instance = null;
	private SocketManager socketManager;
	/// <summary>
	/// Set while WaitForReconnection runs, so a second disconnect or connection-loss signal does
	/// not start a parallel loop.
	/// </summary>
	private bool isReConnectRoutineRunning;
	/// <summary>
	/// The one pending send coroutine, kept so a newer request or FlushPrivateTableRequests can
	/// stop it; null once it has emitted.
	/// </summary>
	private IEnumerator privateTableSendRequestRoutine = null;
	private void Awake()
	{
		instance = this;
		StartCoroutine(GeolocationManager.instance.Start());
	}
	// Use this for initialization
	void Start () {
		Connect();
		// First drain after 0.5 s and then every 0.5 s, handling at most one queued event per
		// tick.
		InvokeRepeating("HandleSocketResponse", 0.5F, 0.5f);
		InternetCheckRoutine.instance.Register(InternetConnectionLostRoutine);
	}

	private void OnDestroy() {
		InternetCheckRoutine.instance.UnRegister(InternetConnectionLostRoutine);
		if (socketManager != null)
		{
			socketManager.Socket.Disconnect();
		}
	}

	void InternetConnectionLostRoutine()
	{
		if (socketManager != null)
		{
			// Closing first makes the reconnect loop find a closed socket and build a new
			// connection.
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

	IEnumerator WaitForReconnection()
	{
		isReConnectRoutineRunning = true;
		// Because the increment comes first, counter goes 6, 7, 8, 9, 10, so the first Connect
		// happens on the fifth pass, about four seconds in, and then every five seconds until the
		// socket is open.
		int counter = 5;
		bool isConnected = false;
		while (isConnected == false)
		{
			++counter;
			if (socketManager != null && socketManager.Socket.IsOpen)
			{
				isConnected = true;
				break;
			}
			if (counter % 5 == 0)
			{
				Connect();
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
		SocketOptions options = new SocketOptions ();
		options.Timeout = new TimeSpan (0, 0, 4);
		// The library's own reconnection and auto-connect are off; WaitForReconnection does the
		// reconnecting, and Open is called only after every handler is registered.
		options.Reconnection = false;
		options.AutoConnect = false;
		options.ReconnectionDelayMax = new TimeSpan (0, 0, 4);
		socketManager = new SocketManager (GameConstants.Web.Get_Socket_URL (GameMode.PrivateTable), options);
		socketManager.Socket.On (SocketIOEventTypes.Connect, OnServerConnect);
		socketManager.Socket.On (SocketIOEventTypes.Disconnect, OnServerDisconnect); // Invokes when player is disconnect from server
		
		socketManager.Socket.On (SocketIOEventTypes.Error, OnError); // Invokes when some error occurs
		socketManager.Socket.On (GameConstants.Socket.GetEventName (SocketEvents.ON_PRIVATE_ROOM_DETAILS_FOUND), OnPrivateRoomDetailsFound);

		socketManager.Open ();
	}

	private void HandleSocketResponse()
	{
		if (socketResponse.Count > 0)
		{
			SocketResponse socketData = socketResponse [0];
			socketResponse.RemoveAt (0);
			// CONNECT and PLAYER_OBJECT entries match neither branch, so they are dequeued and
			// dropped.
			if (socketData.eventType == SocketEvents.ON_PRIVATE_ROOM_DETAILS_FOUND) {
				if (PrivateTableUiManager.instance != null) {
					PrivateTableUiManager.instance.OnRoomDetailsFound (socketData.data);
				}
			} else if (socketData.eventType == SocketEvents.DISCONNECT) {
				Reconnect ();
			}
		}
	}

	private void PlayGame(Socket socket, Packet packet, params object[] args) {
		// The callback arguments are serialized to a JSON array string before being queued.
		string data = JsonMapper.ToJson(args);
		socketResponse.Add(new SocketResponse(SocketEvents.PLAYER_OBJECT, data));
	}

	private void OnPrivateRoomDetailsFound(Socket socket, Packet packet, params object[] args) {
		string data = JsonMapper.ToJson(args);
		socketResponse.Add(new SocketResponse(SocketEvents.ON_PRIVATE_ROOM_DETAILS_FOUND, data));
	}

	private void OnServerConnect(Socket socket, Packet packet, params object[] args) {
		socketResponse.Add(new SocketResponse(SocketEvents.CONNECT));
	}

	private void OnServerDisconnect(Socket socket, Packet packet, params object[] args) {
		socketResponse.Add(new SocketResponse(SocketEvents.DISCONNECT));
	}
	
	private void OnError(Socket socket, Packet packet, params object[] args) {
		JsonConvert.SerializeObject(args);
		// A failed or timed-out connect reports an error, not a disconnect; both reconnect.
		socketResponse.Add(new SocketResponse(SocketEvents.DISCONNECT));
	}

	public void SendPrivateTableRequest(string eventName, string dataToSend)
	{
		// A new request cancels any earlier one still waiting, so only the latest is sent.
		if (privateTableSendRequestRoutine != null) {
			StopCoroutine (privateTableSendRequestRoutine);
		}
		privateTableSendRequestRoutine = WaitAndSendPrivateTableRequest (eventName, dataToSend);
		StartCoroutine (privateTableSendRequestRoutine);
	}

	public void FlushPrivateTableRequests()
	{
		if (privateTableSendRequestRoutine != null) {
			StopCoroutine (privateTableSendRequestRoutine);
		}
	}

	IEnumerator WaitAndSendPrivateTableRequest(string eventName, string dataToSend)
	{
		yield return new WaitForEndOfFrame ();
		// Polls once a second; nothing is emitted while the socket stays closed.
		while (socketManager.Socket.IsOpen == false) {
			yield return new WaitForSeconds (1);
		}
		// Decoding the string means the server receives a JSON structure rather than a quoted
		// string.
		socketManager.Socket.Emit (eventName, new object[] { Json.Decode (dataToSend) });
		// Clearing the field marks that no send is pending.
		privateTableSendRequestRoutine = null;
	}
}
