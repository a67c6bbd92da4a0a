// Stand-in for Unity's WWW and WWWForm (engine not on this machine): real HTTP through HttpClient. When the environment
// variable GAME_SERVER is set, every request goes to that address with its own path and query.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Task task;
        byte[] responseBytes = new byte[0];
        string responseError;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            task = Receive(Send(url, form == null ? HttpMethod.Get : HttpMethod.Post, form?.fields));
        }

        // Sends to the address GAME_SERVER names, keeping the request's own path and query; fields go as an url-encoded
        // form body. Shared with the BestHTTP stand-in.
        internal static Task<HttpResponseMessage> Send(string url, HttpMethod method, List<KeyValuePair<string, string>> fields)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            Uri uri;
            if (!string.IsNullOrEmpty(server) && Uri.TryCreate(url, UriKind.Absolute, out uri))
                url = server.TrimEnd('/') + uri.PathAndQuery;
            var request = new HttpRequestMessage(method, url);
            if (fields != null && fields.Count > 0)
                request.Content = new FormUrlEncodedContent(fields);
            return client.SendAsync(request);
        }

        async Task Receive(Task<HttpResponseMessage> sending)
        {
            try
            {
                using (HttpResponseMessage response = await sending.ConfigureAwait(false))
                {
                    responseBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        responseError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                responseError = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        // A coroutine yielding the request resumes once it has finished: the frame waits for the answer, so the
        // reply arrives in a fixed number of frames however fast the host steps.
        public override bool keepWaiting
        {
            get
            {
                task.Wait();
                return false;
            }
        }

        public string error
        {
            get { return isDone ? responseError : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? responseBytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public void Dispose()
        {
        }
    }
}
