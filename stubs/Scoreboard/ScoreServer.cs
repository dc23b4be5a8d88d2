// Stand-in for the game's online scores server (the real one can't be had), on loopback.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ScoreboardStandIn
{
    public sealed class ScoreServer : IDisposable
    {
        private const int PageSize = 10;

        private sealed record Entry(string Id, string Name, int Score, long Time, long Seq);

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _secret;
        private readonly List<Entry> _entries = new List<Entry>(); // kept sorted; guarded by itself
        private long _nextSeq;

        public ScoreServer(int port, string secret)
        {
            _secret = secret ?? throw new ArgumentNullException(nameof(secret));
            _listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            _listener.Close();
        }

        public void Dispose() => Stop();

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = await _listener.GetContextAsync().ConfigureAwait(false);
                    _ = Task.Run(() => Handle(context));
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            string body = "{}";
            try
            {
                status = Route(context.Request, ref body);
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException
                || e is FormatException || e is KeyNotFoundException)
            {
                status = 400; // malformed JSON or missing/mistyped fields
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // client went away or the server is stopping
            }
        }

        private int Route(HttpListenerRequest request, ref string body)
        {
            string[] parts = request.RawUrl.Split('?')[0].Split('/');
            if (parts.Length < 4 || parts[0] != "" || parts[1] != "api" || parts[2] != "v1")
            {
                return 404;
            }
            bool post = request.HttpMethod == "POST";
            if (post && parts.Length == 4 && parts[3] == "record")
            {
                return Record(ReadJson(request), ref body);
            }
            if (post && parts.Length == 4 && parts[3] == "reset")
            {
                return Reset(ReadJson(request));
            }
            if (request.HttpMethod == "GET" && parts.Length == 6 && parts[3] == "scores")
            {
                int page;
                if (!int.TryParse(parts[4], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out page) || page < 0)
                {
                    return 400;
                }
                lock (_entries)
                {
                    body = PageJson(page, Uri.UnescapeDataString(parts[5]));
                }
                return 200;
            }
            return 404;
        }

        private static JsonElement ReadJson(HttpListenerRequest request)
        {
            using (JsonDocument doc = JsonDocument.Parse(request.InputStream))
            {
                return doc.RootElement.Clone();
            }
        }

        private int Record(JsonElement json, ref string body)
        {
            string id = json.GetProperty("id").GetString();
            string name = json.GetProperty("name").GetString();
            int score = json.GetProperty("score").GetInt32();
            if (!ChecksumMatches(json, id + "." + name + "." + score.ToString(CultureInfo.InvariantCulture) + "." + _secret))
            {
                return 403;
            }
            lock (_entries)
            {
                Entry entry = new Entry(id, name, score, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), _nextSeq++);
                int index = _entries.BinarySearch(entry, Comparer<Entry>.Create(Compare));
                index = index < 0 ? ~index : index;
                _entries.Insert(index, entry);
                body = PageJson(index / PageSize, id);
            }
            return 200;
        }

        private int Reset(JsonElement json)
        {
            string id = json.GetProperty("id").GetString();
            if (!ChecksumMatches(json, id + "." + _secret))
            {
                return 403;
            }
            lock (_entries)
            {
                _entries.RemoveAll(e => e.Id == id);
            }
            return 200;
        }

        private static bool ChecksumMatches(JsonElement json, string key)
        {
            JsonElement given;
            string expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
            return json.TryGetProperty("checksum", out given) && given.ValueKind == JsonValueKind.String
                && given.GetString() == expected;
        }

        // Score descending, then newer time first, then later insertion first.
        private static int Compare(Entry a, Entry b)
        {
            int c = b.Score.CompareTo(a.Score);
            c = c != 0 ? c : b.Time.CompareTo(a.Time);
            return c != 0 ? c : b.Seq.CompareTo(a.Seq);
        }

        // Caller holds the _entries lock.
        private string PageJson(int page, string id)
        {
            var scores = _entries.Skip((int)Math.Min((long)page * PageSize, int.MaxValue)).Take(PageSize)
                .Select(e => new { score = e.Score, time = e.Time, name = e.Name, self = e.Id == id });
            return JsonSerializer.Serialize(new { scores, page });
        }
    }
}
