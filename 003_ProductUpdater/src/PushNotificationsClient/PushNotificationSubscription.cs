using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Tools.Web;
using Newtonsoft.Json;

namespace PushNotificationsClient
{
    /// <summary>
    /// Long-polls the notification service at {baseUri}/api/v1.0/notifications?region=..&amp;userId=..:
    /// the service holds the request until it has notifications for the user, then answers them as a
    /// JSON array (empty or no content when it has none). A poll that outlives
    /// LongPollingConnectionTimeout is polled again at once; a failed one, after RetryTimeout.
    /// </summary>
    public class PushNotificationSubscription
    {
        private readonly string _baseUri;
        private readonly string _region;
        private readonly string _userId;
        private readonly HttpClientFactory _httpClientFactory;

        public PushNotificationSubscription(string baseUri, string region, string userId, HttpClientFactory httpClientFactory)
        {
            _baseUri = baseUri;
            _region = region;
            _userId = userId;
            _httpClientFactory = httpClientFactory;
        }

        public TimeSpan RetryTimeout { get; set; } = TimeSpan.FromMinutes(30);

        public TimeSpan LongPollingConnectionTimeout { get; set; } = TimeSpan.FromMinutes(35);

        /// <summary>Polls until cancelled, handing each notification to onNotification and each failure to onFailure.</summary>
        public void Listen(Action<PushNotification> onNotification, Action<Exception> onFailure, CancellationToken cancellation = default(CancellationToken))
        {
            HttpClient client = _httpClientFactory.Create(LongPollingConnectionTimeout);
            string url = string.Format("{0}/api/v1.0/notifications?region={1}&userId={2}",
                _baseUri, Uri.EscapeDataString(_region), Uri.EscapeDataString(_userId));

            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    string json = client.GetStringAsync(url).GetAwaiter().GetResult();
                    List<PushNotification> notifications = JsonConvert.DeserializeObject<List<PushNotification>>(json);
                    notifications?.ForEach(onNotification);
                }
                catch (TaskCanceledException)
                {
                    // the long poll timed out with nothing to tell: poll again
                }
                catch (Exception e)
                {
                    onFailure(e);
                    cancellation.WaitHandle.WaitOne(RetryTimeout);
                }
            }
        }
    }
}
