// Stand-in for BestHTTP: requests sent through the WWW stand-in's HttpClient (to GAME_SERVER when that environment
// variable is set, keeping their own path and query); the callback comes on the main thread, from the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Processing, Finished, Error, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private readonly Uri uri;
        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPMethods MethodType { get; set; }
        public HTTPRequestStates State { get; private set; }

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
            HttpMethod method = MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get;
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                HTTPRequestStates state = HTTPRequestStates.Finished;
                try
                {
                    using (HttpResponseMessage answer = await WWW.Send(uri.ToString(), method, fields))
                        response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
                }
                catch (Exception e)
                {
                    state = e is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                }
                PluginLoop.Post(() =>
                {
                    State = state;
                    callback?.Invoke(this, response);
                }, generation);
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, byte[] data)
        {
            IsSuccess = (statusCode >= 200 && statusCode < 300) || statusCode == 304;
            DataAsText = Encoding.UTF8.GetString(data);
        }

        public bool IsSuccess { get; }
        public string DataAsText { get; }
    }
}
