// Stand-in for the Unity engine's UnityEngine.Networking: UnityWebRequest doing a real HTTP (or
// file) GET in the background, with its download handlers.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;
        /// <summary>
        /// The url and crc arguments are ignored here, so no CRC check is ever made, whereas Unity
        /// rejects a downloaded bundle whose CRC does not match a nonzero crc.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public AssetBundle assetBundle { get { if (bundle == null && bytes != null) bundle = AssetBundle.LoadFromMemory(bytes); return bundle; } }
        public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get { return request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        Task task;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string url { get; set; }
        public string method { get; set; }
        /// <summary>In seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get { return task != null && task.IsCompleted; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Task.Run(() =>
            {
                try
                {
                    // The method property is not passed to the fetch, so every request here is a
                    // plain fetch of the url, unlike Unity, which sends the set method.
                    byte[] data = Net.Fetch(url, timeout);
                    // A successful http or https fetch always reports 200 here, while Unity
                    // reports the status code the server actually sent.
                    responseCode = url.Contains("://") && !url.StartsWith("file://") && !url.StartsWith("jar:") ? 200 : 0;
                    if (downloadHandler != null) downloadHandler.bytes = data;
                }
                catch (Exception e)
                {
                    Exception inner = e is AggregateException ? e.InnerException ?? e : e;
                    if (inner is HttpRequestException he && he.StatusCode.HasValue)
                    {
                        responseCode = (long)he.StatusCode.Value;
                        isHttpError = true;
                    }
                    else isNetworkError = true;
                    error = inner is TaskCanceledException ? "Request timeout" : inner.Message;
                }
                if (downloadHandler != null) downloadHandler.isDone = true;
            });
            return new UnityWebRequestAsyncOperation { request = this };
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        /// <summary>
        /// Abort does nothing in this stub; in Unity it cancels the transfer in progress.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri, 0) };
        }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return GetAssetBundle(uri); }
    }
}
