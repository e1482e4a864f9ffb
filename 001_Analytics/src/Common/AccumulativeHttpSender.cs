using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Analytics.Common
{
    /// <summary>
    /// Collects events and posts them to the endpoint as one JSON array once the batch is full,
    /// or at once when asked to (waiting for the post when asked to send synchronously).
    /// </summary>
    public class AccumulativeHttpSender
    {
        private readonly HttpClient _httpClient;
        private readonly Uri _endpoint;
        private readonly int _batchSize;
        private readonly List<object> _events = new List<object>();
        private readonly object _locker = new object();

        public AccumulativeHttpSender(HttpClient httpClient, Uri endpoint, int batchSize)
        {
            _httpClient = httpClient;
            _endpoint = endpoint;
            _batchSize = batchSize;
        }

        public void Send(object @event, bool sendImmediately, bool sendSynchronously)
        {
            string batch;
            lock (_locker)
            {
                _events.Add(@event);
                if (!sendImmediately && _events.Count < _batchSize) return;
                batch = JsonConvert.SerializeObject(_events);
                _events.Clear();
            }

            var content = new StringContent(batch, Encoding.UTF8, "application/json");
            Task sending = _httpClient.PostAsync(_endpoint, content).ContinueWith(task =>
            {
                var hasErrors = task.IsFaulted;
            });
            if (sendSynchronously)
            {
                sending.Wait();
            }
        }
    }
}
