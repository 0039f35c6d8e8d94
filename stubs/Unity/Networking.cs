// Stands in for Unity's UnityEngine.Networking (UnityWebRequest and its handlers, multipart sections) and WWWForm,
// over real HTTP with HttpClient. A request sent in one frame is finished by the next Player.Frame (which waits for it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// WWWForm and the static Post helpers encode request bodies through Multipart. SendWebRequest
    /// starts an HttpClient task, or a file read for file URLs, and adds its async operation to
    /// Player.inFlight. Complete then blocks on that task, sets responseCode, result and error,
    /// hands the body to the download handler and finishes the operation.
    /// </summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string type)> parts = new List<(string, byte[], string, string)>();
        bool binary;
        readonly string boundary = "stand-in-" + Guid.NewGuid().ToString("N");
        public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            binary = true;
            parts.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }
        /// <summary>Content-Type: urlencoded, or multipart/form-data once binary data is added.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string>
        { ["Content-Type"] = binary ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                if (!binary)
                    return Encoding.ASCII.GetBytes(string.Join("&", parts.Select(p => WebUtility.UrlEncode(p.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(p.data)))));
                var ms = new MemoryStream();
                foreach (var p in parts)
                    Multipart.Write(ms, boundary, p.name, p.data, p.file, p.type ?? "text/plain; charset=\"utf-8\"");
                Multipart.End(ms, boundary);
                return ms.ToArray();
            }
        }
    }

    static class Multipart
    {
        internal static void Write(MemoryStream ms, string boundary, string name, byte[] data, string file, string type)
        {
            var head = $"--{boundary}\r\nContent-Type: {type}\r\nContent-disposition: form-data; name=\"{name}\"" + (file != null ? $"; filename=\"{file}\"" : "") + "\r\n\r\n";
            var h = Encoding.UTF8.GetBytes(head); ms.Write(h, 0, h.Length); ms.Write(data, 0, data.Length); ms.Write(new byte[] { 13, 10 }, 0, 2);
        }
        internal static void End(MemoryStream ms, string boundary) { var e = Encoding.UTF8.GetBytes($"--{boundary}--\r\n"); ms.Write(e, 0, e.Length); }
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }
    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType) { sectionName = name; sectionData = data; this.fileName = fileName ?? "file.dat"; this.contentType = contentType ?? "application/octet-stream"; }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public class UploadHandler
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data ?? new byte[0]; }
    }

    public class DownloadHandler
    {
        internal byte[] bytes;
        public string error { get; internal set; }
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        internal virtual void Receive(byte[] b) { bytes = b; }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public Texture2D texture => tex;
        internal override void Receive(byte[] b)
        {
            base.Receive(b);
            tex = new Texture2D(8, 8);
            if (!tex.LoadImage(b)) error = "Failed to decode texture data";
        }
        public static Texture2D GetContent(UnityWebRequest www) => www.downloadHandler is DownloadHandlerTexture t ? t.texture : throw new InvalidCastException("The request has no DownloadHandlerTexture");
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation, IInFlight
    {
        public UnityWebRequest webRequest { get; internal set; }
        void IInFlight.Complete() => webRequest.Complete();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = true, AllowAutoRedirect = true, AutomaticDecompression = DecompressionMethods.All }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<(HttpResponseMessage, byte[])> task;
        CancellationTokenSource cts;
        UnityWebRequestAsyncOperation op;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        Uri uri => Uri.TryCreate(url, UriKind.Absolute, out var u) ? u : null;
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        /// <summary>
        /// In this stub, both progress values jump from 0 to 1 on completion, unlike Unity, which
        /// reports partial progress during the transfer.
        /// </summary>
        public float uploadProgress => isDone ? 1f : 0f;
        public float downloadProgress => isDone ? 1f : 0f;

        public void SetRequestHeader(string name, string value)
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null || op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            cts = new CancellationTokenSource();
            Uri u = uri;
            if (u == null) task = Task.FromException<(HttpResponseMessage, byte[])>(new UriFormatException("Malformed URL"));
            else if (u.IsFile) task = Task.Run(() => (new HttpResponseMessage(File.Exists(u.LocalPath) ? HttpStatusCode.OK : HttpStatusCode.NotFound), File.Exists(u.LocalPath) ? File.ReadAllBytes(u.LocalPath) : new byte[0]));
            else
            {
                var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), u);
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.data);
                    var ct = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                foreach (var h in requestHeaders)
                    if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && !req.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var token = cts.Token;
                task = Task.Run(async () =>
                {
                    var resp = await client.SendAsync(req, token).ConfigureAwait(false);
                    var body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    return (resp, body);
                });
            }
            Player.inFlight.Add(op);
            return op;
        }

        internal void Complete()
        {
            if (isDone) return;
            bool finished;   // the frame waits at most 30 s
            try { finished = task.Wait(TimeSpan.FromSeconds(30)); } catch (AggregateException) { finished = true; }
            // In this stub, a request still running after 30 s fails with "Request timeout",
            // unlike Unity, whose default timeout of 0 means no limit.
            if (!finished) { cts.Cancel(); Fail(Result.ConnectionError, "Request timeout"); return; }
            if (task.IsFaulted || task.IsCanceled)
            {
                var e = task.Exception?.GetBaseException();
                string msg = e is UriFormatException ? "Malformed URL"
                    : FindSocket(e) is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData) ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
                Fail(Result.ConnectionError, msg);
                return;
            }
            var (resp, body) = task.Result;
            responseCode = (long)resp.StatusCode;
            downloadHandler?.Receive(body);
            if (responseCode >= 400) { error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase ?? ((HttpStatusCode)responseCode).ToString()}"; result = Result.ProtocolError; }
            else if (downloadHandler?.error != null) { error = downloadHandler.error; result = Result.DataProcessingError; }
            else result = Result.Success;
            Done();
        }
        static SocketException FindSocket(Exception e) { for (; e != null; e = e.InnerException) if (e is SocketException s) return s; return null; }
        void Fail(Result r, string message) { result = r; error = message; Done(); }
        void Done()
        {
            isDone = true;
            op.Finish();
        }
        public void Abort()
        {
            if (task == null || isDone) return;
            cts.Cancel(); Player.inFlight.Remove(op); Fail(Result.ConnectionError, "Request aborted");
        }
        public void Dispose() { if (!isDone && task != null) Abort(); }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var up = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            string boundary = "stand-in-" + Guid.NewGuid().ToString("N");
            var ms = new MemoryStream();
            foreach (var s in multipartFormSections)
                Multipart.Write(ms, boundary, s.sectionName, s.sectionData ?? new byte[0], s.fileName, s.contentType ?? (s.fileName != null ? "application/octet-stream" : "text/plain; charset=\"utf-8\""));
            Multipart.End(ms, boundary);
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(ms.ToArray()) { contentType = "multipart/form-data; boundary=" + boundary });
        }
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
    }
}
