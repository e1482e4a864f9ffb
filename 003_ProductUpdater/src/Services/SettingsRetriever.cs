using System;
using Common.Tools.Web;
using SharpRaven;
using SharpRaven.Data;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Downloads the remote settings JSON. A failure is reported to the crash client and gives "{}",
    /// so that the Settings keep their defaults.
    /// </summary>
    public class SettingsRetriever
    {
        private readonly RavenClient _ravenClient;
        private readonly IHttpClient _httpClient;

        public SettingsRetriever(RavenClient ravenClient, IHttpClient httpClient = null)
        {
            _ravenClient = ravenClient;
            _httpClient = httpClient ?? new CustomHttpClient();
        }

        public string GetSettings(string url)
        {
            try
            {
                return _httpClient.GetStringAsync(url).Result;
            }
            catch (Exception ex)
            {
                _ravenClient?.Capture(new SentryEvent(ex));
                return "{}";
            }
        }
    }
}
