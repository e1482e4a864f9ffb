/*
 * Data-free marker event; the example program hands it in last.
 */
namespace Analytics.Events.Common
{
    public class CloseSessionEvent : IEvent
    {
    }
}
