/*
 * Immutable event that tags a named, labelled step with the user, session and application it
 * belongs to and a long elapsed time, plus an untyped parameters object with a version number.
 * Every value is stored unchanged from the constructor, and as a plain IEvent it gets false from
 * GoogleAnalyticsSender.
 */
using Analytics.Events;

namespace Analytics.Funnels
{
    public class FunnelEvent : IEvent
    {
        public string UserId { get; }

        public string SessionId { get; }

        public string Application { get; }

        public string EventName { get; }

        public string EventLabel { get; }

        public long ElapsedTime { get; }

        public int ParametersVersion { get; }

        public object Parameters { get; }

        public FunnelEvent(string userId, string sessionId, string application, string eventName, string eventLabel,
            long elapsedTime, int parametersVersion, object parameters)
        {
            UserId = userId;
            SessionId = sessionId;
            Application = application;
            EventName = eventName;
            EventLabel = eventLabel;
            ElapsedTime = elapsedTime;
            ParametersVersion = parametersVersion;
            Parameters = parameters;
        }
    }
}
