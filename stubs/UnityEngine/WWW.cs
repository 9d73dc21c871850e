// Stand-in for the Unity engine: WWW, a real HTTP GET/POST (or a file:// read) run in the background.
// EngineHost.Frame waits for every request in flight before it runs the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(15) };
        static readonly List<WWW> inflight = new List<WWW>();
        readonly Task task;
        byte[] data = Array.Empty<byte>();
        string err;

        public string url { get; }
        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            task = Fetch(postData);
            lock (inflight) inflight.Add(this);
        }

        async Task Fetch(byte[] post)
        {
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    data = await File.ReadAllBytesAsync("/" + url.Substring(5).TrimStart('/'));
                    return;
                }
                HttpResponseMessage r;
                if (post is null) r = await http.GetAsync(url);
                else
                {
                    var content = new ByteArrayContent(post);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    r = await http.PostAsync(url, content);
                }
                data = await r.Content.ReadAsByteArrayAsync();
                if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e) { err = e.Message; }
        }

        public bool isDone => task.IsCompleted;
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? err : null;
        public byte[] bytes => isDone ? data : Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        /// <summary>
        /// Always null here; Unity builds an AssetBundle from the downloaded bytes.
        /// </summary>
        public AssetBundle assetBundle => null;
        public Texture2D texture
        {
            get
            {
                var b = bytes;
                if (b.Length == 0) return null;
                bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                // Only a PNG's width and height are read from its header; any other data, JPEG
                // included, gives an 8x8 texture, where Unity decodes a JPEG at its real size.
                return png ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) : new Texture2D(8, 8);
            }
        }
        public void Dispose() { }

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        internal static void WaitAll()
        {
            Task[] tasks;
            lock (inflight) { inflight.RemoveAll(w => w.isDone); tasks = inflight.Select(w => w.task).ToArray(); }
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(15));
        }
    }
}
