// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity is not on this machine): real HTTP with HttpClient on
// the thread pool, finished on a later frame; URLs pass through the UNITY_URL_REWRITE setting and only loopback is contacted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation operation;
        CancellationTokenSource cancel;
        WebTransport.Outcome pending;
        int sentFrame;
        bool done, disposed;
        long code;
        string errorText, reason;

        public UnityWebRequest() { method = "GET"; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds before the request is aborted; 0 means no limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { Settle(); return done; } }
        public long responseCode { get { Settle(); return code; } }
        public bool isNetworkError { get { Settle(); return done && code == 0 && errorText != null; } }
        public bool isHttpError { get { Settle(); return done && code >= 400; } }
        public string error { get { Settle(); return errorText; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>The fields url-encoded as application/x-www-form-urlencoded, as Unity sends a simple form.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new StringBuilder();
            if (formFields != null)
                foreach (var field in formFields)
                {
                    if (form.Length > 0) form.Append('&');
                    form.Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value ?? ""));
                }
            var upload = new UploadHandlerRaw(form.Length > 0 ? Encoding.UTF8.GetBytes(form.ToString()) : null);
            upload.contentType = "application/x-www-form-urlencoded";
            return new UnityWebRequest(uri, "POST") { uploadHandler = upload, downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>As in Unity, a DELETE request has no download handler.</summary>
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE"); }

        public void SetRequestHeader(string name, string value)
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot set request headers");
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            operation = new UnityWebRequestAsyncOperation(this);
            sentFrame = Time.frameCount;
            var request = new WebTransport.Request
            {
                url = WebTransport.Rewrite(url ?? ""),
                method = string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant(),
                body = uploadHandler != null ? uploadHandler.data : null,
                contentType = uploadHandler != null ? uploadHandler.contentType : null,
                headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase),
            };
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            // Where Unity would contact any host, a URL that is not http or https on a loopback
            // host never leaves the process: it ends as a network error with Unity's
            // unresolved-host text and responseCode 0, not shown before the next frame.
            if (!WebTransport.IsLoopback(request.url))
                Engine.RunOnMainThread(() => Arrive(WebTransport.Outcome.Failed("Cannot resolve destination host")));
            else
            {
                var token = cancel.Token;
                Engine.RequestsOut(1);
                Task.Run(async () =>
                {
                    var outcome = await WebTransport.Fetch(request, token);
                    Engine.RunOnMainThread(() => Arrive(outcome));
                    Engine.RequestsOut(-1);
                });
            }
            return operation;
        }

        /// <summary>Aborts a running request; its result is never published.</summary>
        public void Dispose()
        {
            // Properties stay readable after Dispose, which Unity does not allow; a result
            // arriving afterwards is dropped so isDone stays false, but one already passed to
            // Arrive is still published by Settle.
            disposed = true;
            if (cancel != null) cancel.Cancel();
        }

        // Runs on the main thread; the result shows from the frame after the one the request was sent in.
        void Arrive(WebTransport.Outcome outcome)
        {
            if (disposed) return;
            pending = outcome;
            Settle();
        }

        void Settle()
        {
            if (pending == null || Time.frameCount <= sentFrame) return;
            var outcome = pending;
            pending = null;
            code = outcome.code;
            reason = outcome.reason;
            if (outcome.error != null) errorText = outcome.error;
            else if (code >= 400) errorText = "HTTP/1.1 " + code + " " + outcome.reason;
            if (downloadHandler != null && outcome.body != null) downloadHandler.Receive(outcome.body);
            done = true;
        }

        /// <summary>The status line's reason text of a finished HTTP answer (WWW builds its error from it).</summary>
        internal string reasonPhrase { get { Settle(); return reason; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }

        public override bool isDone { get { return request.isDone; } }
    }

    /// <summary>Stand-in only: the HTTP side of UnityWebRequest (URL rewriting, loopback-only connections).</summary>
    internal static class WebTransport
    {
        public const string RewriteSetting = "UNITY_URL_REWRITE";

        internal sealed class Request
        {
            public string url, method, contentType;
            public byte[] body;
            public Dictionary<string, string> headers;
        }

        internal sealed class Outcome
        {
            public long code;
            public byte[] body;
            public string error, reason;

            public static Outcome Failed(string error) { return new Outcome { error = error }; }
        }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false,
            UseProxy = false,
            UseCookies = false,
            ConnectCallback = ConnectLoopback,
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>UNITY_URL_REWRITE holds "from=to" URL prefixes separated by ';' or whitespace; the longest matching from wins.</summary>
        public static string Rewrite(string url)
        {
            string setting = Environment.GetEnvironmentVariable(RewriteSetting);
            if (string.IsNullOrWhiteSpace(setting)) return url;
            string from = null, to = null;
            foreach (string pair in setting.Split(new[] { ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) continue;
                string prefix = pair.Substring(0, eq);
                // Example: with the setting "ab=X;abc=Y" the URL "abcd" matches both prefixes and
                // becomes "Yd" because the longer prefix wins; an entry with no '=' or an empty
                // prefix is skipped.
                if (url.StartsWith(prefix, StringComparison.Ordinal) && (from == null || prefix.Length > from.Length))
                {
                    from = prefix;
                    to = pair.Substring(eq + 1);
                }
            }
            return from == null ? url : to + url.Substring(from.Length);
        }

        public static bool IsLoopback(string url)
        {
            // Only http and https count, so a file URL, which Unity's UnityWebRequest can read, is
            // refused here as an unresolvable host.
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                && LoopbackAddress(uri.DnsSafeHost) != null;
        }

        static IPAddress LoopbackAddress(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return IPAddress.Loopback;
            return IPAddress.TryParse(host.Trim('[', ']'), out IPAddress ip) && IPAddress.IsLoopback(ip) ? ip : null;
        }

        // Every connection goes through here, so nothing but a loopback address is ever dialled.
        static async ValueTask<Stream> ConnectLoopback(SocketsHttpConnectionContext context, CancellationToken token)
        {
            IPAddress ip = LoopbackAddress(context.DnsEndPoint.Host);
            if (ip == null) throw new HttpRequestException(HttpRequestError.NameResolutionError, "not a loopback host");
            var socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                await socket.ConnectAsync(new IPEndPoint(ip, context.DnsEndPoint.Port), token);
                return new NetworkStream(socket, true);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }

        public static async Task<Outcome> Fetch(Request request, CancellationToken token)
        {
            string url = request.url, method = request.method;
            byte[] body = request.body;
            try
            {
                for (int redirects = 0; ; redirects++)
                {
                    // A redirect to a host that is not loopback ends the request with the
                    // unresolved-host error, where Unity would follow it.
                    if (!IsLoopback(url)) return Outcome.Failed("Cannot resolve destination host");
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", request.contentType ?? "application/octet-stream");
                    }
                    foreach (var header in request.headers)
                    {
                        if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            if (message.Content == null) continue;
                            message.Content.Headers.Remove(header.Key);
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token))
                    {
                        int status = (int)response.StatusCode;
                        Uri location = response.Headers.Location;
                        // The redirect limit is fixed at 32, where Unity's redirectLimit can be
                        // set; once it is reached, the 3xx answer itself becomes the finished
                        // result, with that code and no error text.
                        if (status >= 300 && status < 400 && status != 304 && location != null && redirects < 32)
                        {
                            url = new Uri(message.RequestUri, location).AbsoluteUri;
                            if (status == 303 || ((status == 301 || status == 302) && method == "POST"))
                            {
                                method = "GET";
                                body = null;
                            }
                            continue;
                        }
                        return new Outcome
                        {
                            code = status,
                            body = await response.Content.ReadAsByteArrayAsync(token),
                            reason = string.IsNullOrEmpty(response.ReasonPhrase) ? "Unknown HTTP Error" : response.ReasonPhrase,
                        };
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return Outcome.Failed("Request timeout");
            }
            catch (HttpRequestException ex)
            {
                switch (ex.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError: return Outcome.Failed("Cannot resolve destination host");
                    case HttpRequestError.ConnectionError: return Outcome.Failed("Cannot connect to destination host");
                    default: return Outcome.Failed("Failed to receive data");
                }
            }
            catch (Exception)
            {
                return Outcome.Failed("Unknown Error");
            }
        }
    }
}
