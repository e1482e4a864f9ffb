/*
 * Drives a card check-out form for one offer paid through Stripe, with a PayPal tab that can swap
 * in a second, unlimited offer. The constructor sets the starting state, text provider, price
 * label and renewal footer from the primary payment info, and bound properties hold the card
 * fields and a validity flag for each field. Pressing pay runs a local pre-check, builds a
 * customer from the fields and the geo-IP country, awaits the payment service, and moves State
 * through Loading to Success or Fail. Success waits three seconds, records the product and closes
 * the cart, while failure flags the field named by the status.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents;
using Common.Commands;
using Common.Services;
using Common.Tools;
using Common.Tools.Utils;
using Common.ViewModels;
using Monetization.Model;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Payments.Stripe;
using Monetization.Services.TextProviders.Stripe;

namespace Monetization.ViewModels
{
    public class StripeShoppingCartViewModel : ViewModelBase, IStripeShoppingCartViewModel
    {      
        private readonly INavigator _navigator;
        private readonly StripeLegalDocumentsOpener _legalDocumentsOpener;
        private readonly IStripePayments _stripePayments;
        private readonly IStripeCheckoutTextProvider _stripeCheckoutTextProvider;
        /// <summary>
        /// Text provider used in place of the primary one while the PayPal tab shows the unlimited
        /// offer; the factory passes null when no unlimited payment info exists.
        /// </summary>
        private readonly IStripeCheckoutTextProvider _unlimitedOfferStripeCheckoutTextProvider;
        private readonly IPaymentInfo _paymentInfo;
        /// <summary>
        /// Second offer shown on the PayPal tab under the PayPal-only-unlimited split test; it may
        /// be null, and every swap to it checks for that first.
        /// </summary>
        private readonly IPaymentInfo _unlimitedPaymentInfo;
        private readonly GeoIpDataGetter _geoIpDataGetter;
        private readonly IAnalytics _analytics;
        private readonly IEmailValidator _emailValidator;
        private StripeShoppingCartState _state;
        private IStripeCheckoutTextProvider _textProvider;
        private ICommand _closeCommand;
        private ICommand _payWithStripeCommand;
        private ICommand _payWithPayPalCommand;
        private ICommand _closePopupCommand;
        private ICommand _inputFieldGotFocusCommand;
        private ICommand _termsOfUseClickCommand;
        /// <summary>
        /// Read by the pay command's can-execute check; it is cleared while a payment attempt runs
        /// and set again when the attempt ends or the pre-check fails.
        /// </summary>
        private bool _canExecutePayWithStripeCommand = true;
        private string _month;
        private string _cardNumber;
        private string _year;
        private string _cvc;
        private string _email;
        private string _stripeErrorMessage;
        /// <summary>
        /// True means the field is shown as valid; all five flags start true through
        /// RemoveInvalidFieldsHighlighting and are set false by the pre-check or by the payment
        /// status.
        /// </summary>
        private bool _isCardNumberValid;
        private bool _isMonthValid;
        private bool _isYearValid;
        private bool _isCvcValid;
        private bool _isEmailValid;
        /// <summary>
        /// Set the first time the PayPal tab is checked, so an unchecked value that arrives before
        /// that raises no PayPalTabClosed event and restores nothing.
        /// </summary>
        private bool _notFirst;
        private bool _isSubscriptionInfoVisible;
        private string _price;
        /// <summary>
        /// Amount subtracted from the price of a SuperSale pack in the price label; a 29.99 offer
        /// is shown as 19.99.
        /// </summary>
        private const int ExitOfferDiscountAmount = 10;

        public StripeShoppingCartViewModel(
            INavigator navigator,
            StripeLegalDocumentsOpener legalDocumentsOpener,
            IStripePayments stripePayments,
            IStripeCheckoutTextProvider stripeCheckoutTextProvider,
            IStripeCheckoutTextProvider unlimitedOfferStripeCheckoutTextProvider,
            IPaymentInfo paymentInfo,
            IPaymentInfo unlimitedPaymentInfo,
            GeoIpDataGetter geoIpDataGetter,
            IAnalytics analytics,
            IEmailValidator emailValidator)
        {
            _navigator = navigator;
            _legalDocumentsOpener = legalDocumentsOpener;
            _stripePayments = stripePayments;
            _paymentInfo = paymentInfo;
            _unlimitedPaymentInfo = unlimitedPaymentInfo;
            _geoIpDataGetter = geoIpDataGetter;
            _analytics = analytics;
            _emailValidator = emailValidator;

            _stripeCheckoutTextProvider = stripeCheckoutTextProvider;
            _unlimitedOfferStripeCheckoutTextProvider = unlimitedOfferStripeCheckoutTextProvider;

            // Initial values go through the property setters, so bindings get change
            // notifications; the price and the subscription flag come from the primary offer, not
            // the unlimited one.
            State = StripeShoppingCartState.Enter;
            TextProvider = stripeCheckoutTextProvider;
            Price=BuildPriceLabel(paymentInfo);
            IsSubscriptionInfoVisible = paymentInfo.Offer.Type.IsSubscription();

            // Only subscription offers get a renewal footer; for other offers
            // SubscriptionRenewInformation stays null.
            var subscriptionOffer = paymentInfo.Offer as SubscriptionOffer;
            if (subscriptionOffer != null)
            {
                string price = string.Format("{0} {1}", subscriptionOffer.Currency.ToCurrencyCode(), subscriptionOffer.RenewalPrice.ToString("0.00",CultureInfo.InvariantCulture));
                // In the footer template, %price% becomes the currency code and the renewal price
                // with two decimals and a dot, and %date% becomes the renewal date in the short
                // date format of the current UI culture; a null footer leaves the whole result
                // null.
                SubscriptionRenewInformation = stripeCheckoutTextProvider.CheckoutFooter?.Replace("%price%", price).Replace("%date%", GetSubscriptionRenewDate(subscriptionOffer).ToString("d",CultureInfo.CurrentUICulture));
            }

            // Bool fields default to false, which would show every field as invalid, so all five
            // flags are set to true before the view binds.
            RemoveInvalidFieldsHighlighting();
        }


        #region Properties

        public event EventHandler<PayButtonClickedEventArgs> OnPayButtonClicked;
        public event EventHandler<PayWithPayPalButtonClickedEventArgs> OnPayWithPayPalButtonClicked;
        public event Action ClosePressed;
        public event Action CardPreCheckFail;
        public event EventHandler<SuccessfulPaymentEventArgs> PaymentProcessSuccessful;
        public event EventHandler<PayPalOpenedEventArgs> PayPalTabOpened;
        public event Action PayPalTabClosed;
        public event Action PaymentProcessFail;

        /// <summary>
        /// True only when the PayPal-only-unlimited split test was added, its group is Enabled and
        /// the primary offer is a subscription; unlike the tab swap below, it does not look at the
        /// unlimited payment info.
        /// </summary>
        public bool IsPaypalOnlyUnlimited
        {
            get
            {
                return SplitTesting.SplitTests.WasAdded<SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest>() &&
                       SplitTesting.SplitTests.GetSplitTestGroupFor<SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest>() ==
                       SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest.Groups.Enabled
                       && _paymentInfo.Offer.Type.IsSubscription();
            }
        }

        /// <summary>
        /// Each command is created on first read and then reused from its backing field.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand)); }
        }

        public ICommand ClosePopupCommand
        {
            get { return _closePopupCommand ?? (_closePopupCommand = new DelegateCommand(ClosePopupCommandExecute)); }
        }

        public ICommand PayWithStripeCommand
        {
            get { return _payWithStripeCommand ?? (_payWithStripeCommand = new DelegateCommand(ExecutePayWithStripeCommand, CanExecutePayWithStripeCommand)); }
        }

        public ICommand PayWithPayPalCommand
        {
            get { return _payWithPayPalCommand ?? (_payWithPayPalCommand = new DelegateCommand(ExecutePayWithPayPalCommand)); }
        }

        public ICommand InputFieldGotFocusCommand
        {
            // Focusing any input clears every invalid-field flag, not only the flag of the focused
            // field.
            get { return _inputFieldGotFocusCommand ?? (_inputFieldGotFocusCommand = new DelegateCommand(RemoveInvalidFieldsHighlighting)); }
        }

        public ICommand TermsOfUseClickCommand
        {
            get
            {
                return _termsOfUseClickCommand ??
                       (_termsOfUseClickCommand = new DelegateCommand(_legalDocumentsOpener.OpenTermsOfUse));
            }
        }

        /// <summary>
        /// Relative image path chosen by pack: Gold and SuperSpeed have their own images, and every
        /// other pack uses the default image.
        /// </summary>
        public string PackImagePath
        {
            get
            {
                switch (_paymentInfo.Offer.Pack)
                {
                    case PackType.Gold: return "../../Images/Offers/gold.png";
                    case PackType.SuperSpeed: return "../../Images/Offers/superspeed.png";
                    default: return "../../Images/Offers/default.png";
                }
            }
        }

        public string CardNumber
        {
            get { return _cardNumber; }
            set
            {
                _cardNumber = value;
                OnPropertyChanged("CardNumber");
            }
        }

        public string Month
        {
            get { return _month; }
            set
            {
                _month = value;
                OnPropertyChanged("Month");
            }
        }

        public string Year
        {
            get { return _year; }
            set
            {
                _year = value;
                OnPropertyChanged("Year");
            }
        }

        public string CVC
        {
            get { return _cvc; }
            set
            {
                _cvc = value;
                OnPropertyChanged("CVC");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                // Surrounding whitespace is removed before storing, so the validator and the
                // customer record get the trimmed address; null stays null.
                _email = value?.Trim();
                OnPropertyChanged("Email");
            }
        }

        public bool IsCardNumberValid
        {
            get { return _isCardNumberValid; }
            set
            {
                _isCardNumberValid = value;
                OnPropertyChanged("IsCardNumberValid");
            }
        }

        public bool IsMonthValid
        {
            get { return _isMonthValid; }
            set
            {
                _isMonthValid = value;
                OnPropertyChanged("IsMonthValid");
            }
        }

        public bool IsYearValid
        {
            get { return _isYearValid; }
            set
            {
                _isYearValid = value;
                OnPropertyChanged("IsYearValid");
            }
        }

        public bool IsCvcValid
        {
            get { return _isCvcValid; }
            set
            {
                _isCvcValid = value;
                OnPropertyChanged("IsCvcValid");
            }
        }

        public bool IsEmailValid
        {
            get { return _isEmailValid; }
            set
            {
                _isEmailValid = value;
                OnPropertyChanged("IsEmailValid");
            }
        }

        public string Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged("Price");
            }
        }

        /// <summary>
        /// Set once in the constructor and not updated when the PayPal tab swaps offers.
        /// </summary>
        public string SubscriptionRenewInformation { get; }


        public IStripeCheckoutTextProvider TextProvider
        {
            get {
                return _textProvider;
            }
            set
            {
                _textProvider = value;
                OnPropertyChanged("TextProvider");
            }
        }

        public string StripeErrorMessage
        {
            get { return _stripeErrorMessage; }
            set
            {
                // State and StripeErrorMessage skip the change notification when the value is
                // unchanged; the other setters always notify.
                if (_stripeErrorMessage == value)
                {
                    return;
                }
                _stripeErrorMessage = value;
                OnPropertyChanged("StripeErrorMessage");
            }
        }

        public StripeShoppingCartState State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Write-only; the view sets it when the PayPal option is checked or unchecked.
        /// </summary>
        public bool PayPalPaymentOptionButtonChecked
        {
            set
            {
                if (value)
                {
                    _notFirst = true;
                    PayPalTabOpened?.Invoke(this, new PayPalOpenedEventArgs(_paymentInfo));

                    // The unlimited offer replaces the primary one in text, price and subscription
                    // visibility only when the split test group is Enabled and unlimited payment
                    // info was supplied; otherwise only the event is raised.
                    if (SplitTesting.SplitTests.WasAdded<SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest>() &&
                        SplitTesting.SplitTests.GetSplitTestGroupFor<SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest>() ==
                        SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest.Groups.Enabled &&
                        _unlimitedPaymentInfo != null)
                    {
                        TextProvider = _unlimitedOfferStripeCheckoutTextProvider;

                        // Subscription info is hidden for the unlimited offer whatever its type.
                        IsSubscriptionInfoVisible = false;

                        Price = BuildPriceLabel(_unlimitedPaymentInfo);
                    }
                }
                else if (_notFirst)
                {
                    // Unchecking reverses the swap: the primary text provider, the primary offer's
                    // subscription visibility and its price label come back.
                    PayPalTabClosed?.Invoke();
                    if (SplitTesting.SplitTests.WasAdded<SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest>() &&
                        SplitTesting.SplitTests.GetSplitTestGroupFor<SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest>() ==
                        SplitTesting.Tests.PayPalOnlyUnlimitedSplitTest.Groups.Enabled &&
                        _unlimitedPaymentInfo != null)
                    {
                        TextProvider = _stripeCheckoutTextProvider;

                        IsSubscriptionInfoVisible = _paymentInfo.Offer.Type.IsSubscription();

                        Price = BuildPriceLabel(_paymentInfo);
                    }
                }
                // Notified in every case, including an unchecked value that arrives before the tab
                // was ever opened.
                OnPropertyChanged("PayPalPaymentOptionButtonChecked");
            }
        }

        public bool IsSubscriptionInfoVisible
        {
            get
            {
                return _isSubscriptionInfoVisible;
            }
            set
            {
                _isSubscriptionInfoVisible = value;
                OnPropertyChanged("IsSubscriptionInfoVisible");
            }
        }

        /// <summary>
        /// Subscription offers show a different terms label from one-off purchases.
        /// </summary>
        public string TermsOfUseButtonLabel
        {
            get
            {
                if (!_paymentInfo.Offer.Type.IsSubscription())
                {
                    return Monetization.Resources.Monetization.StripeCheckoutTermsLabel;
                }

                return Monetization.Resources.Monetization.StripeCheckoutSubscriptionTermsLabel;
            }
        }

        /// <summary>
        /// Formats the currency code, a space and the price with two decimals and an invariant dot;
        /// a SuperSale pack first has the fixed discount subtracted, so 29.99 becomes 19.99.
        /// </summary>
        private static string BuildPriceLabel(IPaymentInfo paymentInfo)
        {
            double price = paymentInfo.Offer.Price;
            if (IsExitOffer(paymentInfo))
            {
                price = ApplyDiscountToExitOffer(paymentInfo);

            }
            return string.Format("{0} {1}", paymentInfo.Offer.Currency.ToCurrencyCode(),
                price.ToString("0.00",CultureInfo.InvariantCulture));
        }

        private static bool IsExitOffer(IPaymentInfo paymentInfo)
        {
            return paymentInfo.Offer.Pack == PackType.SuperSale;
        }

        private static double ApplyDiscountToExitOffer(IPaymentInfo paymentInfo)
        {
            return paymentInfo.Offer.Price - ExitOfferDiscountAmount;
        }

        /// <summary>
        /// Counts from the local time at the call, which is when the view model is built: annual
        /// adds a year, six-month adds six months, monthly adds a month and weekly adds seven days;
        /// any other type gives the current time.
        /// </summary>
        private DateTime GetSubscriptionRenewDate(SubscriptionOffer subscriptionOffer)
        {
            switch (subscriptionOffer.Type)
            {
                case OfferType.AnnualSubscription:
                    return DateTime.Now.AddYears(1);

                case OfferType.MonthlySubscription:
                    return DateTime.Now.AddMonths(1);

                case OfferType.SixMonthSubscription:
                    return DateTime.Now.AddMonths(6);

                case OfferType.WeeklySubscription:
                    return DateTime.Now.AddDays(7);
            }

            return DateTime.Now;
        }
        #endregion


        #region Commands

        /// <summary>
        /// Raises ClosePressed before closing. This method is also reached after a successful
        /// payment and for an already bought product, so listeners get the event in those cases
        /// too.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            ClosePressed?.Invoke();
            _navigator.CloseByInstance(this);
        }

        /// <summary>
        /// Returns from Fail or any other popup state to the entry form; the field flags are left
        /// as they are.
        /// </summary>
        private void ClosePopupCommandExecute()
        {
            State = StripeShoppingCartState.Enter;
        }

        private async void ExecutePayWithStripeCommand()
        {
            // The click event is raised before any check, so listeners get it even when the
            // product was already bought or the pre-check fails.
            OnPayButtonClicked?.Invoke(this, new PayButtonClickedEventArgs(_paymentInfo));

            // A product already listed in the settings offers collection is not paid for again;
            // the cart just closes.
            if (Monetization.Properties.Settings.Default.Offers.Contains(_paymentInfo.Offer.Product.ToString()))
            {
                ExecuteCloseCommand();
                return;
            }            

            // Blocks repeat presses through the can-execute check while the attempt runs. All
            // flags are cleared first, so only this attempt's errors are shown.
            _canExecutePayWithStripeCommand = false;
            RemoveInvalidFieldsHighlighting();

            // Empty card fields or an email that the validator rejects stop the flow here, before
            // any payment call, with the failing fields flagged.
            if (!CardPreCheckPassed())
            {
                CardPreCheckFail?.Invoke();
                _canExecutePayWithStripeCommand = true;
                return;
            }

            State = StripeShoppingCartState.Loading;

            CardInfo cardInfo = new CardInfo
            {
                CVC = CVC,
                Month = Month,
                Year = Year,
                Number = CardNumber
            };

            // ParamId carries the payment session id as a string, and Country comes from the
            // geo-IP lookup, next to the typed email.
            Customer customer = new Customer
            {
                Card = cardInfo,
                Country = _geoIpDataGetter.CurrentCountry,
                Email = Email,
                ParamId = _paymentInfo.PaymentSessionId.ToString()
            };
            _analytics.HandleEvent(new StripeShoppingCartClickEvent(_paymentInfo.Offer.Product.ToString()));
            // The offer passed is always the primary one, even when the PayPal tab had swapped in
            // the unlimited offer's price.
            PaymentResult result = await _stripePayments.Pay(_paymentInfo.Offer, customer);

            if (result.Status == StripeOperationStatus.Succeed)
            {
                State = StripeShoppingCartState.Success;
                PaymentProcessSuccessful?.Invoke(this, new SuccessfulPaymentEventArgs(_paymentInfo));

                // Delay for success state showing 
                await Task.Factory.StartNew(() => Thread.Sleep(3000));
                // Adding the product here makes the early check above close the cart on any later
                // pay press for the same product.
                Monetization.Properties.Settings.Default.Offers.Add(_paymentInfo.Offer.Product.ToString());
                ExecuteCloseCommand();
            }
            else
            {
                State = StripeShoppingCartState.Fail;
                // Only the four invalid-card statuses map to a field; any other failure leaves all
                // fields shown as valid, because the flags were reset above.
                HighlightInvalidFields(result.Status);
                // A failure that is not a card error sets the message to null, which also removes
                // a message left over from an earlier attempt.
                StripeErrorMessage = result.Status == StripeOperationStatus.CardError //only card errors is presented directly
                        ? result.Diagnostics
                        : null;
                PaymentProcessFail?.Invoke();
            }

            // Reached after both success and failure, and re-enables the pay command.
            _canExecutePayWithStripeCommand = true;
        }

        private bool CanExecutePayWithStripeCommand()
        {
            return _canExecutePayWithStripeCommand;
        }

        /// <summary>
        /// Makes no payment itself: it raises the PayPal click event with the primary offer and
        /// logs a buy-button click for its product.
        /// </summary>
        private void ExecutePayWithPayPalCommand()
        {
            OnPayWithPayPalButtonClicked?.Invoke(this, new PayWithPayPalButtonClickedEventArgs(_paymentInfo.Offer));
            _analytics.HandleEvent(new ClickBuyButtonEvent(_paymentInfo.Offer.Product.ToString()));
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Data is out of Stripe space
        /// </summary>
        private bool CardPreCheckPassed()
        {
            // Every check runs even after one fails, so all bad fields are flagged at once, and
            // each failing check writes false to both the field flag and the result. Card fields
            // are only tested for emptiness; their format is left to the payment service.
            bool isPassed = true;

            if (string.IsNullOrEmpty(CardNumber))
            {
                isPassed = IsCardNumberValid = false;
            }

            if (string.IsNullOrEmpty(Month))
            {
                isPassed = IsMonthValid = false;
            }

            if (string.IsNullOrEmpty(Year))
            {
                isPassed = IsYearValid = false;
            }

            if (string.IsNullOrEmpty(CVC))
            {
                isPassed = IsCvcValid = false;
            }

            // The email is judged by the injected validator rather than by an emptiness test, so a
            // trimmed but malformed address fails here.
            if (!_emailValidator.IsEmailValid(Email))
            {
                isPassed = IsEmailValid = false;
            }

            return isPassed;
        }

        /// <summary>
        /// Marks at most one field, the one named by the status; the email field is never flagged
        /// here.
        /// </summary>
        private void HighlightInvalidFields(StripeOperationStatus resultStatus)
        {
            switch (resultStatus)
            {
                case StripeOperationStatus.InvalidCardNumber:
                    IsCardNumberValid = false;
                    break;
                case StripeOperationStatus.InvalidCardExpirationMonth:
                    IsMonthValid = false;
                    break;
                case StripeOperationStatus.InvalidCardExpirationYear:
                    IsYearValid = false;
                    break;
                case StripeOperationStatus.InvalidCardCVC:
                    IsCvcValid = false;
                    break;
            }
        }

        /// <summary>
        /// Called from the constructor, at the start of every pay press and on input focus.
        /// </summary>
        private void RemoveInvalidFieldsHighlighting()
        {
            IsCardNumberValid = true;
            IsMonthValid = true;
            IsYearValid = true;
            IsCvcValid = true;
            IsEmailValid = true;
        }
        #endregion
    }
}
