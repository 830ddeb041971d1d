// Stand-in for Unity's UnityWebRequest and WWWForm.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) => fields[fieldName] = value;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; private set; }
        public string method { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, method = "GET" };

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest { url = uri, method = "PUT" };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest { url = uri, method = "POST" };

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { isDone = true };

        public void Dispose()
        {
        }
    }
}
