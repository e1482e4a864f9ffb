/*
 * Drives the update notice for one installed application. Notify shows it only when the
 * application reports an available update, and records Show. Update opens the update address and
 * then hides. Close only hides. Each hide records its action, Click or Close, in the same
 * category, tagged with the application type.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Analytics;
using Analytics.Events.ProductUpdater;
using Common.Commands;
using Common.ViewModels;
using Monetization.ViewModels;
using ProductUpdater.Model;
using ProductUpdater.Services;

namespace ProductUpdater.ViewModels
{
    /// <summary>
    /// Tells that a newer version of an installed application is out; Update opens its download.
    /// </summary>
    public class ProductUpdateViewModel : ViewModelBase, INotifier, IViewModelWithVisibility
    {
        private const string Category = "UpdateNotification";
        private readonly DravotoApplication _application;
        private readonly IAnalytics _analytics;
        private bool _isVisible;

        public ProductUpdateViewModel(DravotoApplication application, IAnalytics analytics, Settings settings)
        {
            _application = application;
            _analytics = analytics;
            UpdateCommand = new DelegateCommand(Update);
            CloseCommand = new DelegateCommand(() => Hide("Close"));
        }

        /// <summary>
        /// Inserts a space before each capital that is not at a word start, e.g. an AppType of
        /// FooBar gives "Foo Bar".
        /// </summary>
        public string ApplicationName => Regex.Replace(_application.AppType.ToString(), @"\B([A-Z])", " $1");

        /// <summary>
        /// Null when the application carries no latest version.
        /// </summary>
        public string LatestVersion => _application.LatestVersion?.ToString();

        public ICommand UpdateCommand { get; }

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

        public void Notify()
        {
            // Without an update, the notice stays hidden and no event is sent.
            if (!_application.IsUpdateAvailable)
            {
                return;
            }

            IsVisible = true;
            _analytics.HandleEvent(new NotificationEvent(Category, "Show", _application.AppType.ToString()));
        }

        private void Update()
        {
            // If starting the address throws, the notice stays visible and no Click is recorded,
            // since Hide runs after it.
            Process.Start(_application.UpdateUrl);
            Hide("Click");
        }

        private void Hide(string action)
        {
            IsVisible = false;
            _analytics.HandleEvent(new NotificationEvent(Category, action, _application.AppType.ToString()));
        }
    }
}
