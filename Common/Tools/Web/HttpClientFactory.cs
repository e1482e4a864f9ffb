using System;
using System.Net.Http;

namespace Common.Tools.Web
{
    /// <summary>
    /// Makes a new HttpClient with the given timeout over the handler it was made with.
    /// </summary>
    public class HttpClientFactory
    {
        private readonly Func<HttpMessageHandler> _createHandler;

        public HttpClientFactory() : this(() => new HttpClientHandler())
        {
        }

        public HttpClientFactory(Func<HttpMessageHandler> createHandler)
        {
            _createHandler = createHandler;
        }

        public HttpClient Create(TimeSpan timeout)
        {
            return new HttpClient(_createHandler()) { Timeout = timeout };
        }
    }
}
