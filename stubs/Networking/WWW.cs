// Stand-in for UnityEngine's WWW and WWWForm (no Unity here): WWW runs over the UnityWebRequest stand-in; WWWForm builds a multipart body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        /// <summary>POST when postData is given, else GET; yield return it in a coroutine to wait for the answer.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (postData != null) request.uploadHandler = new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            if (headers != null)
                foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }

        public bool isDone => request.isDone;
        public string text => request.isDone ? request.downloadHandler.text : "";
        public string error => request.error;
        public override bool keepWaiting => !request.isDone;
    }

    public class WWWForm
    {
        readonly MemoryStream body = new MemoryStream();
        readonly string boundary = "----standin" + Guid.NewGuid().ToString("N");

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName +
                  "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            body.Write(contents, 0, contents.Length);
            Write("\r\n");
        }

        public byte[] data
        {
            get
            {
                var all = new MemoryStream();
                body.WriteTo(all);
                byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                all.Write(end, 0, end.Length);
                return all.ToArray();
            }
        }

        public Dictionary<string, string> headers =>
            new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + boundary } };

        void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
    }
}
