/*
 * JSON body for one YouTube parsing issue, with lower-case property names url, country and type.
 */
using Newtonsoft.Json;

namespace Analytics.RealtimeDiagnostics
{
    public class YoutubeParsingIssue
    {
        [JsonProperty("url")] public string Url { get; set; }

        [JsonProperty("country")] public string Country { get; set; }

        [JsonProperty("type")] public string Type { get; set; }
    }
}
