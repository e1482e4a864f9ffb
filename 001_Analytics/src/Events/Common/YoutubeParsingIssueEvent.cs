/*
 * Event pairing a URL with a free-form type string; the example passes "signature" as the type.
 */
using System;

namespace Analytics.Events.Common
{
    public class YoutubeParsingIssueEvent : IEvent
    {
        public Uri Url { get; }

        public string Type { get; }

        public YoutubeParsingIssueEvent(Uri url, string type)
        {
            Url = url;
            Type = type;
        }
    }
}
