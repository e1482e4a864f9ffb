// Stand-in for SharpRaven's SentryUser: who the report is about.
using Newtonsoft.Json;

namespace SharpRaven.Data
{
    public class SentryUser
    {
        public SentryUser(string id)
        {
            Id = id;
        }

        [JsonProperty("id")]
        public string Id { get; }
    }
}
