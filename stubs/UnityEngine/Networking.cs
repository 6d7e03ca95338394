// Stand-in for the Unity engine: UnityWebRequest, reading file:// URLs from disk and http through HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }

        UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        /// <summary>
        /// The declared return type is AsyncOperation, while Unity's SendWebRequest returns
        /// UnityWebRequestAsyncOperation.
        /// </summary>
        public AsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            op.SetWork(Fetch);
            return op;
        }
        void Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    downloadHandler.data = File.ReadAllBytes(uri.LocalPath);
                    responseCode = 200;
                    return;
                }
                var response = http.GetAsync(uri).GetAwaiter().GetResult();
                responseCode = (long)response.StatusCode;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (isHttpError) error = "HTTP/1.1 " + responseCode;
            }
            catch (Exception e) when (e is IOException || e is HttpRequestException || e is UriFormatException || e is UnauthorizedAccessException)
            {
                isNetworkError = true;
                error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Cannot connect to destination host" : e.Message;
            }
        }
        /// <summary>
        /// Dispose does nothing here, while Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }
}
