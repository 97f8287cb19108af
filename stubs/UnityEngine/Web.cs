// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): WWW, WWWForm and UnityWebRequest.
// Requests are real: local files are read, http(s) URLs are fetched with HttpClient in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> task;

        public WWW(string url)
        {
            this.url = url;
            task = Fetch(url);
        }

        public string url { get; }

        internal static Task<byte[]> Fetch(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return client.GetByteArrayAsync(url);
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            return Task.Run(() => File.ReadAllBytes(path));
        }

        public bool isDone => task.IsCompleted;
        public string error => task.IsFaulted ? task.Exception.InnerException.Message : (task.IsCompleted ? null : "");
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => new AudioClip { name = url };

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        string sectionData { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data, string contentType) { sectionName = name; sectionData = data; this.contentType = contentType; }
        public MultipartFormDataSection(string name, string data) : this(name, data, null) { }
        public string sectionName { get; }
        public string sectionData { get; }
        public string contentType { get; }
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];
        public byte[] bytes => data;
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation
    {
        internal Task task;
        public bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Func<Task<byte[]>> send;
        Task task;

        UnityWebRequest(string url, Func<Task<byte[]>> send) { this.url = url; this.send = send; }

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone => task != null && task.IsCompleted;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, () => UnityEngine.WWW.Fetch(uri));

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, () => Read(client.PostAsync(uri, new FormUrlEncodedContent(formData.fields))));

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) =>
            new UnityWebRequest(uri, () =>
            {
                var content = new MultipartFormDataContent();
                foreach (IMultipartFormSection s in multipartFormSections) content.Add(new StringContent(s.sectionData ?? ""), s.sectionName);
                return Read(client.PostAsync(uri, content));
            });

        static async Task<byte[]> Read(Task<HttpResponseMessage> response) => await (await response).Content.ReadAsByteArrayAsync();

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = send().ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully) downloadHandler.data = t.Result;
                else error = t.Exception?.InnerException?.Message ?? "request failed";
            });
            return new UnityWebRequestAsyncOperation { task = task };
        }

        public void Dispose() { }
    }
}
