// Stand-in for the SharpRaven crash-report client (RavenClient): Capture posts the event as JSON to the
// store address the DSN names (scheme://host/api/<project>/store/), with the DSN's public key in X-Sentry-Auth.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        private readonly HttpClient _httpClient;
        private readonly Uri _storeUri;
        private readonly string _publicKey;

        /// <param name="dsn">scheme://publicKey@host/projectId</param>
        /// <param name="handler">carries the requests (tests hand in their own).</param>
        public RavenClient(string dsn, HttpMessageHandler handler = null)
        {
            var dsnUri = new Uri(dsn);
            _publicKey = dsnUri.UserInfo.Split(':')[0];
            _storeUri = new UriBuilder(dsnUri.Scheme, dsnUri.Host, dsnUri.Port, "/api" + dsnUri.AbsolutePath.TrimEnd('/') + "/store/").Uri;
            _httpClient = new HttpClient(handler ?? new HttpClientHandler());
        }

        public IDictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        public string Release { get; set; }

        /// <summary>Called with each request before it goes; what it returns is sent.</summary>
        public Func<Requester, Requester> BeforeSend { get; set; }

        /// <summary>Sends the event; returns its id, or null when it could not be sent.</summary>
        public string Capture(SentryEvent @event)
        {
            try
            {
                var requester = new Requester(new JsonPacket(@event, Tags, Release));
                if (BeforeSend != null)
                {
                    requester = BeforeSend(requester);
                }

                var request = new HttpRequestMessage(HttpMethod.Post, _storeUri)
                {
                    Content = new StringContent(requester.Packet.ToJson(), Encoding.UTF8, "application/json")
                };
                request.Headers.TryAddWithoutValidation("X-Sentry-Auth",
                    "Sentry sentry_version=7, sentry_client=raven-stand-in/1.0, sentry_key=" + _publicKey);
                _httpClient.SendAsync(request).Result.EnsureSuccessStatusCode();
                return requester.Packet.EventId;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
