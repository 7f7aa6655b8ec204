// Part of the Unity engine stand-in: UnityWebRequest and its handlers over HttpClient (file:// read from disk), WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal bool m_done;
        public bool isDone { get { return m_done; } }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }
        protected virtual byte[] GetData() { return null; }
        protected virtual string GetText() { byte[] d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        internal virtual void Begin() { }
        internal virtual void Receive(byte[] buffer, int count) { }
        internal virtual void End(bool aborted) { m_done = true; }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_buffer = new MemoryStream();
        protected override byte[] GetData() { lock (m_buffer) return m_buffer.ToArray(); }
        internal override void Receive(byte[] buffer, int count) { lock (m_buffer) m_buffer.Write(buffer, 0, count); }
    }

    /// <summary>Writes what it receives into a file; data/text are not kept in memory.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_path;
        FileStream m_stream;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { m_path = path; }
        internal override void Begin()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(m_path));
            Directory.CreateDirectory(dir);
            m_stream = new FileStream(m_path, FileMode.Create, FileAccess.Write);
        }
        internal override void Receive(byte[] buffer, int count) { m_stream.Write(buffer, 0, count); }
        internal override void End(bool aborted)
        {
            if (m_stream != null) { m_stream.Dispose(); m_stream = null; }
            if (aborted && removeFileOnAbort && File.Exists(m_path)) File.Delete(m_path);
            base.End(aborted);
        }
        public override void Dispose() { if (m_stream != null) { m_stream.Dispose(); m_stream = null; } }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_data;
        public byte[] data { get { return m_data; } }
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>Runs the request on a background task; it completes (isDone, the operation's completed event) at the
    /// start of a later frame.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT",
            kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> m_requestHeaders = new List<KeyValuePair<string, string>>();
        Dictionary<string, string> m_responseHeaders;
        internal Task m_task;
        CancellationTokenSource m_cts;
        UnityWebRequestAsyncOperation m_op;
        volatile bool m_aborted;
        bool m_isDone, m_networkError;
        long m_responseCode, m_contentLength = -1;
        internal string m_error;
        long m_downloaded;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }

        public bool isDone { get { return m_isDone; } }
        public bool isNetworkError { get { return m_isDone && m_networkError; } }
        public bool isHttpError { get { return m_isDone && !m_networkError && m_responseCode >= 400; } }
        public Result result { get { return !m_isDone ? Result.InProgress : m_networkError ? Result.ConnectionError : m_responseCode >= 400 ? Result.ProtocolError : Result.Success; } }
        public long responseCode { get { return m_responseCode; } }
        public string error { get { return m_isDone ? m_error : null; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref m_downloaded); } }
        public float downloadProgress
        {
            get
            {
                if (m_isDone) return 1f;
                long total = Interlocked.Read(ref m_contentLength);
                return total > 0 ? Math.Min(1f, (float)downloadedBytes / total) : (m_task == null ? -1f : 0f);
            }
        }

        public void SetRequestHeader(string name, string value) { m_requestHeaders.Add(new KeyValuePair<string, string>(name, value)); }
        public string GetResponseHeader(string name)
        {
            if (m_responseHeaders == null) return null;
            foreach (KeyValuePair<string, string> h in m_responseHeaders) if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            return null;
        }
        public Dictionary<string, string> GetResponseHeaders() { return m_responseHeaders == null ? null : new Dictionary<string, string>(m_responseHeaders); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_cts = new CancellationTokenSource();
            if (timeout > 0) m_cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            CancellationToken token = m_cts.Token;
            // Requests go out one after another, in the order they were sent, so a run repeats exactly.
            Task previous = WebRequests.s_last;
            m_task = WebRequests.s_last = Task.Run(async () => { await previous; await Execute(token); });
            WebRequests.Track(this);
            return m_op;
        }

        /// <summary>Stops the request at once: isDone turns true with the error "Request aborted".</summary>
        public void Abort()
        {
            if (m_task == null || m_isDone) return;
            m_aborted = true;
            m_cts.Cancel();
            try { m_task.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { }
            WebRequests.Untrack(this);
            Finish();
        }

        async Task Execute(CancellationToken token)
        {
            DownloadHandler dh = downloadHandler;
            bool aborted = false;
            try
            {
                if (dh != null) dh.Begin();
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) { Fail("Cannot connect to destination host"); }
                    else
                    {
                        byte[] bytes = File.ReadAllBytes(uri.LocalPath);
                        Interlocked.Exchange(ref m_contentLength, bytes.Length);
                        m_responseHeaders = new Dictionary<string, string>();
                        if (method != kHttpVerbHEAD && dh != null) dh.Receive(bytes, bytes.Length);
                        Interlocked.Exchange(ref m_downloaded, bytes.Length);
                        m_responseCode = 200;
                    }
                }
                else
                {
                    using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri))
                    {
                        UploadHandler up = uploadHandler;
                        if (up != null && up.data != null)
                        {
                            msg.Content = new ByteArrayContent(up.data);
                            if (up.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", up.contentType);
                        }
                        foreach (KeyValuePair<string, string> h in m_requestHeaders)
                        {
                            if (msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                            if (msg.Content == null) continue;
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using (HttpResponseMessage resp = await s_client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token))
                        {
                            Dictionary<string, string> headers = new Dictionary<string, string>();
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                            m_responseHeaders = headers;
                            m_responseCode = (long)resp.StatusCode;
                            if (resp.Content.Headers.ContentLength.HasValue) Interlocked.Exchange(ref m_contentLength, resp.Content.Headers.ContentLength.Value);
                            using (Stream s = await resp.Content.ReadAsStreamAsync(token))
                            {
                                byte[] buf = new byte[81920];
                                int n;
                                while ((n = await s.ReadAsync(buf, 0, buf.Length, token)) > 0)
                                {
                                    if (dh != null) dh.Receive(buf, n);
                                    Interlocked.Add(ref m_downloaded, n);
                                }
                            }
                            if (m_responseCode >= 400) m_error = "HTTP/1.1 " + m_responseCode + " " + resp.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                aborted = m_aborted;
                Fail(m_aborted ? "Request aborted" : "Request timeout");
            }
            catch (UriFormatException) { Fail("Cannot resolve destination host"); }
            catch (HttpRequestException) { Fail("Cannot connect to destination host"); }
            catch (IOException e) { Fail(e.Message); }
            finally
            {
                if (dh != null) dh.End(aborted);
            }
        }

        void Fail(string message)
        {
            m_networkError = true;
            m_responseCode = 0;
            m_error = message;
        }

        internal void Finish()
        {
            m_isDone = true;
            m_op.Complete();
        }

        public void Dispose()
        {
            if (m_task != null && !m_task.IsCompleted) Abort();
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
            if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
        }
    }
}

namespace UnityEngine
{
    internal static class WebRequests
    {
        static readonly List<UnityWebRequest> s_inFlight = new List<UnityWebRequest>();

        internal static void Track(UnityWebRequest r) { lock (s_inFlight) s_inFlight.Add(r); }
        internal static void Untrack(UnityWebRequest r) { lock (s_inFlight) s_inFlight.Remove(r); }
        internal static Task s_last = Task.CompletedTask;
        internal static void Reset() { lock (s_inFlight) s_inFlight.Clear(); s_last = Task.CompletedTask; }

        /// <summary>Waits for the requests sent in earlier frames, so each completes in the frame after it was sent and a run repeats exactly.</summary>
        internal static void AwaitInFlight()
        {
            Task[] tasks;
            lock (s_inFlight) tasks = s_inFlight.ConvertAll(r => r.m_task).ToArray();
            try { Task.WaitAll(tasks, TimeSpan.FromSeconds(60)); } catch (AggregateException) { }
        }

        internal static void CompleteFinished()
        {
            UnityWebRequest[] done;
            lock (s_inFlight) { done = s_inFlight.FindAll(r => r.m_task.IsCompleted).ToArray(); foreach (UnityWebRequest r in done) s_inFlight.Remove(r); }
            foreach (UnityWebRequest r in done) r.Finish();
        }
    }

    /// <summary>The old download API: isDone turns true as soon as the download ends, so a caller may spin on it.</summary>
    public class WWW : IDisposable
    {
        readonly UnityWebRequest m_request;
        public WWW(string url)
        {
            m_request = UnityWebRequest.Get(url);
            m_request.SendWebRequest();
        }
        public string url { get { return m_request.url; } }
        public bool isDone { get { return m_request.m_task.IsCompleted; } }
        public byte[] bytes { get { return isDone ? m_request.downloadHandler.data : new byte[0]; } }
        public string text { get { return isDone ? m_request.downloadHandler.text : ""; } }
        public string error { get { return isDone ? m_request.m_error : null; } }
        public void Dispose() { m_request.Dispose(); }
    }
}
