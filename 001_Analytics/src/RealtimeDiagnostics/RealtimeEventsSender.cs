/*
 * Sends push-notification show, click and close events as JSON to a real-time events API. The
 * endpoint is chosen once from the environment, as in the diagnostics sender: only Staging uses
 * the staging endpoint. Send maps each of the three event types to an action string and builds a
 * RealtimeEvent with the fixed application "product-updater" plus the country and user given at
 * construction. Posts are not awaited; each in-flight task is kept in a list guarded by a lock and
 * removed by its continuation. Any other event type makes Send return false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Analytics.Events;
using Analytics.Events.ProductUpdater;
using Common.Tools;
using Newtonsoft.Json;

namespace Analytics.RealtimeDiagnostics
{
    public class RealtimeEventsSender : IAnalyticsSender
    {
        private readonly Uri _stagingApiEndpoint = new Uri("http://staging-analytics.example/api/v1.0/RealTimeEvents/");
        private readonly Uri _productionApiEndpoint = new Uri("https://analytics.example/api/v1.0/RealTimeEvents/");
        private readonly HttpClient _httpClient;
        private readonly string _country;
        private readonly string _userId;
        private readonly Uri _baseAddress;
        /// <summary>
        /// Holds posts that have started and whose continuation has not yet run. It is touched only
        /// inside lock (_locker).
        /// </summary>
        private readonly List<Task> _runningRequests = new List<Task>();
        private readonly object _locker = new object();

        public RealtimeEventsSender(HttpClient httpClient, string country, string userId,
            IEnvironmentProvider environmentProvider)
        {
            _httpClient = httpClient;
            _baseAddress = GetBaseAddress(environmentProvider);
            _country = country;
            _userId = userId;
        }

        public bool Send(IEvent @event)
        {
            switch (@event)
            {
                case PushNotificationShow pushNotificationShow:
                    SendEvent(BuildEvent(pushNotificationShow.Id, "show", pushNotificationShow.Variant));
                    break;
                case PushNotificationClick pushNotificationClick:
                    SendEvent(BuildEvent(pushNotificationClick.Id, "click", pushNotificationClick.Variant));
                    break;
                case PushNotificationClose pushNotificationClose:
                    SendEvent(BuildEvent(pushNotificationClose.Id, "close", pushNotificationClose.Variant));
                    break;
                default:
                    return false;
            }
            return true;
        }

        private RealtimeEvent BuildEvent(string id, string action, string variant)
        {
            return new RealtimeEvent()
            {
                Id = id,
                Variant = variant,
                Action = action,
                Application = "product-updater",
                Country = _country,
                UserId = _userId
            };
        }

        private void SendEvent(RealtimeEvent @event)
        {
            // Serialization throws JsonSerializationException here if any RealtimeEvent property
            // is null, because each is marked DisallowNull. This happens on the caller's thread
            // and before any post is made.
            var content = new StringContent(JsonConvert.SerializeObject(@event), Encoding.UTF8,
                "application/json");
            var runningRequestTask = _httpClient.PostAsync(_baseAddress.AbsoluteUri, content);
            // Adding before ContinueWith is attached means the continuation always finds the task
            // to remove. That continuation may run on another thread as soon as the post finishes.
            AddRunningRequest(runningRequestTask);
            runningRequestTask.ContinueWith(task =>
            {
                
                var hasError = task.IsFaulted;
                
                RemoveRunningRequest(runningRequestTask);
            });
        }
        
        private void AddRunningRequest(Task task)
        {
            lock (_locker)
            {
                _runningRequests.Add(task);
            }
        }

        private void RemoveRunningRequest(Task result)
        {
            lock (_locker)
            {
                // Task equality is by reference, so only the exact task added by SendEvent is
                // dropped.
                if (_runningRequests.Contains(result))
                {
                    _runningRequests.Remove(result);
                }
            }
        }

        private Uri GetBaseAddress(IEnvironmentProvider environmentProvider)
        {
            var currentEnvironment = environmentProvider.GetEnvironment();

            return currentEnvironment != ApplicationEnvironment.Staging
                ? _productionApiEndpoint
                : _stagingApiEndpoint;
        }
    }

    /// <summary>
    /// Body of one real-time event. DisallowNull makes Json.NET reject a null in any property, both
    /// when writing and when reading.
    /// </summary>
    public class RealtimeEvent
    {
        [JsonProperty(Required = Required.DisallowNull)]
        public string UserId { get; set; }
        
        [JsonProperty(Required = Required.DisallowNull)]
        public string Action { get; set; }
        
        [JsonProperty(Required = Required.DisallowNull)]
        public string Application { get; set; }
        
        [JsonProperty(Required = Required.DisallowNull)]
        public string Country { get; set; }
        
        [JsonProperty(Required = Required.DisallowNull)]
        public string Id { get; set; }
        
        [JsonProperty(Required = Required.DisallowNull)]
        public string Variant { get; set; }
    }
}
