/*
 * Backs the offer window for a user who cancelled a subscription; it is visible from construction.
 * Buy asks the kiosk to buy under the UnsubscribeOffer category in the given currency, then hides
 * and records Click. Close hides and records Close.
 */
using System.Windows.Input;
using Analytics;
using Analytics.Events.ProductUpdater;
using Common.Commands;
using Common.ViewModels;
using Monetization.Payments;
using Monetization.ViewModels;
using ProductUpdater.Services;

namespace ProductUpdater.ViewModels
{
    /// <summary>
    /// The offer to a user who cancelled a subscription; Buy opens the offer's checkout in the user's currency.
    /// </summary>
    public class UnsubscribeOfferViewModel : ViewModelBase, IViewModelWithVisibility
    {
        private const string Category = "UnsubscribeOffer";
        private readonly Kiosk _kiosk;
        private readonly Currency _currency;
        private readonly IAnalytics _analytics;
        private bool _isVisible = true;

        public UnsubscribeOfferViewModel(Kiosk kiosk, Currency currency, IAnalytics analytics)
        {
            _kiosk = kiosk;
            _currency = currency;
            _analytics = analytics;
            BuyCommand = new DelegateCommand(Buy);
            CloseCommand = new DelegateCommand(() => Hide("Close"));
        }

        public ICommand BuyCommand { get; }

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

        private void Buy()
        {
            // If the purchase call throws, the window stays visible and no Click is recorded.
            _kiosk.Buy(Category, _currency);
            Hide("Click");
        }

        /// <summary>
        /// The window is hidden before the event is recorded, so it closes even if analytics
        /// throws.
        /// </summary>
        private void Hide(string action)
        {
            IsVisible = false;
            _analytics.HandleEvent(new NotificationEvent(Category, action));
        }
    }
}
