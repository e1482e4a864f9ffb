using System;
using System.Collections.Generic;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The clock is cut into slots of the given delay, and the notifiers take the slots in turn, so
    /// each gets its turn whenever the program is started. Two calls in one slot give the next notifier,
    /// never the same one twice in a row.
    /// </summary>
    public class NotifierProvider : INotifierProvider
    {
        private readonly IList<INotifier> _notifiers;
        private readonly TimeSpan _delay;
        private readonly ICurrentTimeProvider _timeProvider;
        private long _lastSlot = -1;

        public NotifierProvider(Settings settings, IList<INotifier> notifiers, TimeSpan delay, ICurrentTimeProvider timeProvider)
        {
            _notifiers = notifiers;
            _delay = delay;
            _timeProvider = timeProvider;
        }

        public INotifier GetNext()
        {
            if (_notifiers.Count == 0)
            {
                return null;
            }

            long slot = _timeProvider.Now.Ticks / _delay.Ticks;
            _lastSlot = slot > _lastSlot ? slot : _lastSlot + 1;
            return _notifiers[(int)(_lastSlot % _notifiers.Count)];
        }
    }
}
