// Stand-in for the game's Socket.IO servers (no real servers here): Engine.IO v4 text frames over one WebSocket, events routed per port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>One connected Socket.IO client on one port (3002 cash/main menu, 3003 practice, 3004 private, 3008 tournament).</summary>
    public class SocketClient
    {
        public readonly string Sid;
        public readonly int Port;
        /// <summary>Set by handlers once the client says who it is (e.g. joinRoom's userId).</summary>
        public string UserId;
        /// <summary>Free slots for room handlers (table id, seat ...).</summary>
        public readonly Dictionary<string, object> Items = new Dictionary<string, object>();
        public bool Connected;
        readonly WebSocket _ws;
        readonly Channel<string> _out = Channel.CreateUnbounded<string>();

        public SocketClient(WebSocket ws, int port)
        {
            _ws = ws; Port = port; Sid = Guid.NewGuid().ToString("N").Substring(0, 20);
            Task.Run(SendLoop);
        }

        /// <summary>Sends the event `42["name",arg1,...]`; args are serialised as JSON (objects, arrays, numbers, strings). Thread-safe, in order.</summary>
        public void Emit(string name, params object[] args)
        {
            JArray a = new JArray(name);
            foreach (object o in args) a.Add(o == null ? JValue.CreateNull() : JToken.FromObject(o));
            Send("42" + a.ToString(Formatting.None));
        }

        public void Send(string frame) { _out.Writer.TryWrite(frame); }

        public void Abort() { _out.Writer.TryComplete(); try { _ws.Abort(); } catch (Exception) { } }

        async Task SendLoop()
        {
            await foreach (string m in _out.Reader.ReadAllAsync())
            {
                try { await _ws.SendAsync(Encoding.UTF8.GetBytes(m), WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception) { return; }
            }
        }
    }

    /// <summary>
    /// Accepts the sockets and routes client events to handlers registered per port and event name
    /// (port 0 = every port). A game room handler plugs in with On(port, "joinRoom", ...) and the Connected/Disconnected events.
    /// Handlers run under the state lock.
    /// </summary>
    public class SocketHub
    {
        readonly ServerState _s;
        readonly Dictionary<string, Action<SocketClient, JArray>> _handlers = new Dictionary<string, Action<SocketClient, JArray>>();
        public readonly ConcurrentDictionary<string, SocketClient> Clients = new ConcurrentDictionary<string, SocketClient>();
        public event Action<SocketClient> ClientConnected, ClientDisconnected;
        public int PingIntervalMs = 25000, PingTimeoutMs = 20000;

        public SocketHub(ServerState s)
        {
            _s = s;
            On(3002, "onlinePlayers", OnlinePlayers);
            On(0, "userReconnect", UserReconnect);
        }

        public void On(int port, string eventName, Action<SocketClient, JArray> handler) { _handlers[port + ":" + eventName] = handler; }

        public IEnumerable<SocketClient> OnPort(int port) { return Clients.Values.Where(c => c.Port == port && c.Connected); }

        public void CloseAll() { foreach (SocketClient c in Clients.Values) c.Abort(); }

        public async Task Run(HttpContext ctx, int port)
        {
            WebSocket ws = await ctx.WebSockets.AcceptWebSocketAsync();
            SocketClient c = new SocketClient(ws, port);
            Clients[c.Sid] = c;
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                c.Send("0" + JsonConvert.SerializeObject(new { sid = c.Sid, upgrades = new string[0], pingInterval = PingIntervalMs, pingTimeout = PingTimeoutMs, maxPayload = 1000000 }));
                _ = PingLoop(c, cts.Token);
                try
                {
                    byte[] buf = new byte[16384];
                    MemoryStream msg = new MemoryStream();
                    while (ws.State == WebSocketState.Open)
                    {
                        WebSocketReceiveResult r = await ws.ReceiveAsync(buf, CancellationToken.None);
                        if (r.MessageType == WebSocketMessageType.Close) break;
                        msg.Write(buf, 0, r.Count);
                        if (!r.EndOfMessage) continue;
                        string text = Encoding.UTF8.GetString(msg.ToArray());
                        msg.SetLength(0);
                        if (!OnFrame(c, text)) break;
                    }
                }
                catch (Exception) { }
                finally
                {
                    cts.Cancel();
                    Clients.TryRemove(c.Sid, out _);
                    Leave(c);
                    c.Abort();
                }
            }
        }

        async Task PingLoop(SocketClient c, CancellationToken ct)
        {
            // Sends a ping every PingIntervalMs but never waits for the client's pong, so the
            // pingTimeout announced in the handshake is not enforced. An Engine.IO server closes
            // the connection when no pong arrives in time.
            try { while (true) { await Task.Delay(PingIntervalMs, ct); c.Send("2"); } }
            catch (Exception) { }
        }

        /// <summary>Engine.IO/Socket.IO framing: 2 ping, 3 pong, 1 close, 40 connect, 41 disconnect, 42 event. False = close.</summary>
        bool OnFrame(SocketClient c, string text)
        {
            if (text == "1") return false;
            if (text == "2") { c.Send("3"); return true; }
            if (text.StartsWith("40"))
            {
                c.Connected = true;
                c.Send("40" + JsonConvert.SerializeObject(new { sid = c.Sid }));
                lock (_s) ClientConnected?.Invoke(c);
                return true;
            }
            if (text.StartsWith("41")) { Leave(c); return true; }
            if (!text.StartsWith("42")) return true;
            string s = text.Substring(2);
            if (s.StartsWith("/")) s = s.Substring(s.IndexOf(',') + 1);
            // The leading digits are an acknowledgement id, which is stripped here. No 43 ack
            // frame is ever sent back, whereas a Socket.IO server lets handlers answer the
            // client's callback.
            s = s.TrimStart("0123456789".ToCharArray());
            JArray a;
            try { a = JArray.Parse(s); } catch (Exception) { return true; }
            string name = (string)a[0];
            JArray args = new JArray(a.Skip(1));
            _s.Record(new ReceivedRequest { Port = c.Port, Method = "EMIT", Path = "/socket.io/", Event = name, Body = args.ToString(Formatting.None) });
            Action<SocketClient, JArray> h;
            if (!_handlers.TryGetValue(c.Port + ":" + name, out h) && !_handlers.TryGetValue("0:" + name, out h))
            {
                Console.WriteLine("[socket " + c.Port + "] no handler for " + name);
                return true;
            }
            try { lock (_s) h(c, args); }
            catch (Exception e) { Console.WriteLine("[socket " + c.Port + "] " + name + " failed: " + e); }
            return true;
        }

        void Leave(SocketClient c)
        {
            if (!c.Connected) return;
            c.Connected = false;
            lock (_s) ClientDisconnected?.Invoke(c);
        }

        /// <summary>Main-menu socket: `onlinePlayers {}` → `onlinePlayers {allPlayers, randomCount (unless null), inRoomPlayers:{roomId: count}}`.</summary>
        void OnlinePlayers(SocketClient c, JArray args)
        {
            JObject inRoom = new JObject();
            foreach (JObject r in _s.Rooms)
            {
                int n;
                string id = r.Value<string>("roomId");
                inRoom[id] = _s.RoomPlayerCounts.TryGetValue(id, out n) ? n : 0;
            }
            int all = Clients.Values.Count(x => x.Connected);
            c.Emit("onlinePlayers", _s.RandomCount == null ? (object)new { allPlayers = all, inRoomPlayers = inRoom } : new { allPlayers = all, randomCount = _s.RandomCount, inRoomPlayers = inRoom });
        }

        /// <summary>Resume check: `userReconnect {userId, roomId|tableId}` → `userReconnectMsg`, "Reconnect Success" only for a running game of that user.</summary>
        void UserReconnect(SocketClient c, JArray args)
        {
            JObject o = args.FirstOrDefault() as JObject ?? new JObject();
            string tableId = (string)(o["roomId"] ?? o["tableId"]);
            User u = _s.FindUser((string)o["userId"]);
            bool ok = u != null && tableId != null && _s.RunningTableIds(u).Contains(tableId);
            if (ok) c.UserId = u.Id;
            c.Emit("userReconnectMsg", new { status = ok, message = ok ? "Reconnect Success" : "This table is closed", tableId = tableId });
        }
    }
}
