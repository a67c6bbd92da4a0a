// Stand-in for BestHTTP: requests sent through HttpClient (to GAME_SERVER when that environment variable is set,
// keeping their own path and query); the callback comes on the main thread, from the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        // Sent as an url-encoded form body.
        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        // The answer (or Error with a null response) is delivered in a later frame; a reset in between drops it.
        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            int generation = PluginLoop.Generation;
            PluginLoop.Hook();
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), WWW.Redirect(Uri.ToString()));
            if (fields.Count > 0)
                message.Content = new FormUrlEncodedContent(fields);
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                HTTPRequestStates state = HTTPRequestStates.Finished;
                try
                {
                    using (HttpResponseMessage answer = await client.SendAsync(message))
                        response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
                }
                catch (Exception e)
                {
                    state = e is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                    Exception = e;
                }
                PluginLoop.Post(() =>
                {
                    State = state;
                    if (Callback != null)
                        Callback(this, response);
                }, generation);
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(Data); }
        }
    }
}
