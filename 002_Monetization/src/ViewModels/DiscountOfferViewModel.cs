/*
 * Discount offer panel whose texts are copied once from the two providers at construction, so
 * later changes to the providers do not show. The three commands raise the matching events, and
 * both pay buttons pass the same Offer given to the constructor. An event with no subscriber is
 * skipped by the null-conditional invoke. PackSaleUiService subscribes the offer result handler to
 * these events and reads IsVisible when it decides whether to close the container window.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Monetization.Payments;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackForms;

namespace Monetization.ViewModels
{
    /// <summary>
    /// The discount offer panel: one discounted offer with its header, discount and price.
    /// </summary>
    public class DiscountOfferViewModel : ViewModelBase, IDiscountOfferViewModel
    {
        private bool _isVisible;

        public DiscountOfferViewModel(IOffer offer, GiraffeOfferTextProvider textProvider, IPackFormsTextProvider formsTextProvider)
        {
            Offer = offer;
            HeaderText = textProvider.Header;
            DiscountText = textProvider.DiscountText;
            PriceText = textProvider.PriceText;
            PayPalButtonText = formsTextProvider.PayPalButtonText;
            PayWithCardButtonText = formsTextProvider.PayWithCardButtonText;
            PayPalCommand = new DelegateCommand(() => OnPayPalButtonClicked?.Invoke(Offer));
            PayWithCardCommand = new DelegateCommand(() => OnPayWithCardButtonClicked?.Invoke(Offer));
            AlreadyHaveKeyCommand = new DelegateCommand(() => OnAlreadyHaveKeyButtonClicked?.Invoke());
        }

        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;

        public IOffer Offer { get; }
        public string HeaderText { get; }
        public string DiscountText { get; }
        public string PriceText { get; }
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
        public ICommand PayPalCommand { get; }
        public ICommand PayWithCardCommand { get; }
        public ICommand AlreadyHaveKeyCommand { get; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                // Raised on every set, even when the value does not change.
                OnPropertyChanged("IsVisible");
            }
        }
    }
}
