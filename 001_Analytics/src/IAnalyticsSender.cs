using Analytics.Events;

namespace Analytics
{
    public interface IAnalyticsSender
    {
        /// <summary>
        /// Returns false for an event this sender does not handle.
        /// </summary>
        bool Send(IEvent @event);
    }
}
