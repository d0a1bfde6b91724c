// Stand-in for the game's servers (no real servers here): one Kestrel port on 127.0.0.1, routed by the first path segment = the client's original port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>A running stand-in server, for tests: its URL, its state, and Stop.</summary>
    public class StandInHandle : IDisposable
    {
        readonly WebApplication _app;
        public readonly string Url;
        public readonly int Port;
        public readonly ServerState State;
        public readonly SocketHub Sockets;

        internal StandInHandle(WebApplication app, int port, ServerState state, SocketHub sockets)
        {
            _app = app; Port = port; Url = "http://127.0.0.1:" + port; State = state; Sockets = sockets;
        }

        /// <summary>Every REST request and socket event received so far, in order.</summary>
        public List<ReceivedRequest> Received { get { return State.ReceivedSnapshot(); } }
        /// <summary>The last OTP sent (and not yet used) to a mobile number (any form) or an email.</summary>
        public string LastOtp(string mobileOrEmail) { lock (State) return State.LastOtp(mobileOrEmail); }
        public List<User> Users { get { lock (State) return new List<User>(State.Users); } }
        public User FindUser(string mobileEmailOrId) { lock (State) return State.FindUser(mobileEmailOrId); }
        public User AddUser(string mobile, string email, string password) { lock (State) return State.AddUser(mobile, email, password); }
        public List<Order> Orders { get { lock (State) return State.Orders.Values.ToList(); } }
        /// <summary>Marks a payment order paid (credits the wallet once; verify then answers Success) or failed.</summary>
        public void MarkPaid(string orderId, bool paid = true) { lock (State) State.MarkPaid(orderId, paid); }
        /// <summary>Gives the user one running game for GetPlayerProgress (roomId null = none).</summary>
        public void SetRunningGame(string userId, string roomId, string socketTableId, int gameMode = 0) { lock (State) State.SetRunningGame(userId, roomId, socketTableId, gameMode); }
        public void WaitForShutdown() { _app.WaitForShutdown(); }

        public void Stop()
        {
            Sockets.CloseAll();
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() { Stop(); }
    }

    public static class StandInServer
    {
        /// <summary>Starts the server on 127.0.0.1:port (0 = a free port) and returns once it listens.</summary>
        public static StandInHandle Start(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            WebApplication app = builder.Build();
            ServerState state = new ServerState(AppContext.BaseDirectory);
            SocketHub hub = new SocketHub(state);
            Tables tables = new Tables(state, hub);
            PrivateRooms.Register(hub, state); TournamentSeats.Register(hub, state, tables);
            Rest rest = new Rest();
            app.UseWebSockets();
            app.Run(ctx => Serve(ctx, state, rest, hub));
            app.StartAsync().GetAwaiter().GetResult();
            string address = app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new StandInHandle(app, new Uri(address).Port, state, hub);
        }

        static async Task Serve(HttpContext ctx, ServerState state, Rest rest, SocketHub hub)
        {
            string[] seg = (ctx.Request.Path.Value ?? "").TrimStart('/').Split('/', 2);
            int port;
            if (!int.TryParse(seg[0], out port)) { ctx.Response.StatusCode = 404; return; }
            string path = "/" + (seg.Length > 1 ? seg[1] : "");
            if (path.StartsWith("/socket.io"))
            {
                int refuse;
                lock (state) if (state.Refuse.TryGetValue(port, out refuse) && refuse > 0) { state.Refuse[port] = refuse - 1; ctx.Response.StatusCode = 503; return; }
                // Only the WebSocket transport is served; a real Socket.IO server also answers
                // HTTP long-polling here.
                if (ctx.WebSockets.IsWebSocketRequest) await hub.Run(ctx, port);
                else { ctx.Response.StatusCode = 400; await ctx.Response.WriteAsync("websocket transport only"); }
                return;
            }
            Call c = new Call { Port = port, Path = path, Query = ctx.Request.QueryString.Value, QueryParams = ctx.Request.Query, S = state, Auth = ctx.Request.Headers["Authorization"] };
            if ((ctx.Request.ContentType ?? "").StartsWith("multipart/"))
            {
                c.Form = await ctx.Request.ReadFormAsync();
                c.Body = string.Join("&", c.Form.Select(f => f.Key + "=" + f.Value).Concat(c.Form.Files.Select(f => f.Name + "=<file " + f.FileName + ", " + f.Length + " bytes>")));
                foreach (var f in c.Form) c.Json[f.Key] = (string)f.Value;
            }
            else
            {
                using (StreamReader r = new StreamReader(ctx.Request.Body, Encoding.UTF8)) c.Body = await r.ReadToEndAsync();
                try { JToken j = string.IsNullOrWhiteSpace(c.Body) ? null : JToken.Parse(c.Body); if (j is JObject) c.Json = (JObject)j; else if (j != null) c.Json = new JObject(new JProperty("value", j)); }
                catch (JsonException) { foreach (var f in Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(c.Body)) c.Json[f.Key] = (string)f.Value; }
            }
            state.Record(new ReceivedRequest { Port = port, Method = ctx.Request.Method, Path = path, Query = c.Query, Authorization = c.Auth, Body = c.Body });
            Task hold = state.Hold?.Invoke(c);
            if (hold != null) await hold;
            object answer;
            try { lock (state) answer = rest.Handle(c); }
            catch (Exception e)
            {
                Console.WriteLine("[stand-in] " + path + " failed: " + e);
                c.Status = 500;
                answer = new { code = "500", status = false, message = e.Message, data = (object)null };
            }
            ctx.Response.StatusCode = c.Status;
            if (c.Location != null) ctx.Response.Headers.Location = c.Location;
            RawAnswer raw = answer as RawAnswer;
            if (raw != null) { ctx.Response.ContentType = raw.ContentType; await ctx.Response.Body.WriteAsync(raw.Bytes); return; }
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(JsonConvert.SerializeObject(answer));
        }

        /// <summary>Port: --port N, else env STANDIN_PORT, else 5055.</summary>
        public static int Main(string[] args)
        {
            int port = 5055, i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length) port = int.Parse(args[i + 1]);
            else if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STANDIN_PORT"))) port = int.Parse(Environment.GetEnvironmentVariable("STANDIN_PORT"));
            StandInHandle server = Start(port);
            Console.WriteLine("[stand-in] listening on " + server.Url + "  (/<original port>/<path>: 443 api.paysite, 3009 game REST, 3002/3003/3004/3008 Socket.IO)");
            Console.WriteLine("[stand-in] user +91 9876543210 / player@mail.example, password " + server.State.Password + "; app version " + server.State.AppVersion);
            server.WaitForShutdown();
            return 0;
        }
    }
}
