// Stand-in for UnityEngine.Networking's UnityWebRequest (no Unity here): real HTTP through one static HttpClient, completion seen on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// DataProcessingError is never produced here, though Unity reports it when a download
        /// handler fails.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpRequestOptionsKey<CertificateHandler> CertKey = new HttpRequestOptionsKey<CertificateHandler>("certificateHandler");
        static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            // Runs only for https: a request's certificate handler decides, else the usual chain check.
            ServerCertificateCustomValidationCallback = (msg, cert, chain, errors) =>
                msg.Options.TryGetValue(CertKey, out CertificateHandler handler)
                    ? handler.Validate(cert.GetRawCertData())
                    : errors == System.Net.Security.SslPolicyErrors.None
        }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly string url, method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        CancellationTokenSource cts;

        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public CertificateHandler certificateHandler;
        public int timeout;
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float uploadProgress { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        internal bool isDone;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, "POST")
        {
            uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" },
            downloadHandler = new DownloadHandlerBuffer()
        };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST")
        {
            uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] },
            downloadHandler = new DownloadHandlerBuffer()
        };

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        /// <summary>
        /// Calling this a second time sends the request again here; Unity throws
        /// InvalidOperationException instead.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), HostMap.Map(url));
            if (uploadHandler?.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (!string.IsNullOrEmpty(uploadHandler.contentType))
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in headers)
            {
                if (message.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    message.Content.Headers.Remove("Content-Type");
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            if (certificateHandler != null) message.Options.Set(CertKey, certificateHandler);
            cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            CancellationToken token = cts.Token;
            Task.Run(async () =>
            {
                long code = 0; byte[] data = null; string err = null; Result res;
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message, token))
                    {
                        code = (long)response.StatusCode;
                        data = await response.Content.ReadAsByteArrayAsync(token);
                        res = code >= 400 ? Result.ProtocolError : Result.Success;
                        if (code >= 400) err = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException) { res = Result.ConnectionError; err = "Request timeout"; }
                catch (Exception e) { res = Result.ConnectionError; err = "Cannot connect to destination host"; Console.WriteLine("[stand-in] " + method + " " + url + ": " + e.Message); }
                EngineLoop.Post(() =>
                {
                    responseCode = code; error = err; result = res;
                    // uploadProgress goes from 0 straight to 1, and only once a response arrives,
                    // while Unity reports the upload as it proceeds.
                    if (code > 0) uploadProgress = 1f;
                    downloadHandler?.SetData(data);
                    isDone = true;
                });
            });
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose() { if (!isDone) cts?.Cancel(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        public UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone => webRequest.isDone;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
