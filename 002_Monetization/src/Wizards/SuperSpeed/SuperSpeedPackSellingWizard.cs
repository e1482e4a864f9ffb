/*
 * Sells the super speed pack by turning user actions into state machine triggers and turning the
 * state machine's events back into UI calls, payments and analytics. The public Handle methods and
 * the explicit IStripeShoppingCartHandler methods only fire triggers. The constructor subscribes
 * private handlers to the machine's events, and those handlers show dialogs, start PayPal
 * payments, build the Stripe cart, check keys and log events. Start chooses the first trigger.
 * Several handlers read State to pick an analytics label, so they see whatever state the machine
 * holds while it raises the event. When the PayPalOnlyUnlimitedSplitTest group is Enabled,
 * non-lifetime offers are paired with or swapped for the lifetime offer.
 */
using System;
using System.Linq;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents;
using Analytics.Events.ShoppingCartEvents;
using Common.Features;
using Common.Models;
using Common.Tools;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Packs.SuperSpeed;
using Monetization.Payments;
using Monetization.ResultHandlers;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.ReactivateKey;
using Monetization.ViewModels;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.Wizards.SuperSpeed
{
    /// <summary>
    /// Acts as a handler for several interfaces at once, so the offer views, the enter-key view and
    /// the Stripe cart can all report back to this one object.
    /// </summary>
    public class SuperSpeedPackSellingWizard : ISuperSpeedPackSellingWizard, IOfferResultHandler, ICloseHandler,
        IEnterKeyResultHandler, IPackSellingWizardSpy, IStripeShoppingCartHandler
    {
        private readonly IPack _superSpeedPack;
        private readonly ILicenseChecker _licenseChecker;
        private readonly ISuperSpeedPackStateMachine _stateMachine;
        private readonly IPackSaleUiService _packSaleUiService;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IAnalytics _analytics;
        private readonly IPaymentSystem _payPalPaymentSystem;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IBusinessFeature _giraffeDisplayCondition;
        private readonly IOfferAnalyticsSender _offerAnalyticsSender;
        private readonly IDiscountOfferAnalyticsSender _discountOfferAnalyticsSender;
        private readonly IStripeShoppingCartViewModelFactory _stripeShoppingCartViewModelFactory;
        private readonly IWebPaymentAnalyticsSender _paymentAnalyticsSender;
        /// <summary>
        /// Set each time a Stripe cart is opened and kept so the close event can close that same
        /// cart; it stays null until the first cart is created.
        /// </summary>
        private IStripeShoppingCartViewModel _stripeShoppingCartViewModel;
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;

        public SuperSpeedPackSellingWizard(IPack superSpeedPack,
            ILicenseChecker licenseChecker,
            ISuperSpeedPackStateMachine stateMachine,
            IPackSaleUiService packSaleUiService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IAnalytics analytics,
            IPaymentSystem payPalPaymentSystem,
            IReactivateKeyService reactivateKeyService,
            IBusinessFeature giraffeDisplayCondition,
            IOfferAnalyticsSender offerAnalyticsSender,
            IDiscountOfferAnalyticsSender discountOfferAnalyticsSender,
            IStripeShoppingCartViewModelFactory stripeShoppingCartViewModelFactory,
            IWebPaymentAnalyticsSender paymentAnalyticsSender,
            IPaymentParametersBuilder paymentParametersBuilder)
        {
            _superSpeedPack = superSpeedPack;
            _licenseChecker = licenseChecker;
            _stateMachine = stateMachine;
            _packSaleUiService = packSaleUiService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _analytics = analytics;
            _payPalPaymentSystem = payPalPaymentSystem;
            _reactivateKeyService = reactivateKeyService;
            _giraffeDisplayCondition = giraffeDisplayCondition;
            _offerAnalyticsSender = offerAnalyticsSender;
            _discountOfferAnalyticsSender = discountOfferAnalyticsSender;
            _stripeShoppingCartViewModelFactory = stripeShoppingCartViewModelFactory;
            _paymentAnalyticsSender = paymentAnalyticsSender;
            _paymentParametersBuilder = paymentParametersBuilder;
            // Runs before the state machine subscriptions below. The handlers read view models
            // from the UI service (for example the offer list used for the lifetime swap), so
            // these must exist first.
            _packSaleUiService.InitializeViewModels(this, this);
            _stateMachine.OfferShow += ShowOffer;
            _stateMachine.DiscountOfferShow += ShowDiscountOffer;
            _stateMachine.EnterKeyShow += KeyEnter;
            _stateMachine.PayPalShoppingCartOpening += PayPalShoppingCartOpening;
            _stateMachine.StripeShoppingCartOpening += StripeShoppingCartOpening;
            _stateMachine.EnterKeyTyping += KeyEnterTyping;
            _stateMachine.EnterKeyAccept += KeyEnterAccept;
            _stateMachine.SuccessDialog += ShowSuccessDialog;
            _stateMachine.CloseStripeShoppingCart += StateMachineOnCloseStripeShoppingCart;
            _stateMachine.StripeShoppingCartPayButtonClicked += StripeShoppingCartPayButtonClicked;
            _stateMachine.StripeShoppingCartPaymentProcessSuccessful += StripeShoppingCartPaymentProcessSuccessful;
            _stateMachine.PayPalTabOpened += PayPalTabOpened;
            _stateMachine.EnterKeyInstalled += EnterKeyInstalled;
            // The lambda reads Completed when the machine completes, not here, so subscribers
            // added after construction are still notified.
            _stateMachine.Completed += () => Completed?.Invoke();
        }

        public event Action Completed;

        /// <summary>
        /// Read live from the state machine on each access; the wizard keeps no copy of the state.
        /// </summary>
        public SuperSpeedPackSellingState State
        {
            get { return _stateMachine.CurrentState; }
        }

        /// <summary>
        /// A cast, not a conversion: it throws InvalidCastException if the injected service does
        /// not implement IPackSaleUiServiceSpy. The Stripe and PayPal handlers also go through it
        /// to reach the offer list.
        /// </summary>
        public IPackSaleUiServiceSpy PackSaleUiService
        {
            get { return (IPackSaleUiServiceSpy)_packSaleUiService; }
        }

        private void ShowOffer(object sender, EventArgs e)
        {
            SendShowOfferEvent(PackType.SuperSpeed.ToString());

            _packSaleUiService.ShowOffer();
        }

        /// <summary>
        /// The show events are sent only when the discount offer is actually displayed.
        /// </summary>
        private void ShowDiscountOffer(object sender, EventArgs e)
        {
             if (_giraffeDisplayCondition.IsApplicable())
            {
                SendShowDiscountOfferEvent(PackType.SuperSpeed.ToString());
                _packSaleUiService.ShowDiscountOffer();
            }
            else
            {
                // When the condition does not apply, the discount step is skipped by firing
                // CloseClicked, the same trigger as a user close.
                HandleClose();
            }
        }

        private void KeyEnter(object sender, EventArgs e)
        {
            _analytics.HandleEvent(new ShowInsertKeyWindowEvent());
            _packSaleUiService.ShowEnterKey();
        }

        /// <summary>
        /// Every click starts a new payment session Guid. Example: a SpeedUpByWeek offer with the
        /// split test Enabled is replaced by the first LifeTime offer in the offer list, so the
        /// PayPal payment is for the lifetime offer.
        /// </summary>
        private void PayPalShoppingCartOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            PaymentInfo paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);

            if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>() &&
                SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled &&
                paymentInfo.Offer.Type != OfferType.LifeTime)
            {
                IOffer lifetimeOffer = PackSaleUiService.ContainerViewModel.OfferViewModel.Offers.FirstOrDefault(o => o.Type == OfferType.LifeTime);
                paymentInfo = new PaymentInfo(Guid.NewGuid(), lifetimeOffer);
            }
            _payPalPaymentSystem.Pay(paymentInfo);
            // Analytics gets the original event args, so it records the offer the user clicked
            // even when the payment used the lifetime offer.
            SendAnalyticsOnPaypalButtonClicked(offerAcceptedEventArgs);

            // Fired last, so the analytics above still read the state that raised this event,
            // which decides the discount or regular label.
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.PayPalShoppingCartOpened);
        }

        /// <summary>
        /// Nothing is paid here. The cart view model gets the clicked offer's payment info, plus a
        /// separate lifetime payment info when the split test is Enabled and the clicked offer is
        /// not LifeTime.
        /// </summary>
        private void StripeShoppingCartOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            PaymentInfo paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);

            SendAnalyticsOnPayWithCardButtonClicked(offerAcceptedEventArgs);
            // The parameters are updated before the analytics sender sends this session id; the
            // send is skipped if no sender was injected.
            AddPaymentAnalyticsParameters(paymentInfo, _paymentParametersBuilder);

            _paymentAnalyticsSender?.Send(paymentInfo.PaymentSessionId);

            if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>() &&
                SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled &&
                paymentInfo.Offer.Type != OfferType.LifeTime)
            {
                var additionalOffer = PackSaleUiService.ContainerViewModel.OfferViewModel.Offers.FirstOrDefault(o => o.Type == OfferType.LifeTime);
                PaymentInfo lifeTimePaymentInfo = new PaymentInfo(Guid.NewGuid(), additionalOffer);
                _stripeShoppingCartViewModel = _stripeShoppingCartViewModelFactory.CreateViewModel(paymentInfo, lifeTimePaymentInfo);
            }
            else
            {
                // Without the split test, or for a LifeTime offer, the cart gets no alternative
                // payment info.
                _stripeShoppingCartViewModel = _stripeShoppingCartViewModelFactory.CreateViewModel(paymentInfo, null);    
            }

            // Passes this wizard as the cart's handler, which routes cart actions back through the
            // explicit interface methods below.
            _packSaleUiService.ShowStripeShoppingCart(_stripeShoppingCartViewModel, this);
        }

        /// <summary>
        /// The builder outlives one purchase, so a stale "PayPalUnlimited" value is removed first.
        /// Example: a week click sets "from_subscription_week"; a later LifeTime click removes it
        /// and sets nothing. Without the Enabled split test group the builder is not touched.
        /// </summary>
        private void AddPaymentAnalyticsParameters(PaymentInfo paymentInfo, IPaymentParametersBuilder paymentParametersBuilder)
        {
            if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>() &&
                SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled)
            {
                if (paymentParametersBuilder.IsExistsAdditionalParameter("PayPalUnlimited"))
                {
                    paymentParametersBuilder.RemoveAdditionalParameter("PayPalUnlimited");
                }

                if (paymentInfo.Offer.Type == OfferType.SpeedUpByWeek)
                {
                    paymentParametersBuilder.SetAdditionalParameter("PayPalUnlimited", "from_subscription_week");
                }

                if (paymentInfo.Offer.Type == OfferType.SpeedUpByMonth)
                {
                    paymentParametersBuilder.SetAdditionalParameter("PayPalUnlimited", "from_subscription_month");
                }
            }
        }

        /// <summary>
        /// The key check runs inside the UI service's disabled-input context, and its result comes
        /// out through the closure variable. The check is limited to speed-up-only keys. The same
        /// result goes first to the reactivation service and then to the view.
        /// </summary>
        private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
        {
            KeyValidationResult keyValidationResult = null;
            _packSaleUiService.ExecuteInDisabledKeyEnterContext(() => keyValidationResult = _licenseChecker.CheckKey(e.Key, speedUpOnlyPack: true));
            _reactivateKeyService.HandleKeyValidationResult(keyValidationResult);

            _packSaleUiService.ApplyKeyValidationResult(keyValidationResult);
        }

        /// <summary>
        /// The pack is activated before SuccessDialogShow is fired. Activation statistics are sent
        /// only when a sender was injected.
        /// </summary>
        private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
        {
            _superSpeedPack.Activate(e.Key);
            if (_keyActivationStatisticsSender != null) _keyActivationStatisticsSender.SendKeyActivation(e.Key);

            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.SuccessDialogShow);
            // The enter-key window closes after the trigger, so the success dialog is requested
            // while the window is still open.
            _packSaleUiService.CloseEnterKey();
        }

        private void ShowSuccessDialog(object sender, EventArgs e)
        {
            _packSaleUiService.ShowSuccessDialog();
        }

        private void StateMachineOnCloseStripeShoppingCart(object sender, EventArgs eventArgs)
        {
            // No Stripe cart has been opened yet, so there is nothing to close.
            if (_stripeShoppingCartViewModel == null)
            {
                return;
            }

            _packSaleUiService.CloseStripeShoppingCart(_stripeShoppingCartViewModel);
        }

        private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
        {
            _packSaleUiService.ShowEnterKeyInstalled(e.Key);
        }

        public void HandleClose()
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.CloseClicked);
        }

        public void HandleAlreadyHaveKey()
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.OfferAlreadyHaveKeyClicked);
        }

        /// <summary>
        /// Fires the same trigger as HandlePayWithPayPalButtonClicked.
        /// </summary>
        public void HandlePayWithPayPal(IOffer offer)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
        }

        public void HandlePayWithCard(IOffer offer)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.OfferStripeButtonClicked, offer);
        }

        public void HandleKeyChanged(string key)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.EnterKeyTyping, key);
        }

        public void HandleEnteredKeyAccept(string key)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.EnterKeyAccept, key);
        }

        public void HandleGetKeyLink()
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.EnterKeyGetKey);
        }

        /// <summary>
        /// The key is activated only if reactivation succeeds. No trigger is fired, so the state
        /// machine is not moved and no success dialog is requested, unlike KeyEnterAccept.
        /// </summary>
        public void HandleReactivateKeyLink(string key)
        {
            if (_reactivateKeyService.TryReactivateKey(key))
            {
                _superSpeedPack.Activate(key);
                if (_keyActivationStatisticsSender != null) _keyActivationStatisticsSender.SendKeyActivation(key);
                _packSaleUiService.CloseEnterKey();
            }
        }

        public void HandleGetFreeKeyLink(string key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// An installed pack goes straight to the installed-key screen with its current license
        /// key; otherwise the sale starts at the offer.
        /// </summary>
        public void Start()
        {
            if (_superSpeedPack.IsInstalled)
            {
                _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.EnterKeyInstalledShow, _superSpeedPack.GetLicense().Key);
            }
            else
            {
                _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.OfferShow);
            }
        }

        /// <summary>
        /// packName comes from the enum name, "SuperSpeed", while the general event uses the fixed
        /// label "Super Speed".
        /// </summary>
        private void SendShowOfferEvent(string packName)
        {
            _analytics.HandleEvent(new ShowPackOfferEvent("Super Speed"));
            _offerAnalyticsSender.SendShowOfferEvent(packName);
        }

        private void SendShowDiscountOfferEvent(string packName)
        {
            _analytics.HandleEvent(new ShowPackOfferEvent("Giraffe Super Speed"));
            _discountOfferAnalyticsSender.SendShowDiscountOfferEvent(packName);
        }

        /// <summary>
        /// Labels come from the state and the split test. Example: split test Enabled, state not
        /// from discount, SpeedUpByMonth gives ("Super Speed", "PP", "UnlimitedFromMonth"). From
        /// discount, the "Giraffe Super Speed" label always uses the plain offer type name.
        /// </summary>
        private void SendAnalyticsOnPaypalButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>() &&
                SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled &&
                offerAcceptedEventArgs.Offer.Type != OfferType.LifeTime)
            {
                ClickPaymentButtonEvent unlimitedOfferEvent = null;
                if (State == SuperSpeedPackSellingState.OpenPayPalShoppingCartFromDiscount)
                {
                    unlimitedOfferEvent = new ClickPaymentButtonEvent("Giraffe Super Speed", "PP", offerAcceptedEventArgs.Offer.Type.ToString());
                }
                else
                {
                    switch (offerAcceptedEventArgs.Offer.Type)
                    {
                        case OfferType.SpeedUpByWeek:
                            unlimitedOfferEvent = new ClickPaymentButtonEvent("Super Speed", "PP", "UnlimitedFromWeek");
                            break;
                        case OfferType.SpeedUpByMonth:
                            unlimitedOfferEvent = new ClickPaymentButtonEvent("Super Speed", "PP", "UnlimitedFromMonth");
                            break;
                        default:
                            unlimitedOfferEvent = new ClickPaymentButtonEvent("Super Speed", "PP", offerAcceptedEventArgs.Offer.Type.ToString());
                            break;
                    }
                }

                _analytics.HandleEvent(unlimitedOfferEvent);
            }
            else
            {
                ClickPaymentButtonEvent priceableOfferEvent;
                if (State == SuperSpeedPackSellingState.OpenPayPalShoppingCartFromDiscount)
                {
                    priceableOfferEvent = new ClickPaymentButtonEvent("Giraffe Super Speed", "PP", offerAcceptedEventArgs.Offer.Type.ToString());
                }
                else
                {
                     priceableOfferEvent = new ClickPaymentButtonEvent("Super Speed", "PP", offerAcceptedEventArgs.Offer.Type.ToString()); 
                }

                _analytics.HandleEvent(priceableOfferEvent);
            }

            // The pay-selected event goes to the discount sender or the regular sender by state.
            // If the state is neither PayPal cart state, neither sender is called.
            if (State == SuperSpeedPackSellingState.OpenPayPalShoppingCartFromDiscount)
            {
                _discountOfferAnalyticsSender.SendPaySelectedDiscountEvent(offerAcceptedEventArgs.Offer, "paypal");
            }

            if (State == SuperSpeedPackSellingState.OpenPayPalShoppingCart)
            {
                _offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "paypal");
            }

            // Sent only when the RemoveLogoAndSpeedUp test was added and its group is Disabled.
            if (IsRemoveLogoAndSpeedUpExperimentPlayedOutAsDefault())
            {
                _analytics.HandleEvent(new ClickPayWithPayPalButtonEvent(offerAcceptedEventArgs.Offer.Product.ToString()));
            }
        }

        /// <summary>
        /// Returns false when the test was never added, so the extra click events are then skipped.
        /// </summary>
        private static bool IsRemoveLogoAndSpeedUpExperimentPlayedOutAsDefault()
        {
            return SplitTests.WasAdded<RemoveLogoAndSpeedUpSplitTest>() &&
                   SplitTests.GetSplitTestGroupFor<RemoveLogoAndSpeedUpSplitTest>() ==
                   RemoveLogoAndSpeedUpSplitTest.Groups.Disabled;
        }

        /// <summary>
        /// The label depends on StripeShoppingCartFromDiscount. Every card click also logs a cart
        /// show event for the offer's product.
        /// </summary>
        private void SendAnalyticsOnPayWithCardButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            ClickPaymentButtonEvent clickPaymentButtonEvent = State == SuperSpeedPackSellingState.StripeShoppingCartFromDiscount
                ? new ClickPaymentButtonEvent("Giraffe Super Speed", "Stripe", offerAcceptedEventArgs.Offer.Type.ToString())
                : new ClickPaymentButtonEvent("Super Speed", "Stripe", offerAcceptedEventArgs.Offer.Type.ToString());

            _analytics.HandleEvent(clickPaymentButtonEvent);
            _analytics.HandleEvent(new StripeShoppingCartShowEvent(offerAcceptedEventArgs.Offer.Product.ToString()));
            if (IsRemoveLogoAndSpeedUpExperimentPlayedOutAsDefault())
            {
                _analytics.HandleEvent(new ClickPayWithCardButtonEvent(offerAcceptedEventArgs.Offer.Product.ToString()));
            }
        }

        /// <summary>
        /// The discount label is chosen from the PaymentProcessingFromDiscount state, not the cart
        /// state used by the other Stripe handlers.
        /// </summary>
        private void StripeShoppingCartPayButtonClicked(object sender, PayButtonClickedEventArgs e)
        {
            PayButtonClick ev = State == SuperSpeedPackSellingState.PaymentProcessingFromDiscount
                ? new PayButtonClick("Giraffe Super Speed", "Stripe", e.PaymentInfo.Offer.Type.ToString())
                : new PayButtonClick("Super Speed", "Stripe", e.PaymentInfo.Offer.Type.ToString());

            _analytics.HandleEvent(ev);
        }

        /// <summary>
        /// The discount label is chosen from StripeShoppingCartFromDiscount, the state the machine
        /// holds when it raises this event.
        /// </summary>
        private void StripeShoppingCartPaymentProcessSuccessful(object sender, SuccessfulPaymentEventArgs e)
        {
            SuccessfulPayment ev = State == SuperSpeedPackSellingState.StripeShoppingCartFromDiscount
                ? new SuccessfulPayment("Giraffe Super Speed", "Stripe", e.PaymentInfo.Offer.Type.ToString())
                : new SuccessfulPayment("Super Speed", "Stripe", e.PaymentInfo.Offer.Type.ToString());

            _analytics.HandleEvent(ev);
        }

        /// <summary>
        /// The discount label depends on OpenPayPalTabFromDiscount.
        /// </summary>
        private void PayPalTabOpened(object sender, PayPalOpenedEventArgs e)
        {
            PayPalOpened ev = State == SuperSpeedPackSellingState.OpenPayPalTabFromDiscount
                ? new PayPalOpened("Giraffe Super Speed", e.PaymentInfo.Offer.Type.ToString())
                : new PayPalOpened("Super Speed", e.PaymentInfo.Offer.Type.ToString());

            _analytics.HandleEvent(ev);
        }

        /// <summary>
        /// The IStripeShoppingCartHandler members are explicit, so they are reachable only through
        /// that interface, as the cart gets it at ShowStripeShoppingCart; each forwards the payment
        /// info or outcome as a trigger.
        /// </summary>
        void IStripeShoppingCartHandler.HandlePayWithStripeButtonClicked(IPaymentInfo paymentInfo)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.PayClicked, paymentInfo);
        }

        /// <summary>
        /// Public and not explicit, and fires the same trigger as HandlePayWithPayPal, so the offer
        /// view and the cart both start PayPal the same way.
        /// </summary>
        public void HandlePayWithPayPalButtonClicked(IOffer offer)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
        }

        void IStripeShoppingCartHandler.HandlePaymentProcessSuccessful(IPaymentInfo paymentInfo)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.PaymentProcessSuccessful, paymentInfo);
        }

        void IStripeShoppingCartHandler.HandlePaymentProcessFail()
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.PaymentProcessFail);
        }

        void IStripeShoppingCartHandler.HandleCardPreCheckFail()
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.CardPreCheckFail);
        }

        void IStripeShoppingCartHandler.HandlePayPalTabOpened(IPaymentInfo paymentInfo)
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.PayPalTabOpened, paymentInfo);
        }

        void IStripeShoppingCartHandler.HandlePayPalTabClosed()
        {
            _stateMachine.Fire(SuperSpeedPackStateMachineTrigger.PayPalTabClosed);
        }
    }
}
