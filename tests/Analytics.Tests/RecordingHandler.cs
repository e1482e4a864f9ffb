/*
 * Captures each request sent through Client() as its URI string paired with its body text, and
 * answers at once with an empty 200 OK response.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Analytics.Tests
{
    /// <summary>Records every request (address and body) and answers it with 200 OK; nothing leaves the machine.</summary>
    public class RecordingHandler : HttpMessageHandler
    {
        /// <summary>
        /// Each entry pairs the URI with the body, or null when the request had no content; entries
        /// are added under a lock on this list.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Blocks on the content read so the body is stored before the response is returned.
            string body = request.Content == null ? null : request.Content.ReadAsStringAsync().Result;
            lock (Requests)
            {
                Requests.Add(new KeyValuePair<string, string>(request.RequestUri.ToString(), body));
            }
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
        }

        public HttpClient Client()
        {
            return new HttpClient(this);
        }
    }
}
