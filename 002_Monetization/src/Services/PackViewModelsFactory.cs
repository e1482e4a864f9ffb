/*
 * Builds the panels of one selling wizard from the texts, design, offers and discount factory
 * given to the constructor, and PackSaleUiService.InitializeViewModels calls each Create method in
 * turn. Each call returns a new view model, except that the discount panel comes from
 * DiscountOfferViewModelFactory and is null when that factory is the stub. The forms text provider
 * is shared by the container and the offer panel, while the key validation texts and the referral
 * flag go only to the key panel.
 */
using System.Collections.Generic;
using Monetization.Payments;
using Monetization.Services.DesignProviders;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.ViewModels;

namespace Monetization.Services
{
    /// <summary>
    /// Makes the panels of one selling wizard from its texts and offers.
    /// </summary>
    public class PackViewModelsFactory
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly IPackFormsTextProvider _formsTextProvider;
        private readonly IPackFeaturesTextProvider _featuresTextProvider;
        private readonly IOfferDesignProvider _offerDesignProvider;
        private readonly DiscountOfferViewModelFactory _discountOfferViewModelFactory;
        /// <summary>
        /// Passed as it is to each OfferViewModel and never enumerated here.
        /// </summary>
        private readonly IEnumerable<IOffer> _offers;
        /// <summary>
        /// The only one of the three optional flags that is stored.
        /// </summary>
        private readonly bool _isReferralSystemEnabled;

        /// <summary>
        /// The panels made here have no save-folder form and no what's-new button, so the two
        /// flags change nothing. The referral flag shows the key panel's get-free-key link.
        /// </summary>
        public PackViewModelsFactory(
            IKeyValidationTextProvider keyValidationTextProvider,
            IPackFormsTextProvider formsTextProvider,
            IPackFeaturesTextProvider featuresTextProvider,
            IOfferDesignProvider offerDesignProvider,
            DiscountOfferViewModelFactory discountOfferViewModelFactory,
            IEnumerable<IOffer> offers,
            bool isSaveFolderFormFeatureOn = true,
            bool needWhatsNewButton = true,
            bool isReferralSystemEnabled = false)
        {
            _keyValidationTextProvider = keyValidationTextProvider;
            _formsTextProvider = formsTextProvider;
            _featuresTextProvider = featuresTextProvider;
            _offerDesignProvider = offerDesignProvider;
            _discountOfferViewModelFactory = discountOfferViewModelFactory;
            _offers = offers;
            _isReferralSystemEnabled = isReferralSystemEnabled;
        }

        public PackStateViewModel CreatePackStateViewModel()
        {
            return new PackStateViewModel(_formsTextProvider, _offerDesignProvider);
        }

        public OfferViewModel CreateOfferViewModel()
        {
            // Each call makes a new offer panel over the same offers collection.
            return new OfferViewModel(_offers, _formsTextProvider, _featuresTextProvider);
        }

        public DiscountOfferViewModel CreateDiscountOfferViewModel()
        {
            // Returns null when the discount factory is the stub, and callers must check for that.
            return _discountOfferViewModelFactory.CreateViewModel();
        }

        public EnterKeyViewModel CreateEnterKeyViewModel()
        {
            return new EnterKeyViewModel(_keyValidationTextProvider, _isReferralSystemEnabled);
        }
    }
}
