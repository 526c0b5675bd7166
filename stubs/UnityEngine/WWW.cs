// Stand-in for the engine's web API (WWW, WWWForm, AssetBundle), written from the game's callers
// for a headless .NET build: real HTTP through one shared HttpClient, file:// URLs and plain paths
// read from disk. A request is done no sooner than the frame after the one it was made on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            UseCookies = false, // the game sends and reads its cookies itself
            AutomaticDecompression = DecompressionMethods.All,
        }) { Timeout = TimeSpan.FromSeconds(100) };

        readonly string _url;
        readonly int _frame;
        readonly Task _task;
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        byte[] _bytes;
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>();
        AssetBundle _bundle;
        AudioClip _clip;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            _frame = Time.frameCount;
            var h = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            _task = IsHttp(url) ? Task.Run(() => Fetch(url, postData, h)) : Task.Run(() => ReadFile(url));
            EngineHost.TrackTask(_task);
        }

        static bool IsHttp(string url) =>
            url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

        void ReadFile(string url)
        {
            string path = url ?? "";
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(path.Substring(7));
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception) { _bytes = new byte[0]; _error = "Couldn't open file " + path; }
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                foreach (var kv in headers)
                {
                    if (kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (req.Content == null || kv.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                        req.Content.Headers.Remove(kv.Key);
                        req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                    else req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
                using (var resp = await s_Client.SendAsync(req, _cts.Token).ConfigureAwait(false))
                {
                    var bytes = await resp.Content.ReadAsByteArrayAsync(_cts.Token).ConfigureAwait(false);
                    var rh = new Dictionary<string, string>();
                    rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    // Raw values; a repeated header is joined ("; " for Set-Cookie, so each cookie stays readable).
                    foreach (var kv in resp.Headers.NonValidated) rh[kv.Key] = string.Join(kv.Key.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase) ? "; " : ", ", kv.Value);
                    foreach (var kv in resp.Content.Headers.NonValidated) rh[kv.Key] = string.Join(", ", kv.Value);
                    _headers = rh;
                    _bytes = bytes;
                    if ((int)resp.StatusCode >= 400) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _bytes = new byte[0];
                _error = e is OperationCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
        }

        public string url => _url;
        public bool isDone => _task.IsCompleted && Time.frameCount > _frame;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? _error : null;
        public byte[] bytes => isDone ? _bytes : new byte[0];
        public int size => bytes.Length;
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Dictionary<string, string> responseHeaders => isDone ? _headers : new Dictionary<string, string>();

        string AssetName
        {
            get
            {
                string p = _url ?? "";
                int q = p.IndexOfAny(new[] { '?', '#' });
                if (q >= 0) p = p.Substring(0, q);
                return Path.GetFileNameWithoutExtension(p.TrimEnd('/'));
            }
        }

        /// <summary>A new texture of the downloaded image (its size read from the header).</summary>
        public Texture2D texture
        {
            get
            {
                // The image is not decoded here: the texture takes only the size from the header
                // and its pixels stay blank, whereas Unity's texture property decodes the pixels.
                var t = new Texture2D(2, 2) { name = AssetName };
                t.LoadImage(bytes);
                return t;
            }
        }

        public AudioClip audioClip => _clip ??= isDone ? AudioClip.FromData(AssetName, _bytes) : null;

        /// <summary>The downloaded bytes as a bundle whose main asset is an AudioClip of sound data, else a TextAsset of them.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if ((object)_bundle == null && isDone && string.IsNullOrEmpty(_error))
                    _bundle = new AssetBundle(AssetName, _bytes);
                return _bundle;
            }
        }

        public void Dispose() { if (!_task.IsCompleted) _cts.Cancel(); }
    }

    public class WWWForm
    {
        readonly string _boundary = "----HeadlessFormBoundary" + Guid.NewGuid().ToString("N");
        readonly MemoryStream _body = new MemoryStream();

        void Write(string s) { var b = Encoding.UTF8.GetBytes(s); _body.Write(b, 0, b.Length); }

        public void AddField(string fieldName, string value)
        {
            Write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"\r\n"
                + "Content-Type: text/plain; charset=utf-8\r\n\r\n" + value + "\r\n");
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            Write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + (fileName ?? "file.dat") + "\"\r\n"
                + "Content-Type: " + (mimeType ?? "application/octet-stream") + "\r\n\r\n");
            _body.Write(contents ?? new byte[0], 0, contents?.Length ?? 0);
            Write("\r\n");
        }

        public byte[] data
        {
            get
            {
                var end = Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n");
                var all = new byte[_body.Length + end.Length];
                Array.Copy(_body.ToArray(), all, (int)_body.Length);
                Array.Copy(end, 0, all, (int)_body.Length, end.Length);
                return all;
            }
        }

        /// <summary>
        /// This stub always declares multipart/form-data, whereas Unity's WWWForm uses
        /// application/x-www-form-urlencoded while only text fields were added.
        /// </summary>
        public Dictionary<string, string> headers =>
            new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + _boundary } };
    }

    public class AssetBundle : Object
    {
        readonly Object _main;

        internal AssetBundle(string name, byte[] bytes)
        {
            this.name = name;
            // A bundle of sound data (WAV or Ogg) holds an AudioClip, as the game's sound bundles do.
            bool sound = bytes != null && bytes.Length >= 4 && (Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" || Encoding.ASCII.GetString(bytes, 0, 4) == "OggS");
            // Any bytes make a bundle here. Sound data becomes an AudioClip and anything else a
            // TextAsset, whereas Unity reads its own bundle format and fails on other data.
            _main = sound ? AudioClip.FromData(name, bytes) : new TextAsset(bytes) { name = name };
        }

        public Object mainAsset => _main;
        public Object Load(string name) => _main != null && _main.name == name ? _main : null;
        public Object Load(string name, Type type) => type.IsInstanceOfType(_main) ? Load(name) : null;
        public Object[] LoadAll() => _main != null ? new[] { _main } : new Object[0];
        public Object[] LoadAll(Type type) => _main != null && type.IsInstanceOfType(_main) ? new[] { _main } : new Object[0];
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && _main != null) DestroyImmediate(_main, true);
            DestroyImmediate(this, true);
        }
    }
}
