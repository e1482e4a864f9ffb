/*
 * Wraps a MediaInfoEvent with the user, session, application, parameter version and type, so the
 * whole object can be serialized as one JSON body. fileId and mediaInfo go to the base class.
 */
using Analytics.Events;

namespace Analytics.Media {
    public class MediaInfoData : MediaInfoEvent
    {
        private readonly string _userId;
        private readonly string _sessionId;
        private readonly string _application;
        private readonly int _parametersVersion;
        private readonly string _type;

        /// <summary>
        /// fileId sits between sessionId and application, so positional calls must keep that order.
        /// </summary>
        public MediaInfoData(string userId, string sessionId, string fileId, string application, int parametersVersion, string type, object mediaInfo) : base(fileId, mediaInfo)
        {
            _userId = userId;
            _sessionId = sessionId;
            _application = application;
            _parametersVersion = parametersVersion;
            _type = type;
        }

        public string UserId => _userId;
        public string SessionId => _sessionId;
        public string Application => _application;
        public int ParametersVersion => _parametersVersion;
        public string Type => _type;
    }
}
