// Stand-in for UnityEngine.Networking.UnityWebRequest: Get reads file:// addresses from disk for real;
// this machine has no other network, so any other address ends in an error.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try { downloadHandler.text = File.ReadAllText(new Uri(url).LocalPath); }
            catch (Exception ex) { error = url.StartsWith("file:") ? ex.Message : "Cannot connect to destination host"; }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }
    }
}
