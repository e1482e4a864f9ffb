/*
 * Reports YouTube parsing problems to a diagnostics API. The target base address is picked once,
 * in the constructor, from the environment provider: only Staging gets the staging endpoint, and
 * any other value gets production. Send handles only YoutubeParsingIssueEvent and returns false
 * for everything else. It posts a JSON body with the URL, the country fixed at construction and
 * the issue type.
 */
using System;
using System.Text;
using Analytics.Events;
using Analytics.Events.Common;
using Common.Tools;
using Newtonsoft.Json;
using System.Net.Http;

namespace Analytics.RealtimeDiagnostics
{
    public class RealtimeDiagnosticsSender : IAnalyticsSender
    {
        private readonly Uri _stagingApiEndpoint = new Uri("http://staging-analytics.example/api/v1.0/diagnostics/");
        private readonly Uri _productionApiEndpoint = new Uri("https://analytics.example/api/v1.0/diagnostics/");
        private readonly HttpClient _httpClient;
        private readonly string _country;
        private readonly Uri _baseAddress;

        public RealtimeDiagnosticsSender(HttpClient httpClient, string country, IEnvironmentProvider environmentProvider)
        {
            _httpClient = httpClient;
            // Field initializers run before the constructor body, so both endpoints already exist
            // when GetBaseAddress reads them.
            _baseAddress = GetBaseAddress(environmentProvider);
            _country = country;
        }

        public bool Send(IEvent @event)
        {
            switch (@event)
            {
                case YoutubeParsingIssueEvent youtubeParsingIssue:
                    SendYoutubeParsingEvent(youtubeParsingIssue.Url.ToString(), _country, youtubeParsingIssue.Type);
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void SendYoutubeParsingEvent(string url, string country, string issueType)
        {
            var body = new YoutubeParsingIssue
            {
                Url = url,
                Country = country,
                Type = issueType
            };
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            // Both base addresses end in "/", so "youtube" is appended to the path ("diagnostics/"
            // becomes "diagnostics/youtube"). Without the trailing slash it would replace the last
            // segment instead. The post is not awaited.
            _httpClient.PostAsync(new Uri(_baseAddress, "youtube"), content);
        }

        private Uri GetBaseAddress(IEnvironmentProvider environmentProvider)
        {
            var currentEnvironment = environmentProvider.GetEnvironment();

            return currentEnvironment != ApplicationEnvironment.Staging
                ? _productionApiEndpoint
                : _stagingApiEndpoint;
        }

    }
}
