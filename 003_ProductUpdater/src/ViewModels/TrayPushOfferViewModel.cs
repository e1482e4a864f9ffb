/*
 * Shows the tray Mega Pack offer for a fixed time. Notify proceeds only when the model says the
 * offer is on and its prices can be fetched. It then publishes the prices, shows the window,
 * records Show, and starts a timer that hides the window after the shown time. Buy hands off to
 * the model and hides. Close records Close and hides.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Threading;
using Common.Commands;
using Common.ViewModels;
using Monetization.ViewModels;
using ProductUpdater.Model;
using ProductUpdater.Services;

namespace ProductUpdater.ViewModels
{
    /// <summary>
    /// The tray window with the Mega Pack offer; shown for the given time, unless the prices cannot be had.
    /// </summary>
    public class TrayPushOfferViewModel : ViewModelBase, INotifier, IViewModelWithVisibility
    {
        private readonly TrayMegaPackOfferModel _model;
        private readonly TimeSpan _shownTime;
        private bool _isVisible;
        /// <summary>
        /// Null until Notify fetches prices, so both price strings are null before then.
        /// </summary>
        private TwoPrices _prices;

        public TrayPushOfferViewModel(TrayMegaPackOfferModel model, TimeSpan shownTime)
        {
            _model = model;
            _shownTime = shownTime;
            BuyCommand = new DelegateCommand(Buy);
            CloseCommand = new DelegateCommand(Close);
        }

        /// <summary>
        /// Literal dollar sign and two decimals, e.g. 19.9 gives "$19.90".
        /// </summary>
        public string Price => _prices?.Price.ToString("$0.00", CultureInfo.InvariantCulture);

        public string DiscountPrice => _prices?.DiscountPrice.ToString("$0.00", CultureInfo.InvariantCulture);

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

        public void Notify()
        {
            if (!_model.IsOffered)
            {
                return;
            }

            try
            {
                _prices = _model.GetPrices();
            }
            catch (Exception)
            {
                return;
            }

            // Raised by hand because the price properties are computed from _prices and notify
            // nothing themselves.
            OnPropertyChanged("Price");
            OnPropertyChanged("DiscountPrice");
            IsVisible = true;
            _model.SendEvent("Show");

            // The tick runs on the dispatcher of the thread that called Notify. Each Notify starts
            // its own timer, which hides the window even if the user already closed it.
            var timer = new DispatcherTimer { Interval = _shownTime };
            timer.Tick += (sender, args) =>
            {
                // Stopping in the first tick makes it fire only once.
                timer.Stop();
                IsVisible = false;
            };
            timer.Start();
        }

        private void Buy()
        {
            _model.Buy();
            IsVisible = false;
        }

        private void Close()
        {
            _model.SendEvent("Close");
            IsVisible = false;
        }
    }
}
