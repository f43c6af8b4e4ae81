// Plain stand-in of Unity's WWW and UnityWebRequest, written for this project; not Unity's code. Real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Http
    {
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        internal static bool IsFile(string url) { return url.StartsWith("file:", StringComparison.OrdinalIgnoreCase); }

        /// <summary>file:///abs, file:////abs (the project's ToURL) and file:///C:/x to a local path.</summary>
        internal static string FilePath(string url)
        {
            string p = url.Substring(5).TrimStart('/');
            return p.Length > 1 && p[1] == ':' ? p : "/" + p;
        }

        internal static HttpRequestMessage Request(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null) request.Content = new ByteArrayContent(body);
            if (headers != null)
                foreach (var h in headers)
                {
                    if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            if (request.Content != null && request.Content.Headers.ContentType == null)
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            return request;
        }

        /// <summary>Response headers as Unity's WWW gives them: upper-case names, plus STATUS.</summary>
        internal static Dictionary<string, string> Headers(HttpResponseMessage response)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            d["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
            foreach (var h in response.Headers.Concat(response.Content.Headers))
                d[h.Key.ToUpperInvariant()] = h.Key.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase) ? h.Value.Last() : string.Join(", ", h.Value);
            return d;
        }

        internal static string Message(Exception e)
        {
            if (e is OperationCanceledException) return "Request aborted";
            while (e.InnerException != null && !(e is HttpRequestException)) e = e.InnerException;
            return e.Message;
        }
    }

    /// <summary>Starts the request when built; the result properties wait for it. An HTTP error status gives error "404 Not Found".</summary>
    public class WWW : IDisposable
    {
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        readonly Task task;
        volatile bool done;
        volatile float fraction;
        byte[] data;
        string err;
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (Http.IsFile(url))
            {
                try { data = File.ReadAllBytes(Http.FilePath(url)); }
                catch (Exception e) { err = e.Message; }
                done = true; fraction = 1f;
                task = Task.CompletedTask;
            }
            else task = Task.Run(() => Run(postData == null ? "GET" : "POST", postData, headers));
        }

        async Task Run(string method, byte[] body, Dictionary<string, string> requestHeaders)
        {
            try
            {
                using (var request = Http.Request(method, url, body, requestHeaders))
                using (var response = await Http.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    headers = Http.Headers(response);
                    StatusCode = (int)response.StatusCode;
                    long total = response.Content.Headers.ContentLength ?? -1;
                    var buffer = new MemoryStream();
                    using (var stream = await response.Content.ReadAsStreamAsync(cts.Token))
                    {
                        var chunk = new byte[81920];
                        int n;
                        while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cts.Token)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            if (total > 0) fraction = Math.Min(0.99f, (float)buffer.Length / total);
                        }
                    }
                    data = buffer.ToArray();
                    if (!response.IsSuccessStatusCode) err = StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { err = Http.Message(e); }
            finally { fraction = 1f; done = true; }
        }

        internal Task Completion { get { return task; } }
        /// <summary>HTTP status, 0 when there was no response.</summary>
        internal int StatusCode { get; private set; }

        void Wait() { if (!done) task.Wait(); }

        public string url { get; }
        public bool isDone { get { return done; } }
        public float progress { get { return fraction; } }
        public string error { get { Wait(); return err; } }
        public byte[] bytes { get { Wait(); return data ?? new byte[0]; } }
        public string text { get { return TextAsset.Decode(bytes); } }
        public Dictionary<string, string> responseHeaders { get { Wait(); return headers; } }

        /// <summary>A new texture holding the downloaded image bytes.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>
        /// This stub returns the same readable texture as texture does, while Unity's
        /// textureNonReadable gives a texture whose pixels cannot be read back by scripts.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose() { if (!done) cts.Cancel(); }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Receives the body on the main thread (the frame loop). This base keeps it in memory.</summary>
    public class DownloadHandler
    {
        readonly MemoryStream received = new MemoryStream();

        internal DownloadHandler() { }

        public byte[] data { get { return received.ToArray(); } }
        public string text { get { return TextAsset.Decode(data); } }

        protected virtual bool ReceiveData(byte[] data, int dataLength) { received.Write(data, 0, dataLength); return true; }
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }

        internal bool OnData(byte[] d, int n) { return ReceiveData(d, n); }
        internal void OnContentLength(int n) { ReceiveContentLength(n); }
        internal void OnComplete() { CompleteContent(); }
    }

    public class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript() { }
    }

    /// <summary>Real HTTP: Send() starts it; the handler callbacks, isDone and the operation's completion come on the frame loop.
    /// isError is a network error or abort; an HTTP error status sets error ("HTTP/1.1 404 Not Found") and responseCode only.</summary>
    public class UnityWebRequest : IDisposable
    {
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        Dictionary<string, string> headers;
        AsyncOperation operation;
        volatile bool abortedByHandler;
        long received, total = -1;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandler() }; }
        public static UnityWebRequest Head(string url) { return new UnityWebRequest(url, "HEAD"); }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : total > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref received) / total) : 0f; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref received); } }

        public AsyncOperation Send()
        {
            if (operation != null) return operation;
            operation = new AsyncOperation();
            Task.Run(Run);
            return operation;
        }

        async Task Run()
        {
            string networkError = null, httpError = null;
            var handler = downloadHandler;
            try
            {
                using (var request = Http.Request(method, url, null, null))
                using (var response = await Http.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    headers = Http.Headers(response);
                    responseCode = (int)response.StatusCode;
                    if ((int)response.StatusCode >= 400) httpError = "HTTP/" + response.Version + " " + responseCode + " " + response.ReasonPhrase;
                    long? length = response.Content.Headers.ContentLength;
                    if (length.HasValue) total = length.Value;
                    if (handler != null && length.HasValue) FrameLoop.Post(() => { if (!abortedByHandler) handler.OnContentLength((int)length.Value); });
                    if (method != "HEAD")
                        using (var stream = await response.Content.ReadAsStreamAsync(cts.Token))
                        {
                            var buffer = new byte[65536];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                            {
                                Interlocked.Add(ref received, n);
                                if (handler == null) continue;
                                var chunk = new byte[n];
                                Array.Copy(buffer, chunk, n);
                                FrameLoop.Post(() =>
                                {
                                    if (abortedByHandler || handler.OnData(chunk, chunk.Length)) return;
                                    abortedByHandler = true;
                                    cts.Cancel();
                                });
                            }
                        }
                }
            }
            catch (Exception e) { networkError = Http.Message(e); }
            FrameLoop.Post(() =>
            {
                string failure = abortedByHandler ? "Request aborted" : networkError;
                if (failure == null && handler != null) handler.OnComplete();
                isError = failure != null;
                error = failure ?? httpError;
                isDone = true;
                operation.Complete();
            });
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return headers != null && headers.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders() { return headers; }

        public void Dispose() { if (!isDone) cts.Cancel(); }
    }
}
