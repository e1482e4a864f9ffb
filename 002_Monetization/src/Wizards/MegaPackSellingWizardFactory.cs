/*
 * Builds a new mega pack selling wizard on each request. The constructor keeps the injected
 * services, and every instance created here shares them. CreateInstance makes fresh text
 * providers, picks the offer list from the week split test and builds a new UI service for those
 * offers. It then builds a new state machine starting at Initial, so wizards share no per-sale
 * state. Only the purchase form source varies between calls.
 */
namespace Monetization.Wizards
{
    using Analytics;
    using Common.DravotoDialogs;
    using Common.Models;
    using Common.Services;
    using Common.Tools;
    using Common.Tools.License;
    using Monetization.Packs;
    using Monetization.Payments;
    using Monetization.Payments.PriceProvidersInterfaces;
    using Monetization.Services;
    using Monetization.Services.AnalyticsSenders;
    using Monetization.Services.DesignProviders;
    using Monetization.Services.ReactivateKey;
    using Monetization.Services.TextProviders;
    using Monetization.Services.TextProviders.PackForms;
    using SplitTesting;
    using SplitTesting.Tests;

    public class MegaPackSellingWizardFactory : IMegaPackSellingWizardFactory
    {
        private readonly IPack megaPack;

        private readonly INavigator navigator;

        private readonly ISubscriptionPricesProvider subscriptionPricesProvider;

        private readonly IKeyValidationTextProvider keyValidationTextProvider;

        private readonly ILicenseChecker megaPackLicenseChecker;

        private readonly INotifyDialogShower dialogShower;

        /// <summary>
        /// Used only to build each wizard's state machine.
        /// </summary>
        private readonly IExecutor asyncExecutor;

        private readonly IKeyActivationStatisticsSender keyActivationStatisticsSender;

        private readonly IAnalytics analytics;

        /// <summary>
        /// All three payment systems are handed to every wizard, which picks one on each payment
        /// click.
        /// </summary>
        private readonly IPaymentSystem payPalPaymentSystem;

        private readonly IPaymentSystem fastSpringPaymentSystem;

        private readonly IPaymentSystem inAppFastSpringPaymentSystem;

        private readonly ICompatibilityChecker inAppCompatibilityChecker;

        private readonly IReactivateKeyService reactivateKeyService;

        private readonly IPackOffersFactory packOffersFactory;

        private readonly IOfferDesignProvider offerDesignProvider;

        private readonly IOfferAnalyticsSender offerAnalyticsSender;

        private readonly IExtendablePaymentParametersBuilder paymentsParametersBuilder;

        public MegaPackSellingWizardFactory(
            IPack megaPack,
            INavigator navigator,
            ISubscriptionPricesProvider subscriptionPricesProvider,
            IKeyValidationTextProvider keyValidationTextProvider,
            ILicenseChecker megaPackLicenseChecker,
            INotifyDialogShower dialogShower,
            IExecutor asyncExecutor,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IAnalytics analytics,
            IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem,
            IPaymentSystem inAppFastSpringPaymentSystem,
            ICompatibilityChecker inAppCompatibilityChecker,
            IReactivateKeyService reactivateKeyService,
            IPackOffersFactory packOffersFactory,
            IOfferDesignProvider offerDesignProvider,
            IOfferAnalyticsSender offerAnalyticsSender,
            IExtendablePaymentParametersBuilder paymentsParametersBuilder)
        {
            this.megaPack = megaPack;
            this.navigator = navigator;
            this.subscriptionPricesProvider = subscriptionPricesProvider;
            this.keyValidationTextProvider = keyValidationTextProvider;
            this.megaPackLicenseChecker = megaPackLicenseChecker;
            this.dialogShower = dialogShower;
            this.asyncExecutor = asyncExecutor;
            this.keyActivationStatisticsSender = keyActivationStatisticsSender;
            this.analytics = analytics;
            this.payPalPaymentSystem = payPalPaymentSystem;
            this.fastSpringPaymentSystem = fastSpringPaymentSystem;
            this.inAppFastSpringPaymentSystem = inAppFastSpringPaymentSystem;
            this.inAppCompatibilityChecker = inAppCompatibilityChecker;
            this.reactivateKeyService = reactivateKeyService;
            this.packOffersFactory = packOffersFactory;
            this.offerDesignProvider = offerDesignProvider;
            this.offerAnalyticsSender = offerAnalyticsSender;
            this.paymentsParametersBuilder = paymentsParametersBuilder;
        }

        public IMegaPackSellingWizard CreateInstance(MegaPackPurchaseFormSource purchaseFormSource)
        {
            var megaPackTextProvidersFactory = new MegaPackTextProvidersFactory();
            IPackFormsTextProvider packFormsTextProvider = megaPackTextProvidersFactory.CreatePackFormsTextProvider();
#pragma warning disable 618
            // Warning 618, for use of a member marked obsolete, is silenced only around this call.
            var packFeaturesTextProvider = megaPackTextProvidersFactory.CreatePackFeaturesTextProvider();
#pragma warning restore 618
            // Experiment offers are used only when the week split test is registered and its group
            // is not Disabled. The Trial group then uses the MegaPackForWeekTrial product, and any
            // other enabled group uses MegaPackInApp. When the test is not registered, or its
            // group is Disabled, the regular mega pack offers are used.
            var offers = SplitTests.WasAdded<MegapackForWeekSplitTest>()
                         && SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>()
                         != MegapackForWeekSplitTest.Groups.Disabled
                             ? this.packOffersFactory.GetMegaPackWeekOrTrialExperimentOffers(
                                 this.subscriptionPricesProvider,
                                 SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>()
                                 == MegapackForWeekSplitTest.Groups.Trial
                                     ? Products.MegaPackForWeekTrial
                                     : Products.MegaPackInApp)
                             : this.packOffersFactory.GetMegaPackOffers(this.subscriptionPricesProvider);

            // Each wizard gets its own UI service built on the selected offers, with a stub
            // discount factory and no what's-new button.
            var packSaleUiService = new PackSaleUiService(
                new PackViewModelsFactory(
                    this.keyValidationTextProvider,
                    packFormsTextProvider,
                    packFeaturesTextProvider,
                    this.offerDesignProvider,
                    DiscountOfferViewModelFactory.GetStub(),
                    offers,
                    needWhatsNewButton: false),
                this.navigator,
                this.dialogShower);

            // A new state machine starting at Initial is built per wizard, so a second
            // CreateInstance call never continues an earlier sale's state.
            return new MegaPackSellingWizard(
                this.megaPack,
                this.megaPackLicenseChecker,
                new MegaPackStateMachine(this.asyncExecutor, MegaPackSellingState.Initial),
                packSaleUiService,
                this.keyActivationStatisticsSender,
                this.analytics,
                this.payPalPaymentSystem,
                this.fastSpringPaymentSystem,
                this.inAppFastSpringPaymentSystem,
                this.inAppCompatibilityChecker,
                this.reactivateKeyService,
                this.offerAnalyticsSender,
                this.paymentsParametersBuilder,
                purchaseFormSource);
        }
    }
}
