// Stands in for Unity's web access (WWW, WWWForm, UnityWebRequest, DownloadHandlerBuffer): real HTTP through
// HttpClient, but only to hosts mapped by env STANDIN_HOSTS ("host=127.0.0.1:5080;..."): a mapped host goes to
// http://<mapped address><path and query>; an unmapped host, or no network, fails at once (no DNS lookup).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal class WebCall
    {
        /// <summary>
        /// Requests give up after 10 seconds here. Unity's UnityWebRequest has no timeout unless
        /// one is set.
        /// </summary>
        static HttpClient mClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Task mTask;
        public byte[] data;
        public string error;
        public long responseCode;
        public bool networkError;

        public WebCall(string method, string url, byte[] body)
        {
            var uri = new Uri(url.Trim());
            string hosts = Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "";
            string mapped = hosts.Split(';').Select(e => e.Split('=')).Where(e => e.Length == 2 && e[0].Trim().Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                .Select(e => e[1].Trim()).FirstOrDefault();
            if (mapped == null || Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("[Web] " + method + " " + url + " -> Cannot resolve destination host");
                networkError = true;
                error = "Cannot resolve destination host";
                mTask = Task.CompletedTask;
                return;
            }
            string target = "http://" + mapped + uri.PathAndQuery;
            Debug.Log("[Web] " + method + " " + url + " -> " + target);
            var request = new HttpRequestMessage(new HttpMethod(method), target);
            if (body != null)
                request.Content = new ByteArrayContent(body) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
            mTask = Task.Run(async () =>
            {
                try
                {
                    var response = await mClient.SendAsync(request);
                    data = await response.Content.ReadAsByteArrayAsync();
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400)
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    networkError = true;
                    error = "Cannot connect to destination host";
                    Debug.Log("[Web] " + target + ": " + e.Message);
                }
            });
        }

        // Waits for a request in flight (up to the timeout) when first asked: the reply lands on the frame the
        // game polls, however fast frames run.
        public WebCall Done { get { mTask.Wait(); return this; } }
    }

    public class WWWForm
    {
        List<string> mFields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            mFields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", mFields)); } }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        WebCall mCall;

        public WWW(string url) { mCall = new WebCall("GET", url, null); }

        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Reading isDone blocks until the reply is in, so it never gives false here. In Unity it
        /// gives false while the request runs.
        /// </summary>
        public bool isDone { get { return mCall.Done != null; } }
        public string error { get { return mCall.Done.error; } }
        public byte[] bytes { get { return mCall.Done.data ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Any bytes that came back give a blank 8 by 8 image here. Unity decodes the downloaded
        /// image.
        /// </summary>
        public Texture2D texture { get { return error == null ? new Texture2D(8, 8) : null; } }
        public void Dispose() { mCall = null; }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest mRequest;
        public override bool isDone { get { return mRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public string url, method;
        public DownloadHandler downloadHandler = new DownloadHandlerBuffer();
        byte[] mBody;
        WebCall mCall;

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            return new UnityWebRequest { url = url, method = "POST", mBody = form.data };
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            mCall = new WebCall(method, url, mBody);
            return new UnityWebRequestAsyncOperation { mRequest = this };
        }

        public bool isDone
        {
            get
            {
                if (mCall == null || mCall.Done == null)
                    return false;
                // The reply reaches downloadHandler.data only when isDone, isNetworkError or error
                // is read. Until then it stays null, even after the request has finished.
                if (downloadHandler != null)
                    downloadHandler.data = mCall.data;
                return true;
            }
        }

        public bool isNetworkError { get { return isDone && mCall.networkError; } }
        public string error { get { return isDone ? mCall.error : null; } }
        public void Dispose() { mCall = null; }
    }
}
