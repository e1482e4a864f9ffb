/*
 * Single entry point taking any IEvent; Analytics fans it out to its senders.
 */
using Analytics.Events;

namespace Analytics
{
    public interface IAnalytics
    {
        void HandleEvent(IEvent @event);
    }
}
