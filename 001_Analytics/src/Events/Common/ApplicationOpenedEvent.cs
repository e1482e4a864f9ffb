/*
 * Data-free marker event; GoogleAnalyticsSender returns false for it.
 */
namespace Analytics.Events.Common
{
    public class ApplicationOpenedEvent : IEvent
    {
    }
}
