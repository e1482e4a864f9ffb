/*
 * Runs the gold pack purchase flow. A state machine decides which step comes next, and this class
 * turns each state-machine event into UI calls, payment calls and analytics. UI callbacks from the
 * offer, key entry and Stripe cart come back through the implemented handler interfaces and are
 * forwarded to the state machine as triggers. Start chooses the first trigger from whether the
 * pack is installed. Many analytics labels are picked by reading the current state inside event
 * handlers, so those handlers must run before the next trigger moves the state. The offer's entry
 * source is stored as a payment parameter until the state machine completes.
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
using Monetization.Packs.GoldPackWithStripe;
using Monetization.Payments;
using Monetization.ResultHandlers;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.ReactivateKey;
using Monetization.ViewModels;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.Wizards.GoldPackWithStripe
{
	public class GoldPackSellingWizard : IGoldPackSellingWizard, IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IPackSellingWizardSpy, IStripeShoppingCartHandler
	{
		/// <summary>
		/// Key of the additional payment parameter that SendShowOfferEvent sets from the entry
		/// source and the Completed handler removes again.
		/// </summary>
		private const string FvcGoldPackFromString = "fvc_gold_pack_from";

		private readonly IPack _goldPack;
		private readonly ILicenseChecker _licenseChecker;
		private readonly IGoldPackStateMachine _stateMachine;
		private readonly IPackSaleUiService _packSaleUiService;
		private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
		private readonly IAnalytics _analytics;
		private readonly IPaymentSystem _payPalPaymentSystem;
		private readonly IReactivateKeyService _reactivateKeyService;
		private readonly IReferralSystemService _referralSystemService;
		/// <summary>
		/// Decides in ShowDiscountOffer whether the discount offer appears at all or the wizard
		/// acts as if closed.
		/// </summary>
		private readonly IBusinessFeature _giraffeDisplayCondition;
		private readonly GoldPackPurchaseFormSource _purchaseFormSource;
		private readonly IPaymentParametersBuilder _paymentParametersBuilder;
		private readonly IOfferAnalyticsSender _offerAnalyticsSender;
		private readonly IDiscountOfferAnalyticsSender _discountOfferAnalyticsSender;
		private readonly IStripeShoppingCartViewModelFactory _stripeShoppingCartViewModelFactory;
		private readonly IWebPaymentAnalyticsSender _paymentAnalyticsSender;
		/// <summary>
		/// Replaced on every Stripe cart opening and read again on close; null until the cart has
		/// been opened once in this wizard.
		/// </summary>
		private IStripeShoppingCartViewModel _stripeShoppingCartViewModel;

		public IPackSaleUiServiceSpy PackSaleUiService
		{
			// Direct cast, so an InvalidCastException follows if the injected UI service does not
			// also implement IPackSaleUiServiceSpy.
			get { return (IPackSaleUiServiceSpy)_packSaleUiService; }
		}
		/// <summary>
		/// One id per wizard instance, attached to every show-wizard and discount-form event so
		/// they can be grouped into a single session.
		/// </summary>
		private readonly Guid _wizardSessionId = Guid.NewGuid();
		
		public event Action Completed;

		public GoldPackSellingWizard(
			IPack goldPack,
			ILicenseChecker licenseChecker,
			IGoldPackStateMachine stateMachine,
			IPackSaleUiService packSaleUiService,
			IKeyActivationStatisticsSender keyActivationStatisticsSender,
			IAnalytics analytics,
			IPaymentSystem payPalPaymentSystem,
			IReactivateKeyService reactivateKeyService,
			IReferralSystemService referralSystemService,
			IBusinessFeature giraffeDisplayCondition,
			GoldPackPurchaseFormSource purchaseFormSource,
			IPaymentParametersBuilder paymentParametersBuilder,
			IOfferAnalyticsSender offerAnalyticsSender,
			IDiscountOfferAnalyticsSender discountOfferAnalyticsSender,
			IStripeShoppingCartViewModelFactory stripeShoppingCartViewModelFactory,
			IWebPaymentAnalyticsSender paymentAnalyticsSender)
		{
			_goldPack = goldPack;
			_licenseChecker = licenseChecker;
			_stateMachine = stateMachine;
			_packSaleUiService = packSaleUiService;
			_keyActivationStatisticsSender = keyActivationStatisticsSender;
			_analytics = analytics;
			_payPalPaymentSystem = payPalPaymentSystem;
			
			// Passes this instance twice so the view models call back into the Handle members
			// below.
			_packSaleUiService.InitializeViewModels(this, this);
			_stateMachine.OfferShow += ShowOffer;
			_stateMachine.DiscountOfferShow += ShowDiscountOffer;
			_stateMachine.EnterKeyShow += KeyEnter;
			_stateMachine.PayPalShoppingCartOpening += PayPalShoppingCartOpening;
			_stateMachine.StripeShoppingCartOpening += StripeShoppingCartOpening;
			_stateMachine.ReferalUrlOpening += ReferalUrlOpening;
			_stateMachine.EnterKeyTyping += KeyEnterTyping;
			_stateMachine.EnterKeyAccept += KeyEnterAccept;
			_stateMachine.SuccessDialog += ShowSuccessDialog;
			_stateMachine.CloseStripeShoppingCart += StateMachineOnCloseStripeShoppingCart;
			
			_stateMachine.StripeShoppingCartPayButtonClicked += StripeShoppingCartPayButtonClicked;
			_stateMachine.StripeShoppingCartPaymentProcessSuccessful += StripeShoppingCartPaymentProcessSuccessful;
			_stateMachine.PayPalTabOpened += PayPalTabOpened;
			_stateMachine.EnterKeyInstalled += EnterKeyInstalled;
			// The lambda reads _paymentParametersBuilder when Completed is raised, not when it is
			// subscribed, so assigning that field further down is enough. Removing the source
			// parameter keeps it from leaking into later payments.
			_stateMachine.Completed += () =>
			{
				if (Completed != null)
					Completed();
				if (_paymentParametersBuilder.IsExistsAdditionalParameter(FvcGoldPackFromString))
				{
					_paymentParametersBuilder.RemoveAdditionalParameter(FvcGoldPackFromString);
				}
			};
			_reactivateKeyService = reactivateKeyService;
			_referralSystemService = referralSystemService;
			_giraffeDisplayCondition = giraffeDisplayCondition;
			_purchaseFormSource = purchaseFormSource;
			_paymentParametersBuilder = paymentParametersBuilder;
			_offerAnalyticsSender = offerAnalyticsSender;
			_discountOfferAnalyticsSender = discountOfferAnalyticsSender;
			_stripeShoppingCartViewModelFactory = stripeShoppingCartViewModelFactory;
			_paymentAnalyticsSender = paymentAnalyticsSender;
		}

		public GoldPackSellingState State
		{
			get { return _stateMachine.CurrentState; }
		}

		private bool IsPurchaseFromCustomWatermark
		{
			get { return _purchaseFormSource == GoldPackPurchaseFormSource.FromCustomWatermark; }
		}

		private void PayPalShoppingCartOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			
			var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);
			// Same split-test check as in the Stripe path: when the test is enabled and the chosen
			// offer is not Unlimited, PayPal is charged for the Unlimited offer instead. For
			// example, picking OneYear pays with the Unlimited offer taken from the offer view
			// model. FirstOrDefault yields null when that list has no Unlimited offer.
			if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>() 
				&& SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled
				&& paymentInfo.Offer.Type != OfferType.Unlimited)
			{
				IOffer unlimitedOffer = PackSaleUiService.ContainerViewModel.OfferViewModel.Offers.FirstOrDefault(o => o.Type == OfferType.Unlimited);
				paymentInfo = new PaymentInfo(Guid.NewGuid(), unlimitedOffer);
			}
			_payPalPaymentSystem.Pay(paymentInfo);
			// Analytics get the clicked offer from the event args, not the substituted one, and
			// must run before the trigger below because they read State to tell discount from
			// regular flow.
			SendAnalyticsOnPaypalButtonClicked(offerAcceptedEventArgs);
			_stateMachine.Fire(GoldPackStateMachineTrigger.ShoppingCartOpened);
		}

		private void StripeShoppingCartOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			// Unlike the PayPal path, the offer is never substituted here. The split test only
			// adds a second, PayPal-only PaymentInfo to the cart view model.
			var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);
			SendAnalyticsOnStripeButtonClicked(offerAcceptedEventArgs);

			// Parameters are set before the sender runs, so that payment session's analytics carry
			// the PayPalUnlimited value.
			AddPaymentAnalyticsParameters(paymentInfo, _paymentParametersBuilder);
			// The sender is optional; when it is null the send is skipped.
			_paymentAnalyticsSender?.Send(paymentInfo.PaymentSessionId);

			if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>()
				&& SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled
				&& paymentInfo.Offer.Type != OfferType.Unlimited)
			{
				IOffer unlimitedOffer = PackSaleUiService.ContainerViewModel.OfferViewModel.Offers.FirstOrDefault(o => o.Type == OfferType.Unlimited);
				var payPalInfo = new PaymentInfo(Guid.NewGuid(), unlimitedOffer);
				// The cart gets the card payment for the chosen offer plus an Unlimited payment
				// for its PayPal option. Without the split test the second argument is null.
				_stripeShoppingCartViewModel = _stripeShoppingCartViewModelFactory.CreateViewModel(paymentInfo, payPalInfo);
			}
			else
			{
				_stripeShoppingCartViewModel = _stripeShoppingCartViewModelFactory.CreateViewModel(paymentInfo, null);
			}

			// Passes this as the cart handler, so cart actions come back through the
			// IStripeShoppingCartHandler members below.
			_packSaleUiService.ShowStripeShoppingCart(_stripeShoppingCartViewModel, this);
		}

		private void AddPaymentAnalyticsParameters(PaymentInfo paymentInfo, IPaymentParametersBuilder paymentParametersBuilder)
		{
			// Only acts when the PayPal-only-unlimited test is enabled; otherwise the builder is
			// left untouched.
			if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>()
				&& SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled)
			{
				// Clears a value from an earlier opening first, so offers other than the weekly or
				// monthly ones end up with no PayPalUnlimited parameter. For example,
				// UnlimitedForMonth sets from_subscription_month, and OneYear sets nothing.
				if (paymentParametersBuilder.IsExistsAdditionalParameter("PayPalUnlimited"))
				{
					paymentParametersBuilder.RemoveAdditionalParameter("PayPalUnlimited");
				}

				if (paymentInfo.Offer.Type == OfferType.UnlimitedForWeek)
				{
					paymentParametersBuilder.SetAdditionalParameter("PayPalUnlimited", "from_subscription_week");
				}
				if (paymentInfo.Offer.Type == OfferType.UnlimitedForMonth)
				{
					paymentParametersBuilder.SetAdditionalParameter("PayPalUnlimited", "from_subscription_month");
				}
			}
		}

		private void ReferalUrlOpening(object sender, KeyChangedEventArgs e)
		{
			// Analytics first, then navigation, then the trigger that moves the state machine on.
			_analytics.HandleEvent(new GetFreeKeyButtonPressedEvent(e.Key));
			_referralSystemService.NavigateToReferralPage();
			_stateMachine.Fire(GoldPackStateMachineTrigger.OpenedReferalUrl);
		}

		private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
		{
			KeyValidationResult keyValidationResult = null;

			// The check runs with key entry disabled. Its result is captured by the closure and
			// used after the call returns.
			_packSaleUiService.ExecuteInDisabledKeyEnterContext(() => { 
				keyValidationResult = _licenseChecker.CheckKey(e.Key, true);
			});

			// The reactivation service sees the result before the UI applies it.
			_reactivateKeyService.HandleKeyValidationResult(keyValidationResult);

			_packSaleUiService.ApplyKeyValidationResult(keyValidationResult);
		}

		private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
		{
			// Activation and statistics happen before the success trigger, so the success dialog
			// follows an already activated pack.
			_goldPack.Activate(e.Key);
			
			// The statistics sender is optional and is skipped when null.
			if (_keyActivationStatisticsSender != null)
			{
				_keyActivationStatisticsSender.SendKeyActivation(e.Key);
			}
			_stateMachine.Fire(GoldPackStateMachineTrigger.SuccessDialogShow);
			_packSaleUiService.CloseEnterKey();
		}

		private void ShowSuccessDialog(object sender, EventArgs e)
		{
			_packSaleUiService.ShowSuccessDialog();
		}

		private void StateMachineOnCloseStripeShoppingCart(object sender, EventArgs eventArgs)
		{
			// Null when no Stripe cart was opened in this wizard, so there is nothing to close.
			if (_stripeShoppingCartViewModel == null)
				return;
			_packSaleUiService.CloseStripeShoppingCart(_stripeShoppingCartViewModel);

		}

		private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
		{
			_packSaleUiService.ShowEnterKeyInstalled(e.Key);
		}

		private void KeyEnter(object sender, EventArgs e)
		{
			_analytics.HandleEvent(new ShowInsertKeyWindowEvent());
			_packSaleUiService.ShowEnterKey();
		}

		private void ShowOffer(object sender, EventArgs e)
		{
			SendShowOfferEvent(PackType.GoldPack.ToString());
			_packSaleUiService.ShowOffer();
		}

		private void ShowDiscountOffer(object sender, EventArgs e)
		{
			// When the discount condition does not apply, the step is treated as a close click,
			// and the state machine goes on as after closing.
			if (_giraffeDisplayCondition.IsApplicable())
			{
				SendShowDiscountOfferEvent(PackType.GoldPack.ToString());
				_packSaleUiService.ShowDiscountOffer();
			}
			else
			{
				HandleClose();
			}
		}

		/// <summary>
		/// Most Handle members only translate a UI action into a state-machine trigger, with the
		/// key or offer as its argument. The work happens in the event handlers above.
		/// </summary>
		public void HandleClose()
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.CloseClicked);
		}

		public void HandleAlreadyHaveKey()
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.OfferAlreadyHaveKeyClicked);
		}

		public void HandlePayWithPayPal(IOffer offer)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
		}

		public void HandlePayWithCard(IOffer offer)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.OfferStripeButtonClicked, offer);
		}

		public void HandleKeyChanged(string key)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.EnterKeyTyping, key);
		}

		public void HandleEnteredKeyAccept(string key)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.EnterKeyAccept, key);
		}

		public void HandleGetKeyLink()
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.EnterKeyGetKey);
		}

		/// <summary>
		/// Bypasses the state machine: on success the pack is activated and the key window closed,
		/// but no trigger fires, so no success dialog is raised. On failure nothing happens here.
		/// </summary>
		public void HandleReactivateKeyLink(string key)
		{
			if (_reactivateKeyService.TryReactivateKey(key))
			{
				_goldPack.Activate(key);

				if (_keyActivationStatisticsSender != null)
				{
					_keyActivationStatisticsSender.SendKeyActivation(key);
				}

				_packSaleUiService.CloseEnterKey();
			}
		}

		public void HandleGetFreeKeyLink(string key)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.EnterKeyGetFreeKey, key);
		}

		public void Start()
		{
			// An installed pack skips the offer and opens the installed-key view with the current
			// license key.
			if (_goldPack.IsInstalled)
			{
				_stateMachine.Fire(GoldPackStateMachineTrigger.EnterKeyInstalledShow, _goldPack.GetLicense().Key);
				return;
			}
			
			_stateMachine.Fire(GoldPackStateMachineTrigger.OfferShow);
		}

		private void SendShowOfferEvent(string packName)
		{
			// The legacy event uses the literal "Gold Pack", while packName comes from
			// PackType.GoldPack.ToString(), which is "GoldPack".
			_analytics.HandleEvent(new ShowPackOfferEvent("Gold Pack"));
			_offerAnalyticsSender.SendShowOfferEvent(packName, null);

			IEvent eventToBeSent;
			// Each known entry source selects its own show-wizard event and sets the source
			// payment parameter. The default case sends the generic event and sets no parameter.
			switch (_purchaseFormSource)
			{
				case GoldPackPurchaseFormSource.FromMenu:
				{
					eventToBeSent = new GoldPackShowWizardFromMenuEvent(_wizardSessionId);
					_paymentParametersBuilder.SetAdditionalParameter(FvcGoldPackFromString, "from_help_menu");
					break;
				}
				case GoldPackPurchaseFormSource.FromAds:
				{
					eventToBeSent = new GoldPackShowWizardFromAdsEvent(_wizardSessionId);
					_paymentParametersBuilder.SetAdditionalParameter(FvcGoldPackFromString, "from_ads");
					break;
				}
				case GoldPackPurchaseFormSource.FromDvd:
				{
					eventToBeSent = new GoldPackShowWizardFromDvdEvent(_wizardSessionId);
					_paymentParametersBuilder.SetAdditionalParameter(FvcGoldPackFromString, "dvdmenu");
					break;
				}
				case GoldPackPurchaseFormSource.FromConversion:
				{
					eventToBeSent = new GoldPackShowWizardFromConversionEvent(_wizardSessionId);
					_paymentParametersBuilder.SetAdditionalParameter(FvcGoldPackFromString, "from_conversion");
					break;
				}
				case GoldPackPurchaseFormSource.FromCustomWatermark:
				{
					eventToBeSent = new GoldPackShowWizardFromCustomWatermarkEvent(_wizardSessionId);
					_paymentParametersBuilder.SetAdditionalParameter(FvcGoldPackFromString, "from_custom_watermark");
					break;
				}
				default:
				{
					eventToBeSent = new GoldPackShowWizardEvent(_wizardSessionId);
					break;
				}
			}
			_analytics.HandleEvent(eventToBeSent);
		}

		private void SendShowDiscountOfferEvent(string packName)
		{
			// Discount-offer counterpart of SendShowOfferEvent. It sets no payment parameter.
			_analytics.HandleEvent(new ShowPackOfferEvent("Giraffe Gold Pack"));
			_analytics.HandleEvent(new GiraffeGoldPackShowFormEvent(_wizardSessionId));
			_discountOfferAnalyticsSender.SendShowDiscountOfferEvent(packName, null);
	}

		private void SendAnalyticsOnPaypalButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			// The two state checks are separate ifs, but at most one can match since State has a
			// single value. Regular-flow events are sent only for OneYear and Unlimited offers,
			// while SendPaySelectedEvent is sent for every offer type.
			if (State == GoldPackSellingState.OpenPayPalShoppingCartFromDiscount)
			{
				_analytics.HandleEvent(new GiraffeGoldPackPayPalClickEvent());
				
				_discountOfferAnalyticsSender.SendPaySelectedDiscountEvent(offerAcceptedEventArgs.Offer, "paypal", null);
			}

			if (State == GoldPackSellingState.OpenPayPalShoppingCart)
			{
				if (offerAcceptedEventArgs.Offer.Type == OfferType.OneYear)
				{
					_analytics.HandleEvent(new GoldPackPayPalOneYearClickEvent(IsPurchaseFromCustomWatermark));
				}
				else if (offerAcceptedEventArgs.Offer.Type == OfferType.Unlimited)
				{
					_analytics.HandleEvent(new GoldPackPayPalUnlimitedClickEvent(IsPurchaseFromCustomWatermark));
				}

				_offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "paypal", null);
			}

			// With the split test enabled and a non-Unlimited offer, regular-flow names are
			// rewritten to show where the Unlimited payment came from. For example,
			// UnlimitedForWeek is reported as "UnlimitedFromWeek", and other types keep their enum
			// name. Discount-flow names are not rewritten.
			if (SplitTests.WasAdded<PayPalOnlyUnlimitedSplitTest>() 
				&& SplitTests.GetSplitTestGroupFor<PayPalOnlyUnlimitedSplitTest>() == PayPalOnlyUnlimitedSplitTest.Groups.Enabled
				&& offerAcceptedEventArgs.Offer.Type != OfferType.Unlimited)
			{

				ClickPaymentButtonEvent eventToBeSent;
				if (State == GoldPackSellingState.OpenPayPalShoppingCartFromDiscount)
				{
					eventToBeSent = new ClickPaymentButtonEvent("Giraffe Gold Pack", "PP", offerAcceptedEventArgs.Offer.Type.ToString());
				}
				else
				{
					string offerName;
					switch (offerAcceptedEventArgs.Offer.Type)
					{
						case OfferType.UnlimitedForWeek:
							offerName = "UnlimitedFromWeek";
							break;
						case OfferType.UnlimitedForMonth:
							offerName = "UnlimitedFromMonth";
							break;
						default:
							offerName = offerAcceptedEventArgs.Offer.Type.ToString();
							break;
					}
					eventToBeSent = new ClickPaymentButtonEvent("Gold Pack", "PP", offerName);
				}
				_analytics.HandleEvent(eventToBeSent);
			}
			else
			{
				// Offer name is the plain enum name, and "Giraffe Gold Pack" marks the discount
				// flow.
				ClickPaymentButtonEvent eventToBeSent = State != GoldPackSellingState.OpenPayPalShoppingCartFromDiscount
					? new ClickPaymentButtonEvent("Gold Pack", "PP", offerAcceptedEventArgs.Offer.Type.ToString())
					: new ClickPaymentButtonEvent("Giraffe Gold Pack", "PP", offerAcceptedEventArgs.Offer.Type.ToString());

				_analytics.HandleEvent(eventToBeSent);
			}

			if (IsRemoveLogoAndSpeedUpExperimentPlayedOutAsDefault())
			{
				_analytics.HandleEvent(new Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents.ClickPayWithPayPalButtonEvent(
											  offerAcceptedEventArgs.Offer.Product.ToString()));

			}
		}

		/// <summary>
		/// True only when the RemoveLogoAndSpeedUp test is added and the user is in its Disabled
		/// group. When the test is absent, the extra click events are not sent.
		/// </summary>
		private static bool IsRemoveLogoAndSpeedUpExperimentPlayedOutAsDefault()
		{
			return SplitTests.WasAdded<RemoveLogoAndSpeedUpSplitTest>()
				   && SplitTests.GetSplitTestGroupFor<RemoveLogoAndSpeedUpSplitTest>() ==
				   RemoveLogoAndSpeedUpSplitTest.Groups.Disabled;
		}

		private void SendAnalyticsOnStripeButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			_analytics.HandleEvent(new StripeShoppingCartShowEvent(offerAcceptedEventArgs.Offer.Product.ToString()));
			// The discount label is chosen from StripeShoppingCartFromDiscount, the state current
			// while the cart is opening.
			ClickPaymentButtonEvent eventToBeSent = State == GoldPackSellingState.StripeShoppingCartFromDiscount
				? new ClickPaymentButtonEvent("Giraffe Gold Pack", "Stripe", offerAcceptedEventArgs.Offer.Type.ToString())
				: new ClickPaymentButtonEvent("Gold Pack", "Stripe", offerAcceptedEventArgs.Offer.Type.ToString());
			_analytics.HandleEvent(eventToBeSent);

			if (IsRemoveLogoAndSpeedUpExperimentPlayedOutAsDefault())
			{
				_analytics.HandleEvent(new Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents.ClickPayWithCardButtonEvent(
											  offerAcceptedEventArgs.Offer.Product.ToString()));
			}
		}

		public void HandlePayWithPayPalButtonClicked(IOffer offer)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
		}

		/// <summary>
		/// The members below are reachable only through IStripeShoppingCartHandler, which is how
		/// the Stripe cart view model calls back. Each one fires one trigger.
		/// </summary>
		void IStripeShoppingCartHandler.HandlePaymentProcessSuccessful(IPaymentInfo paymentInfo)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.PaymentProcessSuccessful, paymentInfo);
		}

		void IStripeShoppingCartHandler.HandlePayWithStripeButtonClicked(IPaymentInfo paymentInfo)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.PayClicked, paymentInfo);
		}

		void IStripeShoppingCartHandler.HandlePaymentProcessFail()
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.PaymentProcessFail);
		}

		void IStripeShoppingCartHandler.HandleCardPreCheckFail()
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.CardPreCheckFail);
		}

		void IStripeShoppingCartHandler.HandlePayPalTabOpened(IPaymentInfo paymentInfo)
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.PayPalTabOpened, paymentInfo);
		}

		void IStripeShoppingCartHandler.HandlePayPalTabClosed()
		{
			_stateMachine.Fire(GoldPackStateMachineTrigger.PayPalTabClosed);
		}

		private void StripeShoppingCartPayButtonClicked(object sender, PayButtonClickedEventArgs e)
		{
			// Raised after the pay trigger, so the discount flow is recognised by
			// PaymentProcessingFromDiscount rather than the cart state.
			PayButtonClick eventToBeSent = State == GoldPackSellingState.PaymentProcessingFromDiscount
				? new PayButtonClick("Giraffe Gold Pack", "Stripe", e.PaymentInfo.Offer.Type.ToString())
				: new PayButtonClick("Gold Pack", "Stripe", e.PaymentInfo.Offer.Type.ToString());
			_analytics.HandleEvent(eventToBeSent);
		}

		private void StripeShoppingCartPaymentProcessSuccessful(object sender, SuccessfulPaymentEventArgs e)
		{
			// The label depends on the state current when the state machine raises the success
			// event.
			SuccessfulPayment eventToBeSent = State == GoldPackSellingState.StripeShoppingCartFromDiscount
				? new SuccessfulPayment("Giraffe Gold Pack", "Stripe", e.PaymentInfo.Offer.Type.ToString())
				: new SuccessfulPayment("Gold Pack", "Stripe", e.PaymentInfo.Offer.Type.ToString());
			_analytics.HandleEvent(eventToBeSent);
		}

		private void PayPalTabOpened(object sender, PayPalOpenedEventArgs e)
		{
			// The discount flow is recognised here by OpenPayPalTabFromDiscount.
			PayPalOpened eventToBeSent = State == GoldPackSellingState.OpenPayPalTabFromDiscount 
				? new PayPalOpened("Giraffe Gold Pack", e.PaymentInfo.Offer.Type.ToString()) 
				: new PayPalOpened("Gold Pack", e.PaymentInfo.Offer.Type.ToString());
			_analytics.HandleEvent(eventToBeSent);
		}
	}
}
