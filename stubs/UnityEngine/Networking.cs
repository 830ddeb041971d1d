// Stand-in for Unity's UnityWebRequest and WWWForm.
// Real requests through one shared HttpClient. The player runs frames faster than real time, so an operation asked
// whether it is done waits for the answer (the request ends by its timeout): a coroutine resumes the frame it asks.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public UnityWebRequest webRequest { get; internal set; }

        public override bool isDone => task.Wait(TimeSpan.FromSeconds(webRequest.Seconds + 1));
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private HttpContent content;
        private CancellationTokenSource cancel;
        private bool disposed;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// timeout is read-only in this stub and stays 0, so every request gets the 10-second
        /// Seconds. Unity lets code set timeout.
        /// </summary>
        public int timeout { get; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        // Unity waits without end when timeout is 0; here a request that gets no answer ends after 10 seconds.
        internal int Seconds => timeout > 0 ? timeout : 10;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, method = "GET" };

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest { url = uri, method = "PUT", content = new ByteArrayContent(bodyData) };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest { url = uri, method = "POST", content = new FormUrlEncodedContent(formData.fields) };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            cancel = new CancellationTokenSource(TimeSpan.FromSeconds(Seconds));
            return new UnityWebRequestAsyncOperation { webRequest = this, task = Send(cancel.Token) };
        }

        private async Task Send(CancellationToken token)
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
                using var response = await client.SendAsync(message, token);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync(token);
                downloadHandler.text = Encoding.UTF8.GetString(downloadHandler.data);
                responseCode = (long)response.StatusCode;
                isHttpError = responseCode >= 400;
                error = isHttpError ? $"HTTP/{response.Version.Major}.{response.Version.Minor} {responseCode} {response.ReasonPhrase}" : null;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e switch
                {
                    OperationCanceledException => disposed ? "Request aborted" : "Request timeout",
                    UriFormatException or InvalidOperationException => "Malformed URL",
                    HttpRequestException { HttpRequestError: HttpRequestError.NameResolutionError } => "Cannot resolve destination host",
                    HttpRequestException { HttpRequestError: HttpRequestError.ConnectionError } => "Cannot connect to destination host",
                    _ => "Unknown Error",
                };
            }
            isDone = true;
        }

        public void Dispose()
        {
            disposed = true;
            cancel?.Cancel();
        }
    }
}
