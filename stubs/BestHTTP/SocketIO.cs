// Stand-in for BestHTTP's Socket.IO client (no plug-in here): Engine.IO v4 text frames over one ClientWebSocket, callbacks on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using BestHTTP.JSON;
using BestHTTP.SocketIO.Events;
using UnityEngine;
using UnityEngine.Networking;

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes { Connect, Disconnect, Error }

    /// <summary>
    /// Packet carries nothing in this stub, so handlers get an event's data only through args.
    /// BestHTTP's Packet holds the decoded payload.
    /// </summary>
    public class Packet { }

    public class SocketOptions
    {
        public bool AutoConnect = true;
        /// <summary>
        /// Reconnection and ReconnectionDelayMax are never read in this stub. A lost or failed
        /// connection calls Close, which sets closed, so Open returns at once from then on.
        /// BestHTTP instead reconnects on its own while Reconnection is true.
        /// </summary>
        public bool Reconnection = true;
        public TimeSpan ReconnectionDelayMax = TimeSpan.FromSeconds(5);
        public TimeSpan Timeout = TimeSpan.FromSeconds(20);
    }

    public class SocketManager
    {
        readonly Uri uri;
        readonly SocketOptions options;
        readonly Channel<string> outbox = Channel.CreateUnbounded<string>();
        ClientWebSocket ws;
        CancellationTokenSource cts;
        internal bool closed;
        static readonly List<SocketManager> open = new List<SocketManager>();
        static SocketManager() => EngineLoop.Resetting += () => { foreach (SocketManager m in open.ToArray()) m.Close(); };

        public Socket Socket { get; }

        public SocketManager(Uri uri) : this(uri, new SocketOptions()) { }

        public SocketManager(Uri uri, SocketOptions options)
        {
            this.uri = uri;
            this.options = options ?? new SocketOptions();
            Socket = new Socket(this);
            if (this.options.AutoConnect) Open();
        }

        /// <summary>Connects to HostMap.Map(uri) with EIO=4&amp;transport=websocket; a second call is a no-op.</summary>
        public void Open()
        {
            if (ws != null || closed) return;
            string url = HostMap.Map(uri.ToString());
            // This stub connects only over a WebSocket. BestHTTP by default starts with HTTP long
            // polling and upgrades to a WebSocket afterwards.
            url = (url.StartsWith("https:") ? "wss:" + url.Substring(6) : url.StartsWith("http:") ? "ws:" + url.Substring(5) : url)
                  + (url.Contains("?") ? "&" : "?") + "EIO=4&transport=websocket";
            ws = new ClientWebSocket();
            open.Add(this);
            cts = new CancellationTokenSource();
            Task.Run(() => Run(new Uri(url), ws, cts.Token));
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            open.Remove(this);
            Socket.IsOpen = false;
            cts?.Cancel();
            try { ws?.Abort(); } catch (Exception) { }
        }

        internal void Send(string frame) => outbox.Writer.TryWrite(frame);

        async Task Run(Uri url, ClientWebSocket socket, CancellationToken token)
        {
            try
            {
                using (var connectTimeout = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    connectTimeout.CancelAfter(options.Timeout);
                    await socket.ConnectAsync(url, connectTimeout.Token);
                }
                _ = Task.Run(() => SendLoop(socket, token));
                _ = Task.Delay(options.Timeout, token).ContinueWith(t =>
                {
                    if (!t.IsCanceled) EngineLoop.Post(() => { if (!Socket.IsOpen && !closed) Fail("Connection timed out"); });
                });
                var buffer = new byte[16384];
                while (socket.State == WebSocketState.Open)
                {
                    var message = new MemoryStream();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                        message.Write(buffer, 0, r.Count);
                    } while (!r.EndOfMessage);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    OnFrame(Encoding.UTF8.GetString(message.ToArray()));
                }
                Ended("Connection closed");
            }
            catch (Exception e) { Ended(e.Message); }
        }

        void Ended(string reason) => EngineLoop.Post(() => { if (Socket.IsOpen) Lost(); else Fail(reason); });

        async Task SendLoop(ClientWebSocket socket, CancellationToken token)
        {
            try
            {
                while (await outbox.Reader.WaitToReadAsync(token))
                    while (outbox.Reader.TryRead(out string frame))
                        await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, token);
            }
            catch (Exception) { }
        }

        void OnFrame(string frame)
        {
            if (frame.StartsWith("0")) Send("40");
            else if (frame == "2") Send("3");
            else if (frame.StartsWith("40"))
            {
                object sid = frame.Length > 2 ? Json.Decode(frame.Substring(2)) : null;
                EngineLoop.Post(() => { if (closed) return; Socket.IsOpen = true; Socket.Fire("#Connect", sid == null ? new object[0] : new[] { sid }); });
            }
            else if (frame.StartsWith("42"))
            {
                var items = Json.Decode(frame.Substring(2)) as List<object>;
                if (items == null || items.Count == 0) return;
                string name = items[0] as string;
                object[] args = items.GetRange(1, items.Count - 1).ToArray();
                EngineLoop.Post(() => { if (!closed) Socket.Fire(name, args); });
            }
            else if (frame.StartsWith("44"))
                EngineLoop.Post(() => Fail(frame.Substring(2)));
            else if (frame.StartsWith("41") || frame == "1")
                EngineLoop.Post(() => Lost());
        }

        // Main thread: the connection ended after it was open.
        void Lost()
        {
            if (closed || !Socket.IsOpen) return;
            Socket.IsOpen = false;
            Close();
            Socket.Fire("#Disconnect", new object[0]);
        }

        // Main thread: the connection could not be made.
        void Fail(string message)
        {
            if (closed) return;
            Debug.Log("[stand-in] Socket.IO " + uri + ": " + message);
            Close();
            Socket.Fire("#Error", new object[] { message });
        }
    }

    public class Socket
    {
        readonly SocketManager manager;
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager) { this.manager = manager; }

        public bool IsOpen { get; internal set; }

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!handlers.TryGetValue(eventName, out var list)) handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback) => On("#" + type, callback);

        /// <summary>Sends 42["eventName",arg1,...]; each argument is written as JSON.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            if (!IsOpen) { Debug.Log("[stand-in] Socket.IO emit dropped, not open: " + eventName); return this; }
            var frame = new List<object> { eventName };
            if (args != null) frame.AddRange(args);
            manager.Send("42" + Json.Encode(frame));
            return this;
        }

        public void Disconnect()
        {
            if (IsOpen) manager.Send("41");
            IsOpen = false;
        }

        internal void Fire(string name, object[] args)
        {
            if (!handlers.TryGetValue(name, out var list)) return;
            foreach (var callback in list.ToArray()) callback(this, new Packet(), args);
        }
    }
}
