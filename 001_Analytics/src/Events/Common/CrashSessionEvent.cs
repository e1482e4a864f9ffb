/*
 * Event holding one message string, fixed at construction and read-only afterwards.
 */
namespace Analytics.Events.Common
{
    public class CrashSessionEvent : IEvent
    {
        public string Message { get; }

        public CrashSessionEvent(string message)
        {
            Message = message;
        }
    }
}
