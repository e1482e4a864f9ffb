/*
 * Fluent builder that collects measurement-protocol fields in insertion order and wraps them as
 * form-encoded content; each With call appends to one shared list and returns the same instance,
 * so calls chain and mutate that list.
 */
using System.Collections.Generic;
using System.Net.Http;
using Analytics.Events;

namespace Analytics.Google.DSL
{
    /// <summary>
    /// Builds the form body of one measurement-protocol event hit.
    /// </summary>
    internal class FormUrlEncodedContentForGoogleAnalyticsBuilder
    {
        /// <summary>
        /// Seeded with v=1, so every body starts with the protocol version even if no other field
        /// is added.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _fields =
            new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("v", "1") };

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithTrackingId(string trackingId)
        {
            return With("tid", trackingId);
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithClientId(string clientId)
        {
            return With("cid", clientId);
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithEvent(GoogleAnalyticsEvent @event)
        {
            With("t", "event").With("ec", @event.Category).With("ea", @event.Action);
            // A null label adds no el pair, so after the tracking and client ids, an event "Insert
            // key window" / "Show" yields v, tid, cid, t, ec, ea only.
            return @event.Label == null ? this : With("el", @event.Label);
        }

        public FormUrlEncodedContent Create()
        {
            return new FormUrlEncodedContent(_fields);
        }

        /// <summary>
        /// Keys are not checked for duplicates; calling WithClientId twice sends two cid pairs.
        /// </summary>
        private FormUrlEncodedContentForGoogleAnalyticsBuilder With(string key, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(key, value));
            return this;
        }
    }
}
