// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest and download handlers), handing on to System.Net.Http.
// A request runs on the thread pool and completes on the EngineLoop thread during a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        // No image decoding here: a blank texture, sized from a PNG header when there is one.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www == null || www.result != UnityWebRequest.Result.Success) return null;
            var tex = new Texture2D(2, 2) { name = www.url };
            tex.LoadImage(www.downloadHandler?.data);
            return tex;
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body;
        string contentType;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; downloadHandler = new DownloadHandlerBuffer(); }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET);
        public static UnityWebRequest Post(string uri, string postData) => Post(uri, postData, "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string uri, string postData, string contentType)
            => new UnityWebRequest(uri, kHttpVerbPOST) { body = Encoding.UTF8.GetBytes(postData ?? ""), contentType = contentType };

        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        public void SetRequestHeader(string name, string value)
        {
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
            else headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be reused.");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            result = Result.InProgress;
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType)) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (var resp = await client.SendAsync(msg))
                    {
                        var bytes = await resp.Content.ReadAsByteArrayAsync();
                        var code = (long)resp.StatusCode;
                        var reason = resp.ReasonPhrase;
                        EngineLoop.Post(() =>
                        {
                            responseCode = code;
                            if (downloadHandler != null) downloadHandler.bytes = bytes;
                            if (code >= 400) Finish(Result.ProtocolError, "HTTP/1.1 " + code + " " + reason);
                            else Finish(Result.Success, null);
                        });
                    }
                }
                catch (Exception e)
                {
                    // Every failure other than a bad URL, including an unknown host name or a
                    // timeout, reports "Cannot connect to destination host"; Unity gives separate
                    // messages such as "Cannot resolve destination host".
                    var message = e is UriFormatException || e is InvalidOperationException ? "Malformed URL" : "Cannot connect to destination host";
                    EngineLoop.Post(() => Finish(Result.ConnectionError, message));
                }
            });
            return operation;
        }

        void Finish(Result r, string err)
        {
            if (isDone) return;
            result = r; error = err; isDone = true;
            if (downloadHandler != null) downloadHandler.isDone = true;
            operation.Finish();
        }

        /// <summary>
        /// Dispose does nothing here, so a request in flight still finishes and posts its result;
        /// Unity's Dispose aborts it and frees its handlers.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
    }
}
