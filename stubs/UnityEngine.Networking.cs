// Stand-in for Unity's web access (UnityEngine.WWW, UnityEngine.Networking): the framework's
// System.Net does the real work over http(s), and file:// is read from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A GET, waited on as a CustomYieldInstruction; error is null on success.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> request;

        public WWW(string url)
        {
            this.url = url;
            Uri uri = new Uri(url);
            request = uri.IsFile ? File.ReadAllBytesAsync(uri.LocalPath) : Get(uri);
        }

        static async Task<byte[]> Get(Uri uri)
        {
            using (var response = await client.GetAsync(uri))
            {
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
        }

        public byte[] bytesData { get { return isDone && !request.IsFaulted ? request.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytesData); } }

        public Texture2D texture { get { return new Texture2D(bytesData); } }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler { }

    // Writes the body to that file while it arrives; its folder is made when missing.
    public class DownloadHandlerFile : DownloadHandler
    {
        internal readonly string path;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        HttpResponseMessage response;
        long expected = -1;
        long received;
        volatile bool done;

        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return done; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref received); } }
        public float downloadProgress { get { return expected > 0 ? (float)downloadedBytes / expected : done ? 1f : 0f; } }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public string GetResponseHeader(string name)
        {
            var r = response;
            if (r == null)
                return null;
            if (r.Headers.TryGetValues(name, out var values) || r.Content.Headers.TryGetValues(name, out values))
                return string.Join(",", values);
            return null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            try
            {
                response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                responseCode = (int)response.StatusCode;
                expected = response.Content.Headers.ContentLength ?? -1;
                if (!response.IsSuccessStatusCode)
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                // Only a DownloadHandlerFile keeps the body here; with any other handler the bytes
                // go to Stream.Null, whereas Unity's DownloadHandlerBuffer keeps them for data and
                // text.
                Stream target = downloadHandler is DownloadHandlerFile f ? new FileStream(f.path, FileMode.Create) : Stream.Null;
                using (target)
                using (var body = await response.Content.ReadAsStreamAsync(cancel.Token))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, cancel.Token);
                        Interlocked.Add(ref received, read);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                error = "Request aborted";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        public void Abort()
        {
            cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        public override bool keepWaiting { get { return !request.isDone; } }
    }
}
