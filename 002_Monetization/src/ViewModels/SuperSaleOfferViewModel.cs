/*
 * Presents a single SuperSale offer with a regular and a discounted price, a localized corner
 * image and buttons for PayPal, card payment and entering an existing key. Prices are read from
 * the pack set model on each access and prefixed with the currency sign from the currency
 * provider. The payment buttons mark the view busy and hand the offer to subscribers through
 * events, and hiding the view clears the busy flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Monetization.Model;
using Monetization.Model.FVC;
using Monetization.Services.TextProviders.PackForms;
using Common.Commands;
using Monetization.Payments;
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public class SuperSaleOfferViewModel : ViewModelBase, ISingleOfferViewModel
    {
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly SuperSalePacksSetModel _superSalePackSetModel;
        private readonly CultureInfo _cultureInfo;
        private readonly IPackFormsTextProvider _packFormsTextProvider;
        /// <summary>
        /// Languages that have their own corner image; any other language uses the default image.
        /// </summary>
        private readonly List<string> _cornerLanguages = new List<string>
        {
            "pt", "de", "es", "fr", "it", "ja", "ru"
        };
        private string _cornerImagePath;
        private bool _isVisible;
        private bool _isBusy;

        /// <summary>
        /// Fixed at two buttons for this offer type.
        /// </summary>
        public PaymentButtonCountsVariants PaymentButtonCountsVariant { get; } = PaymentButtonCountsVariants.TwoButtons;
        
        public SuperSaleOfferViewModel(
            IOffer offer,
            IOfferCurrencyProvider offerCurrencyProvider,
            IPackFormsTextProvider packFormsTextProvider,
            SuperSalePacksSetModel superSalePackSetModel,
            CultureInfo cultureInfo)
        {
            Offer = offer;
            _offerCurrencyProvider = offerCurrencyProvider;
            _packFormsTextProvider = packFormsTextProvider;
            _superSalePackSetModel = superSalePackSetModel;
            _cultureInfo = cultureInfo;
            // The corner image is chosen once, from the culture given at construction.
            CornerImagePath = LocalizedCornerImage();
        }

        public SuperSalePacksSet PacksSet => _superSalePackSetModel.SuperSalePacksSet;

        public string CornerImagePath
        {
            get { return _cornerImagePath; }
            set
            {
                _cornerImagePath = value;
                OnPropertyChanged("CornerImagePath");
            }
        }

        /// <summary>
        /// Uses the culture's two-letter language name: "de" is in the list and gives
        /// /Resources/ic_cornerDE.png, while "en" is not, so the plain ic_corner.png is used.
        /// </summary>
        private string LocalizedCornerImage()
        {
            var lang = _cultureInfo.TwoLetterISOLanguageName;
            var path = "/Resources/ic_corner.png";
            if (_cornerLanguages.Contains(lang))
            {
                path = string.Format("/Resources/ic_corner{0}.png", lang.ToUpper());
            }
            return path;
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                // Hiding the view resets IsBusy, so a form left busy by a payment click is not
                // busy when it is shown again.
                if (!_isVisible)
                {
                    IsBusy = false;
                }
                OnPropertyChanged("IsVisible");
            }
        }


        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Computed on each read with no change notification, so a binding sees a new price only
        /// when it reads again; the sign and the value are joined with no space.
        /// </summary>
        public string Price
        {
            get
            {
                return string.Format("{0}{1}",
                    _offerCurrencyProvider.GetCurrency().ToCurrencySign(),
                    _superSalePackSetModel.Price);
            }
        }

        public string DiscountPrice
        {
            get
            {
                return string.Format("{0}{1}",
                    _offerCurrencyProvider.GetCurrency().ToCurrencySign(),
                    _superSalePackSetModel.DiscountPrice);
            }
        }

        /// <summary>
        /// A new command object is made on every read.
        /// </summary>
        public ICommand PayPalCommand
        {
            get { return new DelegateCommand(PayPalCommandExecute); }
        }

        public ICommand PayWithCardCommand
        {
            get { return new DelegateCommand(PayWithCardCommandExecute); }
        }

        public ICommand AlreadyHaveKeyCommand
        {
            get { return new DelegateCommand(AlreadyHaveKeyCommandExecute); }
        }

        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;

        public IOffer Offer { get; }
        public string PayPalButtonText => _packFormsTextProvider.PayPalButtonText;
        public string PayWithCardButtonText => _packFormsTextProvider.PayWithCardButtonText;

        private void PayPalCommandExecute()
        {
            // Busy is set before the event is raised; only hiding the view clears it again.
            IsBusy = true;
            OnPayPalButtonClicked?.Invoke(Offer);
        }

        private void PayWithCardCommandExecute()
        {
            IsBusy = true;
            OnPayWithCardButtonClicked?.Invoke(Offer);
        }

        /// <summary>
        /// Unlike the payment buttons, this does not set the busy flag.
        /// </summary>
        private void AlreadyHaveKeyCommandExecute()
        {
            OnAlreadyHaveKeyButtonClicked?.Invoke();
        }
    }
}
