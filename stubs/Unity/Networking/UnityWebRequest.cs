// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking). Not the real Unity: requests go out through HttpClient on a worker
// task (file:// URLs read the file from disk) after the URL is mapped through HostMap (env UNITY_STANDIN_HOSTS); the result is
// applied on the main thread at the start of a later frame (PlayerLoop.RunOnMainThread), which completes the
// UnityWebRequestAsyncOperation. error/result/responseCode as Unity gives them: network failures as ConnectionError with Unity's
// texts ("Cannot connect to destination host", "Cannot resolve destination host", ...), status 400 and up as ProtocolError with
// "HTTP/1.1 <code> <reason>", a download handler that cannot process the data (texture decode) as DataProcessingError.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// HttpClient's default 100-second timeout applies to every request and surfaces as
        /// "Request timeout", whereas Unity requests have no timeout unless one is set.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.All });

        private readonly List<KeyValuePair<string, string>> m_RequestHeaders = new List<KeyValuePair<string, string>>();
        private Dictionary<string, string> m_ResponseHeaders;
        private string m_Method;
        private bool m_Sent, m_Done;
        private CancellationTokenSource m_Cancel;

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            m_Method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        /// <summary>
        /// Unlike method and headers, url and the two handler properties below have no sent check
        /// here, whereas Unity refuses to change them once the request has been sent.
        /// </summary>
        public string url { get; set; }
        public string method
        {
            get => m_Method;
            set { ThrowIfSent(); m_Method = value; }
        }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (multipartFormSections != null && multipartFormSections.Count > 0)
            {
                string boundary = MultipartForm.NewBoundary();
                request.uploadHandler = new UploadHandlerRaw(MultipartForm.Serialize(multipartFormSections, boundary))
                    { contentType = "multipart/form-data; boundary=" + boundary };
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            ThrowIfSent();
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value");
            m_RequestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_RequestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public string GetResponseHeader(string name)
        {
            if (m_ResponseHeaders == null || name == null) return null;
            return m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            ThrowIfSent();
            m_Sent = true;
            var op = new UnityWebRequestAsyncOperation();
            string target = HostMap.Map(url);
            string verb = m_Method ?? "GET";
            var headers = new List<KeyValuePair<string, string>>(m_RequestHeaders);
            byte[] body = uploadHandler?.data;
            string bodyType = uploadHandler?.contentType ?? "application/octet-stream";
            m_Cancel = new CancellationTokenSource();
            var token = m_Cancel.Token;
            Task.Run(async () =>
            {
                var response = await Transfer(target, verb, headers, body, bodyType, token);
                PlayerLoop.RunOnMainThread(() => Finish(response, op));
            });
            return op;
        }

        public void Dispose()
        {
            if (!m_Done) m_Cancel?.Cancel(); // an unfinished request is aborted
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        private void ThrowIfSent()
        {
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
        }

        private sealed class Response
        {
            public long code;
            public byte[] data;
            public string contentType;
            public Dictionary<string, string> headers;
            public string error;
            public Result result = Result.Success;
        }

        private static Response Failed(string error) => new Response { error = error, result = Result.ConnectionError };

        private static async Task<Response> Transfer(string target, string verb, List<KeyValuePair<string, string>> headers, byte[] body,
            string bodyType, CancellationToken token)
        {
            if (string.IsNullOrEmpty(target) || !Uri.TryCreate(target, UriKind.Absolute, out var uri)) return Failed("Malformed URL");
            try
            {
                if (uri.IsFile)
                {
                    string path = uri.LocalPath;
                    if (!File.Exists(path)) return Failed("Cannot connect to destination host");
                    return new Response { data = await File.ReadAllBytesAsync(path, token) };
                }
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return Failed("Unsupported Protocol");

                using var message = new HttpRequestMessage(new HttpMethod(verb), uri);
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", bodyType);
                }
                foreach (var h in headers)
                {
                    if (message.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var reply = await s_Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token);
                var response = new Response
                {
                    code = (long)reply.StatusCode,
                    data = await reply.Content.ReadAsByteArrayAsync(token),
                    contentType = reply.Content.Headers.ContentType?.ToString(),
                    headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
                };
                foreach (var h in reply.Headers.Concat(reply.Content.Headers)) response.headers[h.Key] = string.Join(", ", h.Value);
                if (response.code >= 400)
                {
                    response.error = "HTTP/1.1 " + response.code + " " + reply.ReasonPhrase;
                    response.result = Result.ProtocolError;
                }
                return response;
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { return Failed("Request aborted"); }
            catch (OperationCanceledException) { return Failed("Request timeout"); }
            catch (HttpRequestException e)
            {
                switch (e.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError: return Failed("Cannot resolve destination host");
                    case HttpRequestError.SecureConnectionError: return Failed("Unable to complete SSL connection");
                    case HttpRequestError.ResponseEnded: return Failed("Received no data in response");
                    case HttpRequestError.InvalidResponse:
                    case HttpRequestError.HttpProtocolError: return Failed("Failed to receive data");
                    default: return Failed("Cannot connect to destination host");
                }
            }
            catch (IOException) { return Failed("Cannot connect to destination host"); }
            catch (UnauthorizedAccessException) { return Failed("Cannot connect to destination host"); }
            catch (Exception) { return Failed("Unknown Error"); }
        }

        // Main thread: apply the outcome, let the download handler process the data, complete the operation.
        private void Finish(Response r, UnityWebRequestAsyncOperation op)
        {
            responseCode = r.code;
            m_ResponseHeaders = r.headers;
            error = r.error;
            result = r.result;
            if (downloadHandler != null && r.data != null)
            {
                downloadHandler.ReceiveData(r.data, r.contentType);
                if (result == Result.Success)
                {
                    string processError = downloadHandler.ProcessData();
                    if (processError != null) { error = processError; result = Result.DataProcessingError; }
                }
            }
            m_Done = true;
            op.Complete();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
    }
}
