/*
 * Runs the sale of the remove-branding pack. UI callbacks and Stripe cart callbacks become
 * triggers fired on the state machine. The machine's events come back to the private handlers
 * here, which show windows, start payments, activate keys and send analytics. So control loops
 * from the UI to a Handle method, to Fire, to a state-machine event, and back to the UI service.
 * Start must be called after construction to fire the first trigger. The session id, the current
 * Stripe cart view model and the shared payment parameters builder are the state kept across
 * calls.
 */
using System;
using System.Linq;
using Analytics;
using Analytics.Events;
using Analytics.Events.FVC;
using Analytics.Events.ShoppingCartEvents;
using Common.Features;
using Common.Models;
using Common.Tools;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Packs.RemoveBranding;
using Monetization.Payments;
using Monetization.ResultHandlers;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.ReactivateKey;
using Monetization.ViewModels;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.Wizards.RemoveBranding
{
	/// <summary>
	/// One instance plays every handler role: it is passed twice to InitializeViewModels and also
	/// to the Stripe cart. Each UI or cart action therefore lands in a method below that fires a
	/// trigger.
	/// </summary>
	public class RemoveBrandingPackSellingWizard : IRemoveBrandingPackSellingWizard, IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IPackSellingWizardSpy, IStripeShoppingCartHandler
	{
		/// <summary>
		/// Fixed for the life of this wizard and put into each show-wizard, purchase-form and
		/// discount-form event, so those events from one session share an id.
		/// </summary>
		private readonly Guid _wizardSessionId = Guid.NewGuid();
		private readonly IPack _removeBrandingPack;
		private readonly ILicenseChecker _licenseChecker;
		private readonly IRemoveBrandingPackStateMachine _stateMachine;
		private readonly IPackSaleUiService _packSaleUiService;
		private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
		private readonly IAnalytics _analytics;
		private readonly IPaymentSystem _payPalPaymentSystem;
		private readonly IReactivateKeyService _reactivateKeyService;
		/// <summary>
		/// Decides whether the discount offer appears at all; when it is not applicable,
		/// ShowDiscountOffer closes the wizard instead.
		/// </summary>
		private readonly IBusinessFeature _giraffeDisplayCondition;
		/// <summary>
		/// Shared across calls: SendShowOfferEvent and AddPaymentAnalyticsParameters set additional
		/// parameters on it, and they stay set until overwritten or removed.
		/// </summary>
		private readonly IPaymentParametersBuilder _paymentParametersBuilder;
		private readonly RemoveBrandingPackPurchaseFormSource _purchaseFormSource;
		private readonly IOfferAnalyticsSender _offerAnalyticsSender;
		private readonly IDiscountOfferAnalyticsSender _discountOfferAnalyticsSender;
		private readonly IStripeShoppingCartViewModelFactory _stripeShoppingCartViewModelFactory;
		private readonly IWebPaymentAnalyticsSender _paymentAnalyticsSender;
		/// <summary>
		/// Null until the Stripe cart first opens, and replaced each time it opens again, so it
		/// always refers to the most recently shown cart.
		/// </summary>
		private IStripeShoppingCartViewModel _stripeShoppingCartViewModel;

		public RemoveBrandingPackSellingWizard(
			IPack removeBrandingPack, 
			ILicenseChecker licenseChecker, 
			IRemoveBrandingPackStateMachine stateMachine, 
			IPackSaleUiService packSaleUiService,
			IKeyActivationStatisticsSender keyActivationStatisticsSender, 
			IAnalytics analytics, 
			IPaymentSystem payPalPaymentSystem, 
			IReactivateKeyService reactivateKeyService, 
			IBusinessFeature giraffeDisplayCondition, 
			IPaymentParametersBuilder paymentParametersBuilder, 
			RemoveBrandingPackPurchaseFormSource purchaseFormSource, 
			IOfferAnalyticsSender offerAnalyticsSender, 
			IDiscountOfferAnalyticsSender discountOfferAnalyticsSender, 
			IStripeShoppingCartViewModelFactory stripeShoppingCartViewModelFactory, 
			IWebPaymentAnalyticsSender paymentAnalyticsSender)
		{
			_removeBrandingPack = removeBrandingPack;
			_licenseChecker = licenseChecker;
			_stateMachine = stateMachine;
			_packSaleUiService = packSaleUiService;
			_keyActivationStatisticsSender = keyActivationStatisticsSender;
			_analytics = analytics;
			_payPalPaymentSystem = payPalPaymentSystem;
			// Both arguments are this instance, in its offer-result and close/key handler roles.
			_packSaleUiService.InitializeViewModels(this, this);

			// Each subscription ties a state-machine event to the handler that does its side
			// effects. The wizard itself only fires triggers and reacts to these events.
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
			// Forwards completion together with the source the wizard was opened from; the
			// null-conditional call means nothing happens when no one has subscribed.
			_stateMachine.Completed += () => Completed?.Invoke(_purchaseFormSource);

            _reactivateKeyService = reactivateKeyService;
		    _giraffeDisplayCondition = giraffeDisplayCondition;
		    _paymentParametersBuilder = paymentParametersBuilder;
		    _purchaseFormSource = purchaseFormSource;
		    _offerAnalyticsSender = offerAnalyticsSender;
		    _discountOfferAnalyticsSender = discountOfferAnalyticsSender;
		    _stripeShoppingCartViewModelFactory = stripeShoppingCartViewModelFactory;
		    _paymentAnalyticsSender = paymentAnalyticsSender;
		}

	    /// <summary>
	    /// The close event can come before any cart was opened; the null check makes it a no-op
	    /// then.
	    /// </summary>
	    private void StateMachineOnCloseStripeShoppingCart(object sender, EventArgs e)
	    {
            if (_stripeShoppingCartViewModel == null)
                return;

            _packSaleUiService.CloseStripeShoppingCart(_stripeShoppingCartViewModel);
	    }

        /// <summary>
        /// Raised with the purchase form source once the state machine reports completion.
        /// </summary>
        public event Action<RemoveBrandingPackPurchaseFormSource> Completed;

		/// <summary>
		/// Read by the analytics methods at the moment they run, to choose between discount and
		/// regular labels.
		/// </summary>
		public RemoveBrandingPackSellingState State { get { return _stateMachine.CurrentState; } }
		/// <summary>
		/// A plain cast, so the UI service must also implement IPackSaleUiServiceSpy or an
		/// InvalidCastException is thrown. Both cart-opening handlers read the offer list through
		/// it.
		/// </summary>
		public IPackSaleUiServiceSpy PackSaleUiService { get { return (IPackSaleUiServiceSpy)_packSaleUiService; } }

		private void ShowOffer(object sender, EventArgs e)
		{
			// The pack name passed here only reaches the offer analytics sender; the other events
			// sent use fixed labels.
			SendShowOfferEvent(PackType.RemoveBrandingPack.ToString());
			_packSaleUiService.ShowOffer();
		}

		private void ShowDiscountOffer(object sender, EventArgs e)
		{
			// Only when the condition holds are the discount events sent and the window shown.
			// Otherwise the CloseClicked trigger is fired, just as if the user had closed it.
			if (_giraffeDisplayCondition.IsApplicable())
			{
				SendShowDiscountOfferEvent(PackType.RemoveBrandingPack.ToString());
				_packSaleUiService.ShowDiscountOffer();
			}
			else
			{
				HandleClose();
			}

		}

		private void KeyEnter(object sender, EventArgs e)
		{
			// The event is sent before the window opens.
			_analytics.HandleEvent(new ShowInsertKeyWindowEvent());
            _packSaleUiService.ShowEnterKey();
		}

		/// <summary>
		/// Starts a PayPal payment under a new payment session id. In the enabled group of the
		/// split test, a non-lifetime offer is swapped for the lifetime one from the shown offer
		/// list, e.g. UnlimitedPerMonth becomes LifeTime under another fresh id. The order is pay,
		/// then analytics, then the trigger.
		/// </summary>
		private void PayPalShoppingCartOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
		    var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);

            // WasAdded is checked before the group is read, so users outside the test keep the
            // offer they chose.
            if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>()
                && SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled
                && paymentInfo.Offer.Type != OfferType.LifeTime)
            {
                var lifeTimeOffer = PackSaleUiService.ContainerViewModel.OfferViewModel.Offers
                    .FirstOrDefault(o => o.Type == OfferType.LifeTime);

                paymentInfo = new PaymentInfo(Guid.NewGuid(), lifeTimeOffer);
            }

            _payPalPaymentSystem.Pay(paymentInfo);
            // Analytics gets the original event args, so it reports the offer the user clicked,
            // not the swapped lifetime offer.
            SendAnalyticsOnPaypalButtonClicked(offerAcceptedEventArgs);
            // The PayPalShoppingCartOpened trigger is fired only after Pay has been called.
            _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.PayPalShoppingCartOpened);
		}

	    /// <summary>
	    /// Opens the card cart. Analytics and payment parameters are applied before the view model
	    /// is built, and the session id goes to the web payment sender, which may be absent.
	    /// </summary>
	    private void StripeShoppingCartOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
	    {
	        var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);
            SendAnalyticsOnPayWithCardButtonClicked(offerAcceptedEventArgs);
            // This must run before the factory call so the builder already holds the
            // PayPalUnlimited value for this offer.
            AddPaymentAnalyticsParameters(paymentInfo, _paymentParametersBuilder);
            _paymentAnalyticsSender?.Send(paymentInfo.PaymentSessionId);

	        // Unlike the PayPal path, the chosen offer is kept here; in the enabled group the
	        // lifetime offer is passed in as a second payment info with its own id.
	        if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>()
                && SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled
                && paymentInfo.Offer.Type != OfferType.LifeTime)
	        {
                var lifeTimeOffer = PackSaleUiService.ContainerViewModel.OfferViewModel.Offers
                    .FirstOrDefault(o => o.Type == OfferType.LifeTime);
                var lifeTimeOfferPaymentInfo = new PaymentInfo(Guid.NewGuid(), lifeTimeOffer);

                _stripeShoppingCartViewModel = _stripeShoppingCartViewModelFactory.CreateViewModel(paymentInfo, lifeTimeOfferPaymentInfo);
	        }
	        else
	        {
	            _stripeShoppingCartViewModel = _stripeShoppingCartViewModelFactory.CreateViewModel(paymentInfo);
	        }

	        // This instance is passed as the cart's IStripeShoppingCartHandler, so cart buttons
	        // come back through the explicit interface methods at the end.
	        _packSaleUiService.ShowStripeShoppingCart(_stripeShoppingCartViewModel, this);
	    }

        /// <summary>
        /// Only acts in the enabled group of the split test. It first removes any earlier
        /// PayPalUnlimited value, then sets one for yearly or monthly unlimited offers. For
        /// example, a cart first opened with UnlimitedPerYear stores "from_subscription_week";
        /// reopening it with LifeTime removes that value and sets nothing.
        /// </summary>
        private void AddPaymentAnalyticsParameters(PaymentInfo paymentInfo, IPaymentParametersBuilder paymentParametersBuilder)
	    {
            if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>()
                && SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled)
            {
                if (paymentParametersBuilder.IsExistsAdditionalParameter("PayPalUnlimited"))
                    paymentParametersBuilder.RemoveAdditionalParameter("PayPalUnlimited");

                if (paymentInfo.Offer.Type == OfferType.UnlimitedPerYear)
                    paymentParametersBuilder.SetAdditionalParameter("PayPalUnlimited", "from_subscription_week");

                if (paymentInfo.Offer.Type == OfferType.UnlimitedPerMonth)
                    paymentParametersBuilder.SetAdditionalParameter("PayPalUnlimited", "from_subscription_month");
            }
		}

        /// <summary>
        /// The key is checked inside the UI service's disabled key-entry context. The lambda writes
        /// the captured local, and the next two lines read whatever it was given, null if the
        /// action was not run.
        /// </summary>
        private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
		{
			KeyValidationResult keyValidationResult = null;
            _packSaleUiService.ExecuteInDisabledKeyEnterContext(() => keyValidationResult = _licenseChecker.CheckKey(e.Key));
            // The reactivate service sees the result before the UI applies it.
            _reactivateKeyService.HandleKeyValidationResult(keyValidationResult);
            _packSaleUiService.ApplyKeyValidationResult(keyValidationResult);
		}

		/// <summary>
		/// The order is: activate the pack, send statistics when a sender was supplied, fire the
		/// success-dialog trigger, then close the key window.
		/// </summary>
		private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
		{
			_removeBrandingPack.Activate(e.Key);
			_keyActivationStatisticsSender?.SendKeyActivation(e.Key);

			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.SuccessDialogShow);
			_packSaleUiService.CloseEnterKey();
		}

		private void ShowSuccessDialog(object sender, EventArgs e)
		{
			_packSaleUiService.ShowSuccessDialog();
		}

		private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
		{
			_packSaleUiService.ShowEnterKeyInstalled(e.Key);
		}

		/// <summary>
		/// Also called by ShowDiscountOffer when no discount is shown.
		/// </summary>
		public void HandleClose()
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.CloseClicked);
        }

		public void HandleAlreadyHaveKey()
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.OfferAlreadyHaveKeyClicked);
		}

		/// <summary>
		/// This trigger is also fired by the PayPal button inside the Stripe cart, so both paths
		/// share one state-machine route.
		/// </summary>
		public void HandlePayWithPayPal(IOffer offer)
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
		}

		public void HandlePayWithCard(IOffer offer)
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.OfferStripeButtonClicked, offer);
		}

		/// <summary>
		/// Fired on each key change; the state machine hands the key back through EnterKeyTyping
		/// for validation.
		/// </summary>
		public void HandleKeyChanged(string key)
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping, key);
		}

		public void HandleEnteredKeyAccept(string key)
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.EnterKeyAccept, key);
		}

		public void HandleGetKeyLink()
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.EnterKeyGetKey);
		}

		/// <summary>
		/// This path bypasses the state machine. On a successful reactivation the key is activated
		/// and the key window closed directly; on failure nothing happens here.
		/// </summary>
		public void HandleReactivateKeyLink(string key)
		{
		    if (_reactivateKeyService.TryReactivateKey(key))
		    {
				_removeBrandingPack.Activate(key);
				_keyActivationStatisticsSender?.SendKeyActivation(key);
				_packSaleUiService.CloseEnterKey();
		    }
		}

		public void HandleGetFreeKeyLink(string key)
		{
			_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.EnterKeyGetFreeKey, key);
		}

		/// <summary>
		/// An installed pack opens straight into the installed-key view with its current license
		/// key; otherwise the offer is shown.
		/// </summary>
		public void Start()
		{
			if (_removeBrandingPack.IsInstalled)
			{
				_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.EnterKeyInstalledShow, _removeBrandingPack.GetLicense().Key);
			}
			else
			{
				_stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.OfferShow);
			}
		}

		/// <summary>
		/// Besides sending analytics, this sets the fvc_remove_branding_sales_pipeline parameter on
		/// the shared builder according to the source. That value stays there for payments made
		/// later in this session.
		/// </summary>
		private void SendShowOfferEvent(string packName)
		{
			_analytics.HandleEvent(new ShowPackOfferEvent("Remove Branding"));
			IEvent showWizardEvent = null;
			switch (_purchaseFormSource)
			{
				case RemoveBrandingPackPurchaseFormSource.FromConversion:
					showWizardEvent = new RemoveBrandingPackShowWizardFromMenuEvent(_wizardSessionId);
                    _paymentParametersBuilder.SetAdditionalParameter("fvc_remove_branding_sales_pipeline", "from_conversion");
					break;
				case RemoveBrandingPackPurchaseFormSource.FromMenu:
					showWizardEvent = new RemoveBrandingPackShowWizardFromMenuEvent(_wizardSessionId);
                    _paymentParametersBuilder.SetAdditionalParameter("fvc_remove_branding_sales_pipeline", "from_help_menu");
					break;
				case RemoveBrandingPackPurchaseFormSource.FromOutputProperties:
			        _paymentParametersBuilder.SetAdditionalParameter("fvc_remove_branding_sales_pipeline", "from_format_properities");
					showWizardEvent = new RemoveBrandingPackShowWizardFromOutputProperties(_wizardSessionId);
					break;
                case RemoveBrandingPackPurchaseFormSource.FromPopupNotification:
					showWizardEvent = new RemoveBrandingPackShowWizardFromOutputProperties(_wizardSessionId);
			        _paymentParametersBuilder.SetAdditionalParameter("fvc_remove_branding_sales_pipeline", "from_notification_popup");
					break;
			    case RemoveBrandingPackPurchaseFormSource.FromAfterConversionPopup:
			        showWizardEvent = new RemoveBrandingPackShowWizardFromMenuEvent(_wizardSessionId);
			        _paymentParametersBuilder.SetAdditionalParameter("fvc_remove_branding_sales_pipeline", "from_banner_after_conversion");
			        break;
			    case RemoveBrandingPackPurchaseFormSource.FromPlayerAfterConversion:
			        showWizardEvent = new RemoveBrandingPackShowWizardFromMenuEvent(_wizardSessionId);
			        _paymentParametersBuilder.SetAdditionalParameter("fvc_remove_branding_sales_pipeline", "from_editor");
			        break;
			}
			// These two events are sent after the switch, whichever case was taken.
			_analytics.HandleEvent(showWizardEvent);
			_analytics.HandleEvent(new RemoveBrandingPackShowPurchaseFormEvent(_wizardSessionId));
			_offerAnalyticsSender.SendShowOfferEvent(packName);
		}

		/// <summary>
		/// The discount counterpart of SendShowOfferEvent; it sets no pipeline parameter.
		/// </summary>
		private void SendShowDiscountOfferEvent(string packName)
		{
			_analytics.HandleEvent(new ShowPackOfferEvent("Giraffe Remove Branding"));
			_analytics.HandleEvent(new GiraffeRemoveBrandingPackShowFormEvent(_wizardSessionId));
			_discountOfferAnalyticsSender.SendShowDiscountOfferEvent(packName);
		}

		/// <summary>
		/// State-specific events come first. Then exactly one ClickPaymentButtonEvent is sent, from
		/// the split-test branch, which returns early, or from the default at the end. For example,
		/// the regular cart with UnlimitedPerMonth in the enabled group sends a payment-system
		/// click, a pay-selected event and a button event labelled "UnlimitedFromMonth".
		/// </summary>
		private void SendAnalyticsOnPaypalButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			if (State == RemoveBrandingPackSellingState.OpenPayPalShoppingCartFromDiscount)
			{
				_analytics.HandleEvent(new GiraffeRemoveBrandingPayPalClickEvent());
				_discountOfferAnalyticsSender.SendPaySelectedDiscountEvent(offerAcceptedEventArgs.Offer, "paypal", _purchaseFormSource.ToString());
			}

			if (State == RemoveBrandingPackSellingState.OpenPayPalShoppingCart)
			{
				// Only OneYear and LifeTime offers get a price-carrying click event; other offer
				// types skip straight to the payment-system event.
				if (offerAcceptedEventArgs.Offer.Type == OfferType.OneYear)
				{
					_analytics.HandleEvent(new RemoveBrandingPayPalOneYearClickEvent(offerAcceptedEventArgs.Offer.Price));
				}
				else if (offerAcceptedEventArgs.Offer.Type == OfferType.LifeTime)
				{
					_analytics.HandleEvent(new RemoveBrandingPayPalUnlimitedClickEvent(offerAcceptedEventArgs.Offer.Price));
				}

				_analytics.HandleEvent(new RemoveBrandingPaymentSystemClickEvent("paypal", offerAcceptedEventArgs.Offer.Type.ToString(), _purchaseFormSource.ToString()));

				_offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "paypal", _purchaseFormSource.ToString());
			}

		    if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>()
		        && SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled
		        && offerAcceptedEventArgs.Offer.Type != OfferType.LifeTime)
		    {
                ClickPaymentButtonEvent payButtonEvent = null;
                // The discount state keeps the raw offer type as its label; only the regular path
                // renames the two unlimited types.
                if (State == RemoveBrandingPackSellingState.OpenPayPalShoppingCartFromDiscount)
                {
                    payButtonEvent = new ClickPaymentButtonEvent("Giraffe Remove Branding", "PP",
                        offerAcceptedEventArgs.Offer.Type.ToString());
                }
                else
                {
			        switch (offerAcceptedEventArgs.Offer.Type)
			        {
				        case OfferType.UnlimitedPerYear:
						    payButtonEvent = new ClickPaymentButtonEvent("Remove Branding", "PP", "UnlimitedFromWeek");
						    break;
                        case OfferType.UnlimitedPerMonth:
						    payButtonEvent = new ClickPaymentButtonEvent("Remove Branding", "PP", "UnlimitedFromMonth");
                            break;
				        default:
                            payButtonEvent = new ClickPaymentButtonEvent("Remove Branding", "PP", offerAcceptedEventArgs.Offer.Type.ToString());
                            break;
			        }
                }

                _analytics.HandleEvent(payButtonEvent);
		        return;
		    }

            // Reached outside the split test, or for lifetime offers inside it; the label depends
            // only on whether the state is the discount PayPal cart.
            var payPalButtonClickEvent = State == RemoveBrandingPackSellingState.OpenPayPalShoppingCartFromDiscount
		        ? new ClickPaymentButtonEvent("Giraffe Remove Branding", "PP", offerAcceptedEventArgs.Offer.Type.ToString())
                : new ClickPaymentButtonEvent("Remove Branding", "PP", offerAcceptedEventArgs.Offer.Type.ToString());

			_analytics.HandleEvent(payPalButtonClickEvent);
		}

		/// <summary>
		/// The payment-system click event is sent only in the regular Stripe cart state. The button
		/// click event is always sent, labelled by whether the state is the discount cart.
		/// </summary>
		private void SendAnalyticsOnPayWithCardButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			var clickPaymentButtonEvent = State == RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount
				? new ClickPaymentButtonEvent("Giraffe Remove Branding", "Stripe", offerAcceptedEventArgs.Offer.Type.ToString())
				: new ClickPaymentButtonEvent("Remove Branding", "Stripe", offerAcceptedEventArgs.Offer.Type.ToString());

			if (State == RemoveBrandingPackSellingState.StripeShoppingCart)
			{
				_analytics.HandleEvent(new RemoveBrandingPaymentSystemClickEvent("stripe", offerAcceptedEventArgs.Offer.Type.ToString(), _purchaseFormSource.ToString()));
			}

			_analytics.HandleEvent(clickPaymentButtonEvent);
		}

	    /// <summary>
	    /// The label is chosen from the payment-processing discount state at the time the event
	    /// arrives.
	    /// </summary>
	    private void StripeShoppingCartPayButtonClicked(object sender, PayButtonClickedEventArgs e)
	    {
	        var payButtonClickEvent = State == RemoveBrandingPackSellingState.PaymentProcessingFromDiscount
	            ? new PayButtonClick("Giraffe Remove Branding", "Stripe", e.PaymentInfo.Offer.Type.ToString())
	            : new PayButtonClick("Remove Branding", "Stripe", e.PaymentInfo.Offer.Type.ToString());

            _analytics.HandleEvent(payButtonClickEvent);
	    }

        /// <summary>
        /// The label here is chosen from the discount cart state, not from a processing state.
        /// </summary>
        private void StripeShoppingCartPaymentProcessSuccessful(object sender, SuccessfulPaymentEventArgs e)
	    {
	        var successfulPaymentEvent = State == RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount
	            ? new SuccessfulPayment("Giraffe Remove Branding", "Stripe", e.PaymentInfo.Offer.Type.ToString())
	            : new SuccessfulPayment("Remove Branding", "Stripe", e.PaymentInfo.Offer.Type.ToString());

	        _analytics.HandleEvent(successfulPaymentEvent);
	    }

        /// <summary>
        /// The label depends on whether the machine reports the discount PayPal tab state.
        /// </summary>
        private void PayPalTabOpened(object sender, PayPalOpenedEventArgs e)
	    {
	        var payPalOpenedEvent = State == RemoveBrandingPackSellingState.OpenPayPalTabFromDiscount
	            ? new PayPalOpened("Giraffe Remove Branding", e.PaymentInfo.Offer.Type.ToString())
	            : new PayPalOpened("Remove Branding", e.PaymentInfo.Offer.Type.ToString());

	        _analytics.HandleEvent(payPalOpenedEvent);
	    }

	    /// <summary>
	    /// Cart callbacks are explicit interface members, so they can be reached only through an
	    /// IStripeShoppingCartHandler reference. Each one only fires a trigger, passing on the
	    /// payment info where there is one.
	    /// </summary>
	    void IStripeShoppingCartHandler.HandlePayWithStripeButtonClicked(IPaymentInfo paymentInfo)
	    {
	        _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.PayClicked, paymentInfo);
	    }

	    /// <summary>
	    /// Reuses the offer window's PayPal trigger, so a PayPal choice made inside the card cart
	    /// goes through PayPalShoppingCartOpening too.
	    /// </summary>
	    void IStripeShoppingCartHandler.HandlePayWithPayPalButtonClicked(IOffer offer)
	    {
	        _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
	    }

	    void IStripeShoppingCartHandler.HandlePaymentProcessSuccessful(IPaymentInfo paymentInfo)
	    {
	        _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.PaymentProcessSuccessful, paymentInfo);
	    }

	    void IStripeShoppingCartHandler.HandlePaymentProcessFail()
	    {
	        _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.PaymentProcessFail);
	    }

	    /// <summary>
	    /// A failed card pre-check has its own trigger, separate from PaymentProcessFail.
	    /// </summary>
	    void IStripeShoppingCartHandler.HandleCardPreCheckFail()
	    {
            _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.CardPreCheckFail);
	    }

	    void IStripeShoppingCartHandler.HandlePayPalTabOpened(IPaymentInfo paymentInfo)
	    {
	        _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened, paymentInfo);
        }

	    void IStripeShoppingCartHandler.HandlePayPalTabClosed()
	    {
	        _stateMachine.Fire(RemoveBrandingPackStateMachineTrigger.PayPalTabClosed);
	    }
	}
}
