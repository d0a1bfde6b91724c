// Stand-in helper for the networking stand-ins (no real game servers here): maps the code's *.example hosts to the local stand-in server.
using System;

namespace UnityEngine.Networking
{
    public static class HostMap
    {
        /// <summary>
        /// Rewrites a URL whose host ends in ".example" to $STANDIN_SERVER/&lt;port&gt;/&lt;path and query&gt;
        /// (port 443 when the URL names none; http/https → http, ws/wss → ws). Other URLs are returned as they are.
        /// </summary>
        public static string Map(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                return url;
            string server = (Environment.GetEnvironmentVariable("STANDIN_SERVER") ?? "").Trim().TrimEnd('/');
            if (server.Length == 0) server = "http://127.0.0.1:5055";
            if (uri.Scheme == "ws" || uri.Scheme == "wss")
                server = "ws" + server.Substring(server.IndexOf(':'));
            int port = uri.IsDefaultPort ? 443 : uri.Port;
            return server + "/" + port + uri.PathAndQuery;
        }
    }
}
