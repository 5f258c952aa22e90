// Stand-in for the UniRx plug-in: ObservableWWW and WWWErrorException (fetched for real with HttpClient, answered on the main thread).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        /// <summary>
        /// Requests fail after 100 seconds with a "Request timeout" error, which the WWW-based
        /// UniRx calls never raise because Unity's WWW has no timeout of its own.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Fetch(url, null, headers, progress).Select(r => System.Text.Encoding.UTF8.GetString(r));
        }
        public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Fetch(url, null, headers, progress);
        }
        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Fetch(url, postData ?? new byte[0], headers, progress).Select(r => System.Text.Encoding.UTF8.GetString(r));
        }
        public static IObservable<byte[]> PostAndGetBytes(string url, byte[] postData, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Fetch(url, postData ?? new byte[0], headers, progress);
        }

        /// <summary>Starts the request on subscribe; the answer, progress and errors come on the main thread
        /// (EngineLoop.Post). Disposing drops the request.</summary>
        static IObservable<byte[]> Fetch(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress)
        {
            return Observable.Create<byte[]>(observer =>
            {
                var cts = new System.Threading.CancellationTokenSource();
                var cancel = new BooleanDisposable();
                Action<Action> onMain = a => EngineLoop.Post(() => { if (!cancel.IsDisposed) a(); });

                Uri uri;
                bool isHttp = Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https");
                if (!isHttp)
                {
                    // WWW reads local files (file:// and plain paths) too.
                    onMain(() =>
                    {
                        byte[] bytes;
                        try { bytes = File.ReadAllBytes(uri != null && uri.IsFile ? uri.LocalPath : url); }
                        catch (Exception e)
                        {
                            observer.OnError(new WWWErrorException(url, e.Message, null, false, default(HttpStatusCode), null));
                            return;
                        }
                        if (progress != null) progress.Report(1f);
                        observer.OnNext(bytes);
                        observer.OnCompleted();
                    });
                }
                else
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                            if (postData != null) req.Content = new ByteArrayContent(postData);
                            if (headers != null)
                                foreach (var h in headers)
                                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            using (var res = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                            {
                                long? length = res.Content.Headers.ContentLength;
                                var buffer = new MemoryStream();
                                using (var stream = await res.Content.ReadAsStreamAsync())
                                {
                                    var chunk = new byte[81920];
                                    int n;
                                    while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cts.Token)) > 0)
                                    {
                                        buffer.Write(chunk, 0, n);
                                        if (progress != null && length.HasValue && length.Value > 0)
                                        {
                                            float p = Math.Min(1f, (float)buffer.Length / length.Value);
                                            onMain(() => progress.Report(p));
                                        }
                                    }
                                }
                                var bytes = buffer.ToArray();
                                var resHeaders = res.Headers.Concat(res.Content.Headers)
                                    .GroupBy(kv => kv.Key.ToUpperInvariant())
                                    .ToDictionary(g => g.Key, g => string.Join(", ", g.SelectMany(kv => kv.Value)));
                                int code = (int)res.StatusCode;
                                if (code >= 400)
                                {
                                    string raw = code + " " + res.ReasonPhrase;
                                    string text = System.Text.Encoding.UTF8.GetString(bytes);
                                    onMain(() => observer.OnError(new WWWErrorException(url, raw, text, true, res.StatusCode, resHeaders)));
                                    return;
                                }
                                onMain(() =>
                                {
                                    if (progress != null) progress.Report(1f);
                                    observer.OnNext(bytes);
                                    observer.OnCompleted();
                                });
                            }
                        }
                        catch (Exception e)
                        {
                            if (cts.IsCancellationRequested) return;
                            var inner = e.InnerException != null && !(e is TaskCanceledException) ? e.InnerException : e;
                            string msg = e is TaskCanceledException ? "Request timeout" : inner.Message;
                            onMain(() => observer.OnError(new WWWErrorException(url, msg, null, false, default(HttpStatusCode), null)));
                        }
                    });
                }
                return Disposable.Create(() => { cancel.Dispose(); cts.Cancel(); });
            });
        }
    }

    /// <summary>The error ObservableWWW sends when a request fails (HTTP status of 400 and up, or no answer).</summary>
    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public bool HasResponse { get; private set; }
        public string Text { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        public string Url { get; private set; }

        /// <summary>
        /// Here the exception is built from separate values, whereas UniRx's constructor takes the
        /// WWW object and the exception exposes it as a WWW property, which this stub does not
        /// have.
        /// </summary>
        public WWWErrorException(string url, string rawErrorMessage, string text, bool hasResponse, HttpStatusCode statusCode, Dictionary<string, string> responseHeaders)
            : base(rawErrorMessage)
        {
            Url = url;
            RawErrorMessage = rawErrorMessage;
            Text = text;
            HasResponse = hasResponse;
            StatusCode = statusCode;
            ResponseHeaders = responseHeaders ?? new Dictionary<string, string>();
        }

        public override string ToString()
        {
            var text = Text;
            if (string.IsNullOrEmpty(text)) return RawErrorMessage;
            return RawErrorMessage + " " + text;
        }
    }
}
