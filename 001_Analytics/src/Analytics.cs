/*
 * Fans one event out to a fixed sender array in the given order, printing one line per sender with
 * event type, sender type and its answer when debug mode is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics.Events;

namespace Analytics
{
    /// <summary>
    /// Hands every event to each sender; a sender that does not handle it returns false.
    /// </summary>
    public class Analytics : IAnalytics
    {
        private readonly bool _isDebugMode;
        private readonly IAnalyticsSender[] _senders;

        public Analytics(bool isDebugMode, IEnumerable<IAnalyticsSender> senders)
        {
            _isDebugMode = isDebugMode;
            // ToArray reads the sequence once, so the set and order of senders are fixed at
            // construction.
            _senders = senders.ToArray();
        }

        public void HandleEvent(IEvent @event)
        {
            foreach (IAnalyticsSender sender in _senders)
            {
                bool handled = sender.Send(@event);
                if (_isDebugMode)
                {
                    Console.WriteLine("{0} -> {1}: {2}", @event.GetType().Name, sender.GetType().Name, handled);
                }
            }
        }
    }
}
