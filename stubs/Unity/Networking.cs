// Stand-in for the Unity engine: UnityWebRequest doing a real HTTP exchange with HttpClient.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        /// <summary>
        /// All requests share this one client, so each of them has a 10 second limit. When the
        /// limit passes, the send fails and the request ends as ConnectionError. Unity's
        /// UnityWebRequest has no time limit unless its timeout is set.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string _method;
        private readonly string _postData;
        private readonly string _contentType;
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation _operation;

        private UnityWebRequest(string url, string method, string postData, string contentType)
        {
            this.url = url;
            _method = method;
            _postData = postData;
            _contentType = contentType;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", null, null);

        public static UnityWebRequest Post(string url, string postData, string contentType)
        {
            return new UnityWebRequest(url, "POST", postData ?? "", contentType);
        }

        public string url { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be modified or sent again.");
            }
            _operation = new UnityWebRequestAsyncOperation();
            // Unlike Unity, the request goes to the address that Rewrite makes from url. With
            // UNITY_URL_REWRITE set, the host reached can differ from url, which keeps the value
            // it was given.
            string target = Rewrite(url);
            _operation.task = Task.Run(() => Exchange(target));
            return _operation;
        }

        // UNITY_URL_REWRITE=FROM=TO sends a URL starting with FROM to TO plus the rest of the URL.
        private static string Rewrite(string url)
        {
            string rule = Environment.GetEnvironmentVariable("UNITY_URL_REWRITE");
            int split = string.IsNullOrEmpty(rule) ? -1 : rule.IndexOf('=');
            if (split <= 0 || url == null)
            {
                return url;
            }
            string from = rule.Substring(0, split);
            return url.StartsWith(from, StringComparison.Ordinal) ? rule.Substring(split + 1) + url.Substring(from.Length) : url;
        }

        // Never throws: every outcome ends up in result and downloadHandler.
        private async Task Exchange(string target)
        {
            HttpResponseMessage response;
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(_method), target);
                if (_postData != null)
                {
                    ByteArrayContent content = new ByteArrayContent(Encoding.UTF8.GetBytes(_postData));
                    if (!string.IsNullOrEmpty(_contentType)
                        && !content.Headers.TryAddWithoutValidation("Content-Type", _contentType))
                    {
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    }
                    request.Content = content;
                }
                response = await _client.SendAsync(request, _abort.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                Finish(Result.ConnectionError, "");
                return;
            }
            using (response)
            {
                long code = (long)response.StatusCode;
                string body;
                try
                {
                    body = await response.Content.ReadAsStringAsync(_abort.Token).ConfigureAwait(false);
                }
                catch (Exception e) when (e is OperationCanceledException || e is HttpRequestException)
                {
                    Finish(Result.ConnectionError, "");
                    return;
                }
                catch (Exception)
                {
                    Finish(Result.DataProcessingError, "");
                    return;
                }
                if (code >= 400)
                {
                    Finish(Result.ProtocolError, body);
                }
                else
                {
                    Finish(Result.Success, body);
                }
            }
        }

        private void Finish(Result outcome, string body)
        {
            downloadHandler.text = body;
            result = outcome;
        }

        // Aborts a request still in flight.
        public void Dispose()
        {
            if (_operation != null && !_operation.isDone)
            {
                _abort.Cancel();
            }
        }
    }
}
