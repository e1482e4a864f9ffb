/*
 * The HTTP surface used here: a GET for text, a POST, and a settable timeout.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Tools.Web
{
    public interface IHttpClient
    {
        TimeSpan Timeout { get; set; }

        Task<string> GetStringAsync(string url);

        Task<HttpResponseMessage> PostAsync(string url, HttpContent content);
    }
}
