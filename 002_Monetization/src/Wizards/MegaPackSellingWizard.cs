/*
 * Runs one mega pack sale, from showing the offer or the installed key to payment or key
 * activation. User actions come in through the handler interfaces and become triggers fired on the
 * state machine. The machine's events call back into the private handlers, which drive the UI
 * service, check and activate keys, start payments and send analytics. The constructor registers
 * this object with the UI service and subscribes to every machine event, so Start must run only
 * after construction. One session id and the purchase form source are shared by all analytics the
 * instance sends.
 */
namespace Monetization.Wizards
{
    using System;
    using Analytics;
    using Analytics.Events;
    using Analytics.Events.FVC;
    using Analytics.Events.FVC.SplitTests;
    using Common.Models;
    using Common.Services;
    using Common.Tools;
    using Common.Tools.License;
    using Monetization.Packs;
    using Monetization.Payments;
    using Monetization.ResultHandlers;
    using Monetization.Services;
    using Monetization.Services.AnalyticsSenders;
    using Monetization.Services.ReactivateKey;
    using SplitTesting;
    using SplitTesting.Tests;

    /// <summary>
    /// Process sale from ask to install license
    /// </summary>
    public class MegaPackSellingWizard : IMegaPackSellingWizard, IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IPackSellingWizardSpy
    {
        private readonly IPack megaPack;

        private readonly ILicenseChecker licenseChecker;

        private readonly IMegaPackStateMachine stateMachine;

        private readonly IPackSaleUiService packSaleUiService;

        private readonly IKeyActivationStatisticsSender keyActivationStatisticsSender;

        private readonly IAnalytics analytics;

        private readonly IPaymentSystem payPalPaymentSystem;

        private readonly IPaymentSystem fastSpringPaymentSystem;

        private readonly IPaymentSystem inAppFastSpringPaymentSystem;

        private readonly ICompatibilityChecker inAppCompatibilityChecker;

        private readonly IReactivateKeyService reactivateKeyService;

        private readonly IOfferAnalyticsSender offerAnalyticsSender;

        /// <summary>
        /// Created once per wizard and attached to every MegaPack show and click event, so all
        /// events from one sale share the same id.
        /// </summary>
        private readonly Guid wizardSessionId = Guid.NewGuid();

        private readonly IExtendablePaymentParametersBuilder paymentParametersBuilder;

        private readonly MegaPackPurchaseFormSource purchaseFormSource;

        public MegaPackSellingWizard(
            IPack megaPack,
            ILicenseChecker licenseChecker,
            IMegaPackStateMachine stateMachine,
            IPackSaleUiService packSaleUiService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IAnalytics analytics,
            IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem,
            IPaymentSystem inAppFastSpringPaymentSystem,
            ICompatibilityChecker inAppCompatibilityChecker,
            IReactivateKeyService reactivateKeyService,
            IOfferAnalyticsSender offerAnalyticsSender,
            IExtendablePaymentParametersBuilder paymentParametersBuilder,
            MegaPackPurchaseFormSource purchaseFormSource)
        {
            this.megaPack = megaPack;
            this.licenseChecker = licenseChecker;
            this.stateMachine = stateMachine;
            this.packSaleUiService = packSaleUiService;
            this.keyActivationStatisticsSender = keyActivationStatisticsSender;
            this.analytics = analytics;
            this.payPalPaymentSystem = payPalPaymentSystem;
            this.fastSpringPaymentSystem = fastSpringPaymentSystem;
            this.inAppFastSpringPaymentSystem = inAppFastSpringPaymentSystem;
            this.inAppCompatibilityChecker = inAppCompatibilityChecker;

            // Passes this wizard twice so the view models route offer, close and key-entry actions
            // back into the handler interfaces implemented below.
            this.packSaleUiService.InitializeViewModels(this, this);

            this.stateMachine.OfferShow += this.ShowOffer;
            this.stateMachine.EnterKeyShow += this.KeyEnter;

            this.stateMachine.UrlPayPalOpening += this.UrlPayPalOpening;
            this.stateMachine.UrlFastspringOpening += this.UrlFastspringOpening;

            this.stateMachine.EnterKeyTyping += this.KeyEnterTyping;
            this.stateMachine.EnterKeyAccept += this.KeyEnterAccept;

            this.stateMachine.SuccessDialog += this.ShowSuccessDialog;
            this.stateMachine.EnterKeyInstalled += this.EnterKeyInstalled;

            // Re-raises the machine's completion as this wizard's Completed; the null-conditional
            // call makes it a no-op when nobody has subscribed.
            this.stateMachine.Completed += () => this.Completed?.Invoke();

            this.reactivateKeyService = reactivateKeyService;
            this.offerAnalyticsSender = offerAnalyticsSender;
            this.paymentParametersBuilder = paymentParametersBuilder;
            this.purchaseFormSource = purchaseFormSource;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the injected UI service does not also implement
        /// IPackSaleUiServiceSpy.
        /// </summary>
        public IPackSaleUiServiceSpy PackSaleUiService => (IPackSaleUiServiceSpy)this.packSaleUiService;

        public MegaPackSellingState State => this.stateMachine.CurrentState;

        public event Action Completed;

        /// <summary>
        /// The handlers below only translate UI actions into triggers; what each trigger does
        /// depends on the state machine's current state.
        /// </summary>
        void IOfferResultHandler.HandleAlreadyHaveKey()
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.OfferAlreadyHaveKeyClicked);
        }

        void IOfferResultHandler.HandlePayWithPayPal(IOffer offer)
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
        }

        void IOfferResultHandler.HandlePayWithCard(IOffer offer)
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.OfferFastSpringButtonClicked, offer);
        }

        void ICloseHandler.HandleClose()
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.CloseClicked);
        }

        void IEnterKeyResultHandler.HandleKeyChanged(string key)
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.EnterKeyTyping, key);
        }

        void IEnterKeyResultHandler.HandleEnteredKeyAccept(string key)
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.EnterKeyAccept, key);
        }

        void IEnterKeyResultHandler.HandleGetKeyLink()
        {
            this.stateMachine.Fire(MegaPackStateMachineTrigger.EnterKeyGetKey);
        }

        /// <summary>
        /// Activates the key only when reactivation succeeds; on failure nothing happens and the
        /// enter-key window stays open. Unlike KeyEnterAccept, no trigger is fired here, so no
        /// success dialog follows.
        /// </summary>
        public void HandleReactivateKeyLink(string key)
        {
            if (this.reactivateKeyService.TryReactivateKey(key))
            {
                this.megaPack.Activate(key);
                // The statistics sender may be null; the null-conditional call then skips
                // reporting but activation still happens.
                this.keyActivationStatisticsSender?.SendKeyActivation(key);
                this.packSaleUiService.CloseEnterKey();
            }
        }

        public void HandleGetFreeKeyLink(string key)
        {
            // This wizard offers no free-key path; any call throws regardless of the key.
            throw new NotSupportedException();
        }

        private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
        {
            this.packSaleUiService.ShowEnterKeyInstalled(e.Key);
        }

        private void ShowSuccessDialog(object sender, EventArgs e)
        {
            this.packSaleUiService.ShowSuccessDialog();
        }

        /// <summary>
        /// Order matters: the key is activated and reported first, then the machine moves to the
        /// success dialog, and only then is the enter-key window closed.
        /// </summary>
        private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
        {
            this.megaPack.Activate(e.Key);
            this.keyActivationStatisticsSender?.SendKeyActivation(e.Key);
            this.stateMachine.Fire(MegaPackStateMachineTrigger.SuccessDialogShow);
            this.packSaleUiService.CloseEnterKey();
        }

        private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
        {
            // Assigned inside the lambda; after the call it holds the check's result only if the
            // action has run by then, otherwise it is still null.
            KeyValidationResult result = null;

            // Key entry is disabled while the license checker runs, so typing cannot change the
            // key during validation.
            this.packSaleUiService.ExecuteInDisabledKeyEnterContext(
                () => { result = this.licenseChecker.CheckKey(e.Key, true); });

            this.reactivateKeyService.HandleKeyValidationResult(result);

            this.packSaleUiService.ApplyKeyValidationResult(result);
        }

        private void UrlPayPalOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            // Each payment attempt gets its own new Guid, separate from wizardSessionId.
            var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);
            this.payPalPaymentSystem.Pay(paymentInfo);
            this.SendAnalyticsOnPaypalButtonClicked(offerAcceptedEventArgs);

            // The extra split-test event is sent only when the week split test is registered,
            // tagged "paypal", the form source and the group.
            if (SplitTests.WasAdded<MegapackForWeekSplitTest>())
            {
                this.analytics.HandleEvent(new MegapackForWeekSplitTestOfferOpened(
                    offerAcceptedEventArgs.Offer.Type.ToAnalyticsString(),
                    "paypal",
                    this.purchaseFormSource.ToAnalyticsString(),
                    SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>()
                        .ToString()));
            }

            // UrlOpened is fired only after payment has started and all analytics are sent.
            this.stateMachine.Fire(MegaPackStateMachineTrigger.UrlOpened);
        }

        private void UrlFastspringOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            var offer = offerAcceptedEventArgs.Offer;

            // Inside the week split test, the Trial group replaces every non-Unlimited offer with
            // a SubscriptionOffer built from the original's fields. The first argument is
            // PreviousPrice for a OneWeek offer and Price for any other type, and the last
            // argument is 0. Unlimited offers and other groups pass through unchanged.
            if (SplitTests.WasAdded<MegapackForWeekSplitTest>())
            {
                if (SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>()
                    == MegapackForWeekSplitTest.Groups.Trial
                    && offerAcceptedEventArgs.Offer.Type != OfferType.Unlimited)
                {
                    offer = new SubscriptionOffer(
                        offer.Type == OfferType.OneWeek ? offer.PreviousPrice : offer.Price,
                        offer.Product,
                        offer.Pack,
                        offer.Type,
                        offer.Currency,
                        offer.Coupon,
                        offer.PreviousPrice,
                        0);
                }

                // Analytics here and in SendAnalyticsOnFastspringButtonClicked use the original
                // offer from the event args, not the replaced one.
                this.analytics.HandleEvent(new MegapackForWeekSplitTestOfferOpened(
                    offerAcceptedEventArgs.Offer.Type.ToAnalyticsString(),
                    "fastspring",
                    this.purchaseFormSource.ToAnalyticsString(),
                    SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>()
                        .ToString()));
            }

            var paymentInfo = new PaymentInfo(Guid.NewGuid(), offer);

            // The in-app payment system is used when the compatibility check passes; otherwise the
            // regular system is used.
            if (this.inAppCompatibilityChecker.IsCompatible())
            {
                this.inAppFastSpringPaymentSystem.Pay(paymentInfo);
            }
            else
            {
                this.fastSpringPaymentSystem.Pay(paymentInfo);
            }

            this.SendAnalyticsOnFastspringButtonClicked(offerAcceptedEventArgs);
            this.stateMachine.Fire(MegaPackStateMachineTrigger.UrlOpened);
        }

        private void KeyEnter(object sender, EventArgs e)
        {
            this.analytics.HandleEvent(new ShowInsertKeyWindowEvent());
            this.packSaleUiService.ShowEnterKey();
        }

        private void ShowOffer(object sender, EventArgs e)
        {
            // The payment parameter is set before the offer is shown, so payments started from
            // this offer carry it.
            this.SetAdditionalParameterToPaymentAnalyticsData();
            this.SendShowOfferEvent(PackType.MegaPack.ToString());
            this.packSaleUiService.ShowOffer();
        }

        public void Start()
        {
            // An installed pack skips the offer and shows its current license key instead.
            if (this.megaPack.IsInstalled)
            {
                this.stateMachine.Fire(MegaPackStateMachineTrigger.EnterKeyInstalledShow, this.megaPack.GetLicense().Key);
            }
            else
            {
                if (SplitTests.WasAdded<MegapackForWeekSplitTest>())
                {
                    // FromMenu maps to "help_menu"; every other source, FromAds included, maps to
                    // "main_window".
                    var source = this.purchaseFormSource == MegaPackPurchaseFormSource.FromMenu ? "help_menu" : "main_window";
                    this.analytics.HandleEvent(new MegapackForWeekEvents.ClickInstallButtonEvent(
                        source,
                        SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>()
                            .GroupName));
                }

                this.stateMachine.Fire(MegaPackStateMachineTrigger.OfferShow);
            }
        }

        private void SendShowOfferEvent(string packName)
        {
            // Uses the fixed name "Mega Pack"; the packName argument goes only to
            // offerAnalyticsSender.
            this.analytics.HandleEvent(new ShowPackOfferEvent("Mega Pack"));

            IEvent showMegaPackWizardEvent;
            switch (this.purchaseFormSource)
            {
                case MegaPackPurchaseFormSource.FromMenu:
                    showMegaPackWizardEvent = new MegaPackShowWizardFromMenuEvent(this.wizardSessionId);
                    break;
                case MegaPackPurchaseFormSource.FromAds:
                    showMegaPackWizardEvent = new MegaPackShowWizardFromAdsEvent(this.wizardSessionId);
                    break;
                // Any source other than FromMenu or FromAds gets the generic wizard event.
                default:
                    showMegaPackWizardEvent = new MegaPackShowWizardEvent(this.wizardSessionId);
                    break;
            }

            this.analytics.HandleEvent(showMegaPackWizardEvent);

            this.offerAnalyticsSender.SendShowOfferEvent(packName, this.purchaseFormSource.ToAnalyticsString());
        }

        private void SendAnalyticsOnPaypalButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            // Only OneYear and Unlimited get a per-type click event; other types, such as OneWeek,
            // send only the generic click and the pay-selected event.
            switch (offerAcceptedEventArgs.Offer.Type)
            {
                case OfferType.OneYear:
                    this.analytics.HandleEvent(new MegaPackPayPalOneYearClickEvent(this.wizardSessionId));
                    break;
                case OfferType.Unlimited:
                    this.analytics.HandleEvent(new MegaPackPayPalUnlimitedClickEvent(this.wizardSessionId));
                    break;
            }

            this.analytics.HandleEvent(new ClickPaymentButtonEvent(
                "Mega Pack",
                "PP",
                offerAcceptedEventArgs.Offer.Type.ToString()));

            this.offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "paypal", this.purchaseFormSource.ToAnalyticsString());
        }

        private void SendAnalyticsOnFastspringButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            // Same split as the PayPal case: only OneYear and Unlimited get a per-type event.
            switch (offerAcceptedEventArgs.Offer.Type)
            {
                case OfferType.OneYear:
                    this.analytics.HandleEvent(new MegaPackFastSpringOneYearClickEvent(this.wizardSessionId));
                    break;
                case OfferType.Unlimited:
                    this.analytics.HandleEvent(new MegaPackFastSpringUnlimitedClickEvent(this.wizardSessionId));
                    break;
            }

            this.analytics.HandleEvent(new ClickPaymentButtonEvent(
                "Mega Pack",
                "FS",
                offerAcceptedEventArgs.Offer.Type.ToString()));

            this.offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "fastspring", this.purchaseFormSource.ToAnalyticsString());
        }

        private void SetAdditionalParameterToPaymentAnalyticsData()
        {
            // Stores the purchase form source under "fvc_mega_pack_from" in the shared payment
            // parameters builder.
            this.paymentParametersBuilder.SetAdditionalParameter(
                "fvc_mega_pack_from",
                this.purchaseFormSource.ToAnalyticsString());
        }
    }
}
