/*
 * Turns each GoogleAnalyticsEvent into a form body and posts it without waiting; every other event
 * is answered with false and sends nothing.
 */
using System;
using System.Net.Http;
using Analytics.Events;

namespace Analytics.Google
{
    /// <summary>
    /// Sends one measurement-protocol event hit for each GoogleAnalyticsEvent.
    /// </summary>
    public class GoogleAnalyticsSender : IAnalyticsSender
    {
        /// <summary>
        /// Every hit carries this tracking id together with the client id given at construction.
        /// </summary>
        private const string TrackingId = "UA-00000000-1";
        private readonly Uri _endpoint = new Uri("https://www.google-analytics.com/collect");
        private readonly HttpClient _httpClient;
        private readonly string _clientId;

        public GoogleAnalyticsSender(HttpClient httpClient, string clientId)
        {
            _httpClient = httpClient;
            _clientId = clientId;
        }

        public bool Send(IEvent @event)
        {
            // The as-cast yields null for any other IEvent and for null input, and that path
            // returns before a request is built.
            var googleAnalyticsEvent = @event as GoogleAnalyticsEvent;
            if (googleAnalyticsEvent == null)
            {
                return false;
            }

            HttpContent content = Build.HttpContentForGoogleAnalytics
                .WithTrackingId(TrackingId)
                .WithClientId(_clientId)
                .WithEvent(googleAnalyticsEvent)
                .Create();
            // The post is started and not awaited, so a true result means the hit was handed to
            // HttpClient, not that it arrived.
            _httpClient.PostAsync(_endpoint, content).ContinueWith(task =>
            {
                var hasErrors = task.IsFaulted;
            });
            return true;
        }
    }
}
