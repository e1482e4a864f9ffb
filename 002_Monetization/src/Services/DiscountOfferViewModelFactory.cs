/*
 * Holds one discount offer and its texts, and each CreateViewModel call builds a new
 * DiscountOfferViewModel from them. The GetStub instance holds only nulls, so its CreateViewModel
 * returns null. PackSaleUiService checks for that null before wiring the discount panel and when
 * it decides whether to close the window.
 */
using Monetization.Payments;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackForms;
using Monetization.ViewModels;

namespace Monetization.Services
{
    public class DiscountOfferViewModelFactory
    {
        private readonly IOffer _discountOffer;
        private readonly GiraffeOfferTextProvider _giraffeOfferTextProvider;
        private readonly IPackFormsTextProvider _formsTextProvider;

        public DiscountOfferViewModelFactory(IOffer discountOffer, GiraffeOfferTextProvider giraffeOfferTextProvider, IPackFormsTextProvider formsTextProvider)
        {
            _discountOffer = discountOffer;
            _giraffeOfferTextProvider = giraffeOfferTextProvider;
            _formsTextProvider = formsTextProvider;
        }

        /// <summary>
        /// For packs that have no discount offer: it makes no view model.
        /// </summary>
        public static DiscountOfferViewModelFactory GetStub()
        {
            return new DiscountOfferViewModelFactory(null, null, null);
        }

        public DiscountOfferViewModel CreateViewModel()
        {
            // Only the offer is checked, so when it is set the text providers must be non-null,
            // because the view model constructor reads from both of them.
            return _discountOffer == null
                ? null
                : new DiscountOfferViewModel(_discountOffer, _giraffeOfferTextProvider, _formsTextProvider);
        }
    }
}
