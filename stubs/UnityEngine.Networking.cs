// Stand-in for Unity's web requests (UnityEngine.Networking): UnityWebRequest over HttpClient. The request
// runs on the thread pool; the main thread sees its completion through isDone (e.g. a coroutine waiting on
// SendWebRequest()).
using System;
using System.Buffers.Binary;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        // Made whole by the thread that finishes the request, then published once and only read.
        private sealed class Outcome
        {
            public long code;
            public string error;
            public bool network;
            public byte[] body;
        }

        private static readonly HttpClient client = new HttpClient();
        internal readonly string url, method;
        private readonly HttpContent content;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private Outcome outcome;
        private bool sent;

        internal UnityWebRequest(string url, string method, HttpContent content, DownloadHandler handler)
        {
            (this.url, this.method, this.content) = (url, method, content);
            downloadHandler = handler;
            handler.request = this;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", null, new DownloadHandler());

        public static UnityWebRequest Post(string url, WWWForm form)
            => new UnityWebRequest(url, "POST", new FormUrlEncodedContent(form.fields), new DownloadHandler());

        public DownloadHandler downloadHandler { get; }
        public bool isDone => Volatile.Read(ref outcome) is not null;
        public long responseCode => Volatile.Read(ref outcome)?.code ?? 0;
        public bool isNetworkError => Volatile.Read(ref outcome)?.network ?? false;
        public bool isHttpError => responseCode >= 400;
        public string error => Volatile.Read(ref outcome)?.error;
        internal byte[] Body => Volatile.Read(ref outcome)?.body;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call only returns another operation on the same request, while Unity's
            // UnityWebRequest throws when a request is sent again.
            if (!sent)
            {
                sent = true;
                Task.Run(Send);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Send()
        {
            var result = new Outcome();
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
                using HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false);
                result.code = (long)response.StatusCode;
                result.body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                result.error = result.code >= 400 ? "HTTP/1.1 " + result.code + " " + response.ReasonPhrase : null;
            }
            catch (Exception e)
            {
                result = new Outcome { network = true, error = e.Message };
            }
            Volatile.Write(ref outcome, result);
        }

        public void Dispose() => cancel.Cancel();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => this.request = request;

        protected override bool CheckDone() => request.isDone;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", null, new DownloadHandlerTexture());
    }

    public class DownloadHandler
    {
        internal UnityWebRequest request;

        internal DownloadHandler()
        {
        }

        public byte[] data => request.Body;
        public string text => data is null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D made;

        internal DownloadHandlerTexture()
        {
        }

        // A texture sized from the PNG header (IHDR width and height) and named by the URL's last
        // segment; null when the data is not a PNG.
        public Texture2D texture
        {
            get
            {
                // Only PNG bytes give a texture here, and only the header's width and height are
                // read, not the pixels. Unity's texture handler also decodes JPEG and loads the
                // image itself.
                byte[] d = data;
                if (made is null && d is not null && d.Length >= 24 && d[0] == 0x89 && Encoding.ASCII.GetString(d, 1, 3) == "PNG"
                    && Encoding.ASCII.GetString(d, 12, 4) == "IHDR")
                {
                    made = new Texture2D(BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(20)))
                    {
                        name = request.url.Substring(request.url.LastIndexOf('/') + 1),
                    };
                }
                return made;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }
}
