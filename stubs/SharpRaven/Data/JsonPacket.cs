// Stand-in for SharpRaven's JsonPacket: the event as it is sent.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SharpRaven.Data
{
    public class JsonPacket
    {
        public JsonPacket(SentryEvent @event, IDictionary<string, string> tags, string release)
        {
            Exception exception = @event.Exception;
            Message = exception?.ToString();
            // Carries only the type and message, unlike SharpRaven, which also sends the stack
            // trace.
            Exceptions = exception == null
                ? null
                : new[] { new ExceptionValue { Type = exception.GetType().FullName, Value = exception.Message } };
            Tags = new Dictionary<string, string>(tags);
            Release = release;
        }

        [JsonProperty("event_id")]
        public string EventId { get; } = Guid.NewGuid().ToString("N");

        [JsonProperty("timestamp")]
        public string Timestamp { get; } = DateTime.UtcNow.ToString("s");

        /// <summary>
        /// Fixed to "error" here; SharpRaven takes the level from the event.
        /// </summary>
        [JsonProperty("level")]
        public string Level => "error";

        [JsonProperty("platform")]
        public string Platform => "csharp";

        [JsonProperty("server_name")]
        public string ServerName { get; set; } = Environment.MachineName;

        [JsonProperty("release")]
        public string Release { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("tags")]
        public IDictionary<string, string> Tags { get; set; }

        [JsonProperty("user")]
        public SentryUser User { get; set; }

        [JsonProperty("exception")]
        public ExceptionValue[] Exceptions { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public class ExceptionValue
        {
            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("value")]
            public string Value { get; set; }
        }
    }
}
