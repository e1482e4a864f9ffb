/*
 * Wraps one HttpClient behind IHttpClient, built over a default HttpClientHandler or over a
 * handler the caller supplies. Timeout and both calls pass straight through to it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Tools.Web
{
    /// <summary>
    /// IHttpClient over HttpClient; a caller may hand in the message handler that carries the requests.
    /// </summary>
    public class CustomHttpClient : IHttpClient
    {
        private readonly HttpClient _httpClient;

        public CustomHttpClient() : this(new HttpClientHandler())
        {
        }

        public CustomHttpClient(HttpMessageHandler handler)
        {
            _httpClient = new HttpClient(handler);
        }

        public TimeSpan Timeout
        {
            get { return _httpClient.Timeout; }
            set { _httpClient.Timeout = value; }
        }

        public Task<string> GetStringAsync(string url)
        {
            // A non-success status fails this task, whereas PostAsync returns the response
            // whatever its status.
            return _httpClient.GetStringAsync(url);
        }

        public Task<HttpResponseMessage> PostAsync(string url, HttpContent content)
        {
            return _httpClient.PostAsync(url, content);
        }
    }
}
