// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): local files, and HTTP GET/POST through HttpClient to hosts
// mapped by StandIn.Hosts (e.g. "events.example" -> "http://localhost:5005"); an unmapped remote host fails as it would
// offline. The request completes when made, so yielding on it resumes at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try { Fetch(postData, headers ?? new Dictionary<string, string>()); }
            catch (Exception e) { error = e.Message; bytes = new byte[0]; }
        }

        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public string error { get; private set; }
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        /// <summary>
        /// Dispose does nothing here; in Unity it aborts a request still in progress and frees its
        /// resources.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            if (url.StartsWith("file://") || Path.IsPathRooted(url))
            {
                var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                if (File.Exists(path)) bytes = File.ReadAllBytes(path); else error = "Couldn't open file " + path;
                return;
            }
            var uri = new Uri(url);
            if (uri.Host != "localhost")
            {
                if (!StandIn.Hosts.TryGetValue(uri.Host, out var to)) { error = "Cannot resolve destination host"; return; }
                uri = new Uri(new Uri(to), uri.PathAndQuery);
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            foreach (var h in headers)
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var response = s_client.Send(request);
            using var ms = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(ms);
            bytes = ms.ToArray();
            if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
        }
    }
}
