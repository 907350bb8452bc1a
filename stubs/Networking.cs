// Stand-in for the Unity engine's web requests (UnityEngine.Networking.UnityWebRequest and
// UnityEngine.WWW): real HTTP handed on to HttpClient, through the proxy that the setting
// UNITY_WEB_PROXY names when it is set.
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Requests run on a worker thread from the moment they are sent, and this class is not
    /// IDisposable as Unity's is.
    /// </summary>
    public class UnityWebRequest
    {
        readonly string url;
        internal Task<HttpResponseMessage> response;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            response = Send(url);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        internal static Task<HttpResponseMessage> Send(string url)
        {
            string proxy = Environment.GetEnvironmentVariable("UNITY_WEB_PROXY");
            return Task.Run(async () =>
            {
                HttpClientHandler handler = new HttpClientHandler();
                if (!string.IsNullOrEmpty(proxy)) { handler.Proxy = new WebProxy(proxy); handler.UseProxy = true; }
                // A fixed 10-second timeout applies here; UnityWebRequest has no timeout unless
                // its timeout field is set.
                using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    HttpResponseMessage message = await client.GetAsync(url);
                    await message.Content.LoadIntoBufferAsync();
                    return message;
                }
            });
        }

        public bool isNetworkError { get { return response.IsFaulted || response.IsCanceled; } }

        public string GetResponseHeader(string name)
        {
            HttpResponseMessage message = response.Result;
            if (message.Headers.TryGetValues(name, out var values) || message.Content.Headers.TryGetValues(name, out values)) return values.First();
            return null;
        }
    }

    public class UnityWebRequestAsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public bool isDone { get { return webRequest.response.IsCompleted; } }
    }
}

namespace UnityEngine
{
    /// <summary>A download that a coroutine can wait on; its texture is a blank placeholder of the picture's size.</summary>
    public class WWW : IEnumerator
    {
        readonly System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> response;

        public WWW(string url) { response = Networking.UnityWebRequest.Send(url); }

        public bool isDone { get { return response.IsCompleted; } }

        public Texture2D texture
        {
            get
            {
                if (!response.IsCompletedSuccessfully || !response.Result.IsSuccessStatusCode) return null;
                byte[] png = response.Result.Content.ReadAsByteArrayAsync().Result;
                if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
                return new Texture2D(png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
            }
        }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
