/*
 * Builds the two selling wizards for the SuperSpeed pack from services injected once into the
 * constructor. CreateInstance assembles a new offer list, a discount offer, text providers,
 * view-model factories, a sale UI service and a state machine on each call, then passes them with
 * the stored services to a SuperSpeedPackSellingWizard. CreateOneClickToCheckoutInstance takes
 * only the first SuperSpeed offer and wires it to the two FastSpring payment systems and an
 * already-have-key UI service. Both wizards receive the same pack, license checker, reactivation
 * service, key-activation statistics sender and offer analytics sender held by the factory.
 */
namespace Monetization.Wizards.SuperSpeed
{
	using System.Linq;
	using Analytics;
	using Common.DravotoDialogs;
	using Common.Models;
    using Common.Services;
	using Common.Tools;
	using Common.Tools.License;
	using Common.Features;
	using Monetization.Packs;
	using Monetization.Packs.SuperSpeed;
	using Monetization.Payments;
	using Monetization.Payments.PriceProvidersInterfaces;
	using Monetization.Resources;
	using Monetization.Services;
	using Monetization.Services.AnalyticsSenders;
	using Monetization.Services.DesignProviders;
	using Monetization.Services.ReactivateKey;
	using Monetization.Services.TextProviders;
	using Monetization.Services.TextProviders.PackFeatures;
	using Monetization.Services.TextProviders.PackForms;
	using Monetization.ViewModels;

	public class SuperSpeedPackSellingWizardFactory : ISuperSpeedPackSellingWizardFactory
    {
        /// <summary>
        /// The same pack object is handed to every wizard this factory creates.
        /// </summary>
        private readonly IPack _superSpeedPack;

        private readonly INavigator _navigator;

        /// <summary>
        /// Used by both wizards to build the SuperSpeed offer list. CreateInstance also casts it to
        /// IDiscountPriceProvider, so the injected object must implement that interface too, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private readonly ISubscriptionPricesProvider _subscriptionPricesProvider;

        private readonly IOfferCurrencyProvider _offerCurrencyProvider;

        private readonly IKeyValidationTextProvider _keyValidationTextProvider;

        /// <summary>
        /// Used only by the one-click wizard, to pick its already-have-key texts.
        /// </summary>
        private readonly IAlreadyHaveKeyTextProvidersFactory _alreadyHaveKeyTextProvidersFactory;

        private readonly ILicenseChecker _superSpeedPackLicenseChecker;

        private readonly INotifyDialogShower _dialogShower;

        private readonly IExecutor _executor;

        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;

        private readonly IAnalytics _analytics;

        /// <summary>
        /// Used only by the wizard from CreateInstance.
        /// </summary>
        private readonly IPaymentSystem _payPalPaymentSystem;

        /// <summary>
        /// All three payment-system fields share the type IPaymentSystem and are told apart only by
        /// constructor parameter order, so swapping them at registration still compiles. This one
        /// and the in-app one are used only by the one-click wizard.
        /// </summary>
        private readonly IPaymentSystem _fastSpringPaymentSystem;

        private readonly IPaymentSystem _inAppFastSpringPaymentSystem;

        private readonly ICompatibilityChecker _inAppCompatibilityChecker;

        private readonly IReactivateKeyService _reactivateKeyService;

        private readonly IBusinessFeature _giraffeDisplayCondition;

        private readonly IPackOffersFactory _packOffersFactory;

        private readonly IOfferDesignProvider _offerDesignProvider;

        private readonly IOfferAnalyticsSender _offerAnalyticsSender;

        private readonly IDiscountOfferAnalyticsSender _discountOfferAnalyticsSender;

        private readonly IStripeShoppingCartViewModelFactory _stripeShoppingCartViewModelFactory;

        private readonly IWebPaymentAnalyticsSender _paymentAnalyticsSender;

        private readonly IPaymentParametersBuilder _paymentParametersBuilder;

        /// <summary>
        /// Only stores the services; no argument is checked here, and nothing is built until a
        /// Create method is called.
        /// </summary>
        public SuperSpeedPackSellingWizardFactory(
            IPack superSpeedPack,
            INavigator navigator, 
            ISubscriptionPricesProvider subscriptionPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            IKeyValidationTextProvider keyValidationTextProvider,
            IAlreadyHaveKeyTextProvidersFactory alreadyHaveKeyTextProvidersFactory,
            ILicenseChecker superSpeedPackLicenseChecker,
            INotifyDialogShower dialogShower,
            IExecutor executor,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IAnalytics analytics,
            IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem,
            IPaymentSystem inAppFastSpringPaymentSystem,
            ICompatibilityChecker inAppCompatibilityChecker,
            IReactivateKeyService reactivateKeyService,
            IBusinessFeature giraffeDisplayCondition,
            IPackOffersFactory packOffersFactory,
            IOfferDesignProvider offerDesignProvider,
            IOfferAnalyticsSender offerAnalyticsSender,
            IDiscountOfferAnalyticsSender discountOfferAnalyticsSender,
            IStripeShoppingCartViewModelFactory stripeShoppingCartViewModelFactory,
            IWebPaymentAnalyticsSender paymentAnalyticsSender,
            IPaymentParametersBuilder paymentParametersBuilder)
        {
            _superSpeedPack = superSpeedPack;

            _navigator = navigator;

            _subscriptionPricesProvider = subscriptionPricesProvider;

            _offerCurrencyProvider = offerCurrencyProvider;

            _keyValidationTextProvider = keyValidationTextProvider;

            _alreadyHaveKeyTextProvidersFactory = alreadyHaveKeyTextProvidersFactory;

            _superSpeedPackLicenseChecker = superSpeedPackLicenseChecker;

            _dialogShower = dialogShower;

            _executor = executor;

            _keyActivationStatisticsSender = keyActivationStatisticsSender;

            _analytics = analytics;

            _payPalPaymentSystem = payPalPaymentSystem;

            _fastSpringPaymentSystem = fastSpringPaymentSystem;

            _inAppFastSpringPaymentSystem = inAppFastSpringPaymentSystem;

            _inAppCompatibilityChecker = inAppCompatibilityChecker;

            _reactivateKeyService = reactivateKeyService;

            _giraffeDisplayCondition = giraffeDisplayCondition;

            _packOffersFactory = packOffersFactory;

            _offerDesignProvider = offerDesignProvider;

            _offerAnalyticsSender = offerAnalyticsSender;

            _discountOfferAnalyticsSender = discountOfferAnalyticsSender;

            _stripeShoppingCartViewModelFactory = stripeShoppingCartViewModelFactory;

            _paymentAnalyticsSender = paymentAnalyticsSender;

            _paymentParametersBuilder = paymentParametersBuilder;
        }

        /// <summary>
        /// Every call builds new text providers, offers, view-model factories, UI service and state
        /// machine, so two wizards from this factory share only the injected services.
        /// </summary>
        public ISuperSpeedPackSellingWizard CreateInstance()
        {
            var superSpeedPackFormsTextProvider = new SuperSpeedPackFormsTextProvider();

            var superSpeedFeaturesTextProvider = new SuperSpeedPackFeaturesTextProvider();

            // The currency is read once and used both for the discount offer and for the currency
            // sign in the discount text.
            var currency = _offerCurrencyProvider.GetCurrency();

            var discountPriceProvider = (IDiscountPriceProvider)_subscriptionPricesProvider;

            var superSpeedPackOffers = _packOffersFactory.GetSuperSpeedPackOffers(_subscriptionPricesProvider);
            
            // The discount offer is built apart from the pack offer list: it takes the discount
            // price, the SuperSpeed product, the Unlimited pack type and the Discount offer type.
            var discountOffer = new Offer(discountPriceProvider.GetDiscountPrice(), Products.SuperSpeed, PackType.Unlimited, OfferType.Discount, currency);

            // The discount amount and discount price both come from the same provider that priced
            // the discount offer, so the displayed text shows the figures that offer carries.
            var giraffeOfferTextProvider = new GiraffeOfferTextProvider(Resources.Monetization.CarambaForSuperSpeedPack, discountPriceProvider.GetDiscount(), discountPriceProvider.GetDiscountPrice(), currency.ToCurrencySign());

            // The pack forms text provider is the same instance given to PackViewModelsFactory
            // below, so both factories use the same form texts.
            var discountOfferViewModelFactory = new DiscountOfferViewModelFactory(discountOffer, giraffeOfferTextProvider, superSpeedPackFormsTextProvider);

            // The save-folder form is switched off for this pack by passing false.
            var packViewModelsFactory = new PackViewModelsFactory(_keyValidationTextProvider, superSpeedPackFormsTextProvider, superSpeedFeaturesTextProvider, _offerDesignProvider, discountOfferViewModelFactory, superSpeedPackOffers, isSaveFolderFormFeatureOn: false);

            // Combines the view-model factory with navigation and dialogs into the UI service the
            // wizard drives.
            var saleUiService = new PackSaleUiService(packViewModelsFactory, _navigator, _dialogShower);

            // Each wizard gets its own state machine, starting in the Initial state and running
            // work through the injected executor.
            var stateMachine = new SuperSpeedPackStateMachine(_executor, SuperSpeedPackSellingState.Initial);

            // This wizard is given PayPal as its only payment system; the FastSpring systems and
            // the in-app compatibility checker go only to the one-click wizard.
            return new SuperSpeedPackSellingWizard(
                _superSpeedPack,
                _superSpeedPackLicenseChecker, 
                stateMachine,
                saleUiService, 
                _keyActivationStatisticsSender, 
                _analytics, 
                _payPalPaymentSystem,
                _reactivateKeyService,
                _giraffeDisplayCondition,
                _offerAnalyticsSender,
                _discountOfferAnalyticsSender,
                _stripeShoppingCartViewModelFactory,
                _paymentAnalyticsSender,
                _paymentParametersBuilder);
        }

        /// <summary>
        /// Builds a wizard that sells a single SuperSpeed offer straight to checkout, without the
        /// offer list or discount offer.
        /// </summary>
        public IOneClickToCheckoutSellingWizard CreateOneClickToCheckoutInstance()
        {
            // The offer list is requested anew and only its first element is used, so the order
            // returned by the offers factory decides what is sold; an empty list makes First throw
            // InvalidOperationException.
            var offer = _packOffersFactory.GetSuperSpeedPackOffers(_subscriptionPricesProvider).First();
                
            // Texts for users who already own a key are chosen by the SuperSpeed provider type.
            var alreadyHaveKeyTextProvider = _alreadyHaveKeyTextProvidersFactory.Create(AlreadyHaveKeyTextProviderType.SuperSpeed);

            // A new AlreadyHaveKeyUiService is created per wizard on the shared navigator.
            return new OneClickToCheckoutSellingWizard(
                _superSpeedPack,
                offer,
                _fastSpringPaymentSystem,
                _inAppFastSpringPaymentSystem,
                _inAppCompatibilityChecker,
                new AlreadyHaveKeyUiService(_navigator),
                alreadyHaveKeyTextProvider,
                _superSpeedPackLicenseChecker,
                _reactivateKeyService,
                _keyActivationStatisticsSender,
                _dialogShower,
                _offerAnalyticsSender);
        }
    }
}
