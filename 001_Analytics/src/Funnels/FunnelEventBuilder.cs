/*
 * Collects the fields of a funnel event through chained setters and turns them into a FunnelEvent
 * by implicit conversion. Create is the only way in, since the constructor is private, and it
 * fixes the user, session and application. Every With method changes the same instance and returns
 * it. The conversion copies whatever is set at that moment, so an unset name or label passes as
 * null and an unset elapsed time as 0.
 */
namespace Analytics.Funnels
{
    public class FunnelEventBuilder
    {
        private readonly string _userId;
        private readonly string _sessionId;
        private readonly string _application;

        private string _eventName;
        private string _eventLabel;
        private long _elapsed;
        private object _parameters;
        private int _parametersVersion;


        private FunnelEventBuilder(string userId, string sessionId, string application)
        {
            _userId = userId;
            _sessionId = sessionId;
            _application = application;
            // Version 1 applies unless WithParameters(object, int) sets another.
            _parametersVersion = 1;
        }

        public FunnelEventBuilder WithName(string name)
        {
            _eventName = name;
            return this;
        }

        public FunnelEventBuilder WithLabel(string label)
        {
            _eventLabel = label;
            return this;
        }

        public FunnelEventBuilder WithElapsedTime(long elapsed)
        {
            _elapsed = elapsed;
            return this;
        }

        public FunnelEventBuilder WithParameters(object parameters)
        {
            // Resets the version to 1 even if an earlier call set a different one.
            return WithParameters(parameters, 1);
        }

        public FunnelEventBuilder WithParameters(object parameters, int parametersVersion)
        {
            _parameters = parameters;
            _parametersVersion = parametersVersion;
            return this;
        }

        public static FunnelEventBuilder Create(string userId, string sessionId, string application)
        {
            return new FunnelEventBuilder(userId, sessionId, application);
        }

        public static implicit operator FunnelEvent(FunnelEventBuilder builder)
        {
            return new FunnelEvent(builder._userId, builder._sessionId, builder._application, builder._eventName,
                builder._eventLabel, builder._elapsed, builder._parametersVersion, builder._parameters);
        }
    }
}
