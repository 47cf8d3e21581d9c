// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest over HttpClient, finishing on the thread pool and observed in the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UploadHandler : IDisposable
    {
        public UploadHandler(byte[] data) { this.data = data; }
        public byte[] data { get; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public partial class DownloadHandler : IDisposable
    {
        volatile bool _isDone;
        public byte[] data { get; private set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(data);
        public bool isDone => _isDone;

        internal void Receive(byte[] body)
        {
            data = body;
            _isDone = true;
        }

        public void Dispose() { }
    }

    public sealed partial class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _texture;
        // No image decoder here: a body that arrived gives a blank texture (missing art).
        public Texture2D texture => isDone && data.Length > 0 ? _texture ??= new Texture2D() : null;
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.isDone ? 1f : 0f;
    }

    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT",
            kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        /// <summary>
        /// Cookies are off, so a cookie the server sets is not sent back on later requests. Unity
        /// keeps a cookie cache across requests, which UnityWebRequest.ClearCookieCache empties.
        /// </summary>
        static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.None, UseCookies = false, UseProxy = false,
        }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> _requestHeaders = new List<KeyValuePair<string, string>>();
        Dictionary<string, string> _responseHeaders;
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _isDone;
        UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone => _isDone;

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandler() };

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT) { downloadHandler = new DownloadHandler(), uploadHandler = new UploadHandler(bodyData) };

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));

        public void SetRequestHeader(string name, string value)
        {
            _requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public string GetResponseHeader(string name) =>
            _responseHeaders != null && _responseHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            _operation = new UnityWebRequestAsyncOperation(this);
            HttpRequestMessage message;
            try { message = CreateMessage(); }
            catch (Exception e)
            {
                Fail(e.Message);
                _isDone = true;
                return _operation;
            }
            Task.Run(() => Run(message));
            return _operation;
        }

        HttpRequestMessage CreateMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in _requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value) || message.Content == null) continue;
                message.Content.Headers.Remove(h.Key);
                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        async Task Run(HttpRequestMessage message)
        {
            using var timer = new CancellationTokenSource();
            if (timeout > 0) timer.CancelAfter(TimeSpan.FromSeconds(timeout));
            using var both = CancellationTokenSource.CreateLinkedTokenSource(timer.Token, _cancel.Token);
            try
            {
                using var response = await _client.SendAsync(message, HttpCompletionOption.ResponseContentRead, both.Token);
                var body = await response.Content.ReadAsByteArrayAsync(both.Token);
                _responseHeaders = response.Headers.Concat(response.Content.Headers)
                    .ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
                responseCode = (long)response.StatusCode;
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}".TrimEnd();
                }
                downloadHandler?.Receive(body);
            }
            catch (OperationCanceledException) when (timer.IsCancellationRequested)
            {
                Fail("Request timeout");
            }
            catch (OperationCanceledException)
            {
                Fail("Request aborted");
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException;
                Fail(socket?.SocketErrorCode == SocketError.HostNotFound || socket?.SocketErrorCode == SocketError.TryAgain
                    ? "Cannot resolve destination host" : socket != null ? "Cannot connect to destination host" : e.Message);
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                message.Dispose();
                _isDone = true;
            }
        }

        void Fail(string message)
        {
            responseCode = 0;
            isNetworkError = true;
            error = message;
        }

        public void Dispose()
        {
            _cancel.Cancel();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
