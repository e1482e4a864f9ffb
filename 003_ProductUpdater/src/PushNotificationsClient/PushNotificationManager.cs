/*
 * Connects the long-poll subscription to the UI. It runs the listen loop and turns each received
 * notification into a view model handed to a display action. It also writes notifications and
 * failures to the peephole. The default display action creates the window through the WPF
 * dispatcher, so notifications arriving on the polling thread are shown on the UI thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Analytics;
using Analytics.Events.ProductUpdater;
using ProductUpdater;
using ProductUpdater.Tools;
using ProductUpdater.ViewModels;

namespace PushNotificationsClient
{
    /// <summary>
    /// Shows each notification of the subscription in its own window on the UI thread, and reports
    /// PushNotificationShow (the window's commands report the click and the close).
    /// </summary>
    public class PushNotificationManager
    {
        private readonly PushNotificationSubscription _subscription;
        private readonly IAnalytics _analytics;
        private readonly IPeephole _peephole;
        /// <summary>
        /// The display action; a caller may pass its own instead of the default window.
        /// </summary>
        private readonly Action<PushNotificationViewModel> _show;

        public PushNotificationManager(
            PushNotificationSubscription subscription,
            IAnalytics analytics,
            IPeephole peephole,
            Action<PushNotificationViewModel> show = null)
        {
            _subscription = subscription;
            _analytics = analytics;
            _peephole = peephole;
            // BeginInvoke returns at once, so the show event is reported before the window may be
            // open; Application.Current must exist when a notification arrives.
            _show = show ?? (viewModel => Application.Current.Dispatcher.BeginInvoke(
                                 DispatcherPriority.Normal, new Action(() => new PushNotificationView { DataContext = viewModel }.Show())));
        }

        /// <summary>Listens until cancelled (for good, as App calls it).</summary>
        public void Subscribe(CancellationToken cancellation = default(CancellationToken))
        {
            // Blocks the calling thread: Listen loops until the token is cancelled, and with the
            // default token it never ends.
            _subscription.Listen(Show, OnFailure, cancellation);
        }

        private void Show(PushNotification notification)
        {
            _peephole.WriteLine(string.Format("Push notification {0} ({1})", notification.Id, notification.Variant));
            // If this throws, the show event below is not sent, the rest of that batch is skipped,
            // and Listen treats the exception as a failure and waits RetryTimeout.
            _show(new PushNotificationViewModel(notification, _analytics));
            _analytics.HandleEvent(new PushNotificationShow(notification.Id, notification.Variant));
        }

        private void OnFailure(Exception exception)
        {
            // Only logs; the wait itself happens in Listen, which uses the same RetryTimeout.
            _peephole.WriteLine(string.Format("Push notifications failed, retrying after {0}: {1}",
                _subscription.RetryTimeout, exception.Message));
        }
    }
}
