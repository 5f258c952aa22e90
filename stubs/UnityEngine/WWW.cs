// Stand-in for the Unity engine's WWW and UnityWebRequest: local files are read at once, http(s) is fetched for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;
        byte[] data = new byte[0];

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Uri uri;
            bool isHttp = Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https");
            if (!isHttp)
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                try { data = File.ReadAllBytes(path); }
                catch (Exception e) { error = e.Message; }
                done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    if (headers != null) foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var res = await http.SendAsync(req))
                    {
                        data = await res.Content.ReadAsByteArrayAsync();
                        if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                catch (Exception e) { error = e.Message; }
                done = true;
            });
        }
        public string url { get; private set; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Only 0 or 1 here; Unity reports the download's progress in between.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public Texture2D texture { get { var t = new Texture2D(); t.LoadImage(data); return t; } }
        public override bool keepWaiting { get { return !done; } }
        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
