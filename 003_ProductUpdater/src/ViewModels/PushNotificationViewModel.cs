/*
 * Backs one push notification window, visible from construction. Open starts the notification's
 * address, records a click with its id and variant, then hides. Close records a close and hides.
 */
using System.Diagnostics;
using System.Windows.Input;
using Analytics;
using Analytics.Events.ProductUpdater;
using Common.Commands;
using Common.ViewModels;
using Monetization.ViewModels;
using PushNotificationsClient;

namespace ProductUpdater.ViewModels
{
    /// <summary>
    /// One push notification; Open goes to its address.
    /// </summary>
    public class PushNotificationViewModel : ViewModelBase, IViewModelWithVisibility
    {
        private readonly PushNotification _notification;
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Starts true, so a view bound at creation appears at once; only the two commands set it
        /// false.
        /// </summary>
        private bool _isVisible = true;

        public PushNotificationViewModel(PushNotification notification, IAnalytics analytics)
        {
            _notification = notification;
            _analytics = analytics;
            OpenCommand = new DelegateCommand(Open);
            CloseCommand = new DelegateCommand(Close);
        }

        public string Title => _notification.Title;

        public string Text => _notification.Text;

        public ICommand OpenCommand { get; }

        public ICommand CloseCommand { get; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private void Open()
        {
            // If starting the address throws, neither the click event nor the hide happens.
            Process.Start(_notification.Url);
            _analytics.HandleEvent(new PushNotificationClick(_notification.Id, _notification.Variant));
            IsVisible = false;
        }

        private void Close()
        {
            // The close event goes out before hiding, with the same id and variant as a click
            // would carry.
            _analytics.HandleEvent(new PushNotificationClose(_notification.Id, _notification.Variant));
            IsVisible = false;
        }
    }
}
