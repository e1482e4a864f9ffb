/*
 * Drives the notification cycle: Dispatch starts the periodic subscriptions loader, then asks the
 * scheduler factory for a timer that calls ShowNext after the first delay and after each delay
 * between. ShowNext picks the notifier whose turn it is, logs its type name with the time, and
 * hands Notify to the UI dispatcher, because notifiers are called on the UI thread.
 */
using System;
using System.Windows.Threading;
using ProductUpdater.Model;
using ProductUpdater.Tools;

namespace ProductUpdater.Services.NotificationDispatchers
{
    /// <summary>
    /// Starts the subscriptions state loader, then shows the first notification after the first delay
    /// and the next one each delay after, on the UI dispatcher.
    /// </summary>
    public class NotificationDispatcher
    {
        private readonly Dispatcher _dispatcher;
        private readonly INotifierProvider _provider;
        private readonly TimeSpan _firstDelay;
        private readonly TimeSpan _delayBetween;
        private readonly PeriodicSubscriptionsStateLoader _loader;
        private readonly IPeephole _peephole;
        private readonly ISchedulerFactory _schedulerFactory;
        private IDisposable _scheduler; // holds the timer while it runs

        public NotificationDispatcher(
            Dispatcher dispatcher,
            INotifierProvider provider,
            TimeSpan firstDelay,
            TimeSpan delayBetween,
            Settings settings,
            PeriodicSubscriptionsStateLoader loader,
            IPeephole peephole,
            ISchedulerFactory schedulerFactory = null)
        {
            _dispatcher = dispatcher;
            _provider = provider;
            _firstDelay = firstDelay;
            _delayBetween = delayBetween;
            _loader = loader;
            _peephole = peephole;
            _schedulerFactory = schedulerFactory ?? new SchedulerFactory();
        }

        public void Dispatch()
        {
            _loader.Start();
            // The loader is started first; its own delay decides when the first subscriptions
            // state arrives.
            _scheduler = _schedulerFactory.Create(ShowNext, _firstDelay, _delayBetween);
        }

        private void ShowNext()
        {
            INotifier notifier = _provider.GetNext();
            if (notifier == null)
            {
                // With no notifier this tick shows nothing; the timer is not stopped, so the next
                // tick asks the provider again.
                return;
            }

            _peephole.WriteLine(string.Format("{0}: {1}", DateTime.Now, notifier.GetType().Name));
            // BeginInvoke queues Notify without waiting, so a slow window does not hold up the
            // timer callback.
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(notifier.Notify));
        }
    }
}
