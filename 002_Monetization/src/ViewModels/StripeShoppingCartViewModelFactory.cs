/*
 * Builds a Stripe shopping cart view model for a payment from the shared services it holds and a
 * text provider looked up for each offer; each CreateViewModel call returns a new instance.
 */
using Common.Services;
using Common.Tools.Utils;
using Analytics;
using Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Payments.Stripe;
using Monetization.Services.TextProviders.Stripe;

namespace Monetization.ViewModels
{
    public class StripeShoppingCartViewModelFactory : IStripeShoppingCartViewModelFactory
    {
        private readonly INavigator _navigator;
        private readonly IStripeCheckoutTextProviderFactory _stripeCheckoutTextProviderFactory;
        /// <summary>
        /// Concrete Stripe payments object, passed on as the view model's payment service.
        /// </summary>
        private readonly StripePayments _stripePayments;
        private readonly StripeLegalDocumentsOpener _stripeLegalDocumentsOpener;
        private readonly IAnalytics _analytics;
        private readonly IEmailValidator _emailValidator;

        public StripeShoppingCartViewModelFactory(
            INavigator navigator, 
            IStripeCheckoutTextProviderFactory stripeCheckoutTextProviderFactory, 
            StripePayments stripePayments, 
            StripeLegalDocumentsOpener stripeLegalDocumentsOpener,
            IAnalytics analytics,
            IEmailValidator emailValidator)
        {
            _navigator = navigator;
            _stripeCheckoutTextProviderFactory = stripeCheckoutTextProviderFactory;
            _stripePayments = stripePayments;
            _stripeLegalDocumentsOpener = stripeLegalDocumentsOpener;
            _analytics = analytics;
            _emailValidator = emailValidator;
        }

        /// <summary>
        /// The unlimited text provider is looked up only when unlimited payment info is given;
        /// otherwise null is passed for both, and the cart checks for that before swapping offers.
        /// The geo-IP getter is the shared singleton instance, not an injected one.
        /// </summary>
        public IStripeShoppingCartViewModel CreateViewModel(IPaymentInfo paymentInfo, IPaymentInfo unlimitedPaymentInfo)
        {
            return new StripeShoppingCartViewModel(
                _navigator,
                _stripeLegalDocumentsOpener,
                _stripePayments,
                _stripeCheckoutTextProviderFactory.GetTextProvider(paymentInfo.Offer),
                unlimitedPaymentInfo == null ? null : _stripeCheckoutTextProviderFactory.GetTextProvider(unlimitedPaymentInfo.Offer),
                paymentInfo,
                unlimitedPaymentInfo,
                Common.Tools.GeoIpDataGetter.Instance,
                _analytics,
                _emailValidator);
        }
    }
}
