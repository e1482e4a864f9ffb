/*
 * Decides once per run whether to show the unsubscribe offer and, if so, records the showing and
 * opens the view. Run sleeps the delay on a long-running task, subscribes TryShow to the loader's
 * StateLoaded event and checks the state already held; later checks come from each load. The lock
 * makes check-and-mark atomic so the two paths cannot both show it, while the view is built and
 * analytics are sent outside the lock.
 */
using System;
using System.Threading.Tasks;
using Analytics;
using Analytics.Events.ProductUpdater;
using Monetization.Payments;
using ProductUpdater.Model;
using ProductUpdater.Tools;
using ProductUpdater.ViewModels;

namespace ProductUpdater.Services
{
    /// <summary>
    /// After its delay, and then on each subscriptions load, shows the offer once per run to a user
    /// whose subscription is cancelled, unless it has been shown the maximum number of times, or a
    /// product key has been activated since it was last shown.
    /// </summary>
    public class UnsubscribeOffer
    {
        private readonly IUnsubscribeOfferViewFactory _viewFactory;
        private readonly PeriodicSubscriptionsStateLoader _loader;
        private readonly IOfferCurrencyProvider _currencyProvider;
        private readonly Kiosk _kiosk;
        private readonly IAnalytics _analytics;
        private readonly IThreadDispatcher _dispatcher;
        private readonly DisplayNumberCounter _displayNumberCounter;
        private readonly int _maximumNumberOfDisplay;
        private readonly LastDisplayTimeInfoProvider _lastDisplayTimeInfoProvider;
        private readonly ILastKeyActivationInfoProvider _lastKeyActivationInfoProvider;
        private readonly ISleeper _sleeper;
        private readonly TimeSpan _delay;
        private readonly IPeephole _peephole;
        private readonly object _lock = new object();
        private bool _isShown;

        public UnsubscribeOffer(
            IUnsubscribeOfferViewFactory viewFactory,
            PeriodicSubscriptionsStateLoader loader,
            IOfferCurrencyProvider currencyProvider,
            Kiosk kiosk,
            IAnalytics analytics,
            IThreadDispatcher dispatcher,
            DisplayNumberCounter displayNumberCounter,
            int maximumNumberOfDisplay,
            LastDisplayTimeInfoProvider lastDisplayTimeInfoProvider,
            ILastKeyActivationInfoProvider lastKeyActivationInfoProvider,
            ISleeper sleeper,
            TimeSpan delay,
            IPeephole peephole)
        {
            _viewFactory = viewFactory;
            _loader = loader;
            _currencyProvider = currencyProvider;
            _kiosk = kiosk;
            _analytics = analytics;
            _dispatcher = dispatcher;
            _displayNumberCounter = displayNumberCounter;
            _maximumNumberOfDisplay = maximumNumberOfDisplay;
            _lastDisplayTimeInfoProvider = lastDisplayTimeInfoProvider;
            _lastKeyActivationInfoProvider = lastKeyActivationInfoProvider;
            _sleeper = sleeper;
            _delay = delay;
            _peephole = peephole;
        }

        /// <summary>Waits the delay in the background; the task ends after the first check.</summary>
        public Task Run()
        {
            return Task.Factory.StartNew(() =>
            {
                _sleeper.Sleep(_delay);
                // Subscribing before reading State means a load that finishes in between still
                // reaches TryShow, at worst twice, which the _isShown flag absorbs.
                _loader.StateLoaded += TryShow;
                // This covers a load that finished during the delay, which the event alone would
                // miss.
                TryShow(_loader.State);
            }, TaskCreationOptions.LongRunning);
        }

        private void TryShow(SubscriptionsState state)
        {
            lock (_lock)
            {
                // _isShown stays set for the rest of the process, so the offer shows at most once
                // per run whatever later loads report.
                if (_isShown || !CanShow(state))
                {
                    return;
                }

                _isShown = true;
                // Count and time are stored inside the lock and before the view opens, so the next
                // run counts this showing even if the view fails.
                _displayNumberCounter.Increment();
                _lastDisplayTimeInfoProvider.LastDisplayTime = DateTime.Now;
            }

            _peephole.WriteLine("Unsubscribe offer shown");
            var viewModel = new UnsubscribeOfferViewModel(_kiosk, _currencyProvider.GetCurrency(), _analytics);
            // Only the queuing happens here; the view is created and shown on the dispatcher's
            // thread.
            _dispatcher.BeginInvoke(() => _viewFactory.Create(viewModel).Show());
            _analytics.HandleEvent(new NotificationEvent("UnsubscribeOffer", "Show"));
        }

        private bool CanShow(SubscriptionsState state)
        {
            // Only Cancelled qualifies; Active and None never show the offer.
            if (state != SubscriptionsState.Cancelled)
            {
                return false;
            }

            int displayNumber = _displayNumberCounter.Count;
            DateTime lastDisplayTime = _lastDisplayTimeInfoProvider.LastDisplayTime;
            DateTime lastKeyActivationTime = _lastKeyActivationInfoProvider.LastKeyActivationTime;
            _peephole.WriteLine(string.Format("Unsubscribe offer shown {0} of {1} times, last at {2}; last key activation at {3}",
                displayNumber, _maximumNumberOfDisplay, lastDisplayTime, lastKeyActivationTime));

            // Example: maximum 3, count 2, last shown at 10:00, key activated at 12:00: the
            // activation is later, so the offer is blocked; with no showing yet, MinValue skips
            // the time check.
            return displayNumber < _maximumNumberOfDisplay
                   && (lastDisplayTime == DateTime.MinValue || lastKeyActivationTime <= lastDisplayTime);
        }
    }
}
