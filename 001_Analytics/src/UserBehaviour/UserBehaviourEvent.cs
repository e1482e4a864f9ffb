/*
 * Immutable record of one user-behaviour event. Every value is set once through a constructor and
 * only read afterwards.
 */
namespace Analytics.UserBehaviour
{
    public class UserBehaviourEvent
    {
        public string UserId { get; }
        
        public string SessionId { get; }
        
        public string EventName { get; }
        
        public string EventLabel { get; }
        
        public string UserCountry { get; }
        
        public string ElapsedTime { get; }
        
        /// <summary>
        /// Chains to the full constructor with string.Empty, so events built without a label carry
        /// an empty label rather than null.
        /// </summary>
        public UserBehaviourEvent(string userId, string sessionId, string eventName, string userCountry, string elapsedTime) 
                : this(userId, sessionId, eventName, string.Empty, userCountry, elapsedTime)
        {
            
        }
        
        public UserBehaviourEvent(string userId, string sessionId, string eventName, string eventLabel, string userCountry, string elapsedTime)
        {
            UserId = userId;
            SessionId = sessionId;
            EventName = eventName;
            EventLabel = eventLabel;
            UserCountry = userCountry;
            ElapsedTime = elapsedTime;
        }
    }
}
