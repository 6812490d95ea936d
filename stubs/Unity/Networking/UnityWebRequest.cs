// Stand-in for UnityEngine.Networking's UnityWebRequest, its download handlers, UnityWebRequestTexture and
// UnityWebRequestMultimedia: http(s) goes through HttpClient (this machine is offline, so such requests end
// as a ConnectionError); file:// is read from disk. SendWebRequest returns an AsyncOperation a coroutine
// can yield on.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// Nothing in this stub adds to this dictionary, since it has no SetRequestHeader as Unity
        /// has, so the loop in Run sends no custom headers.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
        Task<(Result result, string error, byte[] data)> task;
        bool finished;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler = null)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        Result outcome = Result.InProgress;
        string errorText;
        DownloadHandler handler;
        /// <summary>
        /// Unity feeds the handler as bytes arrive, but here the handler gets the whole body at
        /// once, and only when downloadHandler, result or error is read after the transfer ends.
        /// </summary>
        public DownloadHandler downloadHandler { get { Poll(); return handler; } set => handler = value; }
        public Result result { get { Poll(); return outcome; } }
        public string error { get { Poll(); return errorText; } }
        public long responseCode { get; private set; }

        // Once the transfer has ended, hands the bytes to the download handler on the calling (main) thread.
        bool Poll()
        {
            if (finished) return true;
            if (task == null || !task.IsCompleted) return false;
            finished = true;
            byte[] data;
            (outcome, errorText, data) = task.Result;
            if (data != null) handler?.Receive(data);
            if (outcome == Result.Success && handler != null && handler.error != null)
            {
                outcome = Result.DataProcessingError;
                errorText = handler.error;
            }
            return true;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its parameters cannot be changed");
            operation = new UnityWebRequestAsyncOperation(this);
            task = Run();
            // The operation reads as done once the transfer ends; the bytes are handed over on the main thread.
            task.ContinueWith(_ => operation.Complete());
            return operation;
        }

        async Task<(Result, string, byte[])> Run()
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) return (Result.ConnectionError, "Cannot connect to destination host", null);
                    byte[] file = await File.ReadAllBytesAsync(uri.LocalPath);
                    responseCode = 200;
                    return (Result.Success, null, file);
                }
                using var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                foreach (var header in headers)
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using HttpResponseMessage response = await client.SendAsync(message, cancel.Token);
                responseCode = (long)response.StatusCode;
                byte[] data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                if (!response.IsSuccessStatusCode)
                    return (Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase, data);
                return (Result.Success, null, data);
            }
            catch (OperationCanceledException)
            {
                return (Result.ConnectionError, "Request timeout", null);
            }
            catch (Exception e)
            {
                return (Result.ConnectionError, ConnectionErrorText(e), null);
            }
        }

        static string ConnectionErrorText(Exception e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
                if (inner is SocketException socket && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.TryAgain || socket.SocketErrorCode == SocketError.NoData))
                    return "Cannot resolve destination host";
            return "Cannot connect to destination host";
        }

        public void Dispose()
        {
            handler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        /// <summary>
        /// The request argument is dropped, so this operation has no webRequest property, unlike
        /// Unity's.
        /// </summary>
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
        public string error { get; protected set; }
        internal virtual void Receive(byte[] bytes) => data = bytes;
        public virtual void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    // Decodes the downloaded image into a Texture2D.
    public class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;
        Texture2D content;

        public DownloadHandlerTexture(bool readable) { this.readable = readable; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            var decoded = new Texture2D(2, 2);
            if (decoded.LoadImage(bytes, !readable)) content = decoded;
            else error = "Failed to decode the downloaded image";
        }

        public Texture2D texture => content;

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    // A clip for the downloaded file: audio plays nothing here, so the clip is a named placeholder.
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        AudioClip clip;

        public DownloadHandlerAudioClip(string uri, AudioType audioType) { this.uri = uri; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            // The bytes are not decoded and audioType is ignored: the clip has one sample, one
            // channel and 44100 Hz, where Unity decodes the file into a real clip.
            clip = AudioClip.Create(Path.GetFileNameWithoutExtension(new Uri(uri).LocalPath), 1, 1, 44100, false);
        }

        public AudioClip audioClip => clip;

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable));
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType));
    }
}
