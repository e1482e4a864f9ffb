/*
 * Provides test doubles for the panel and checkout view models. Texts answers every text, feature
 * and design query with a short fixed word, so a test can tell which text a panel chose. FakeHost
 * records closed view models and analytics events, and accepts any email that contains '@'.
 * FakeStripePayments records each charged customer and returns one preset PaymentResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Analytics;
using Analytics.Events;
using Common.Services;
using Common.Tools.Utils;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Payments.Stripe;
using Monetization.Services.DesignProviders;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.Services.TextProviders.Stripe;

namespace Monetization.Tests
{
    /// <summary>
    /// A single class implements all five provider interfaces, so one instance can be passed for
    /// several constructor arguments.
    /// </summary>
    public class Texts : IKeyValidationTextProvider, IPackFormsTextProvider, IPackFeaturesTextProvider, IStripeCheckoutTextProviderFactory, IOfferDesignProvider
    {
        public string EnterKeyOrEmailText => "enter";
        public string KeyInstructionsText => "instructions";
        public string KeyHasExpiredText => "expired";
        public string IllegalKeyText => "illegal";
        public string HasAlreadyBeenActivatedText => "activated";
        public string ThankYouText => "thanks";
        public string UnsuccessfulCaseHandlingInstructionsText => "unsuccessful";
        public string PurchaseHeader => "header";
        public string PurchaseBodyTopText => "top";
        public string PurchaseBodyDescriptionText => "description";
        public string PurchaseBodyAdditionalDescriptionText => "additional";
        public string PayPalButtonText => "paypal";
        public string PayWithCardButtonText => "card";
        public string ExtraFeaturesTitle => "features";
        /// <summary>
        /// A new list is built on each read, so a caller that changes it does not affect later
        /// reads.
        /// </summary>
        public List<string> PackFeatures => new List<string> { "fast" };
        public OfferDesign GetOfferDesign() => OfferDesign.Default;

        /// <summary>
        /// The placeholders stay unfilled and the footer starts with the offer type: a Year offer
        /// gives 'Year renews at %price% on %date%', which shows which offer the checkout texts
        /// were made for.
        /// </summary>
        public IStripeCheckoutTextProvider GetTextProvider(IOffer offer) => new CheckoutTexts(offer.Type + " renews at %price% on %date%");
    }

    public class CheckoutTexts : IStripeCheckoutTextProvider
    {
        public CheckoutTexts(string footer) { CheckoutFooter = footer; }
        public string CheckoutFooter { get; }
    }

    public class FakeHost : INavigator, IEmailValidator, IAnalytics, IOfferCurrencyProvider
    {
        public readonly List<object> Closed = new List<object>();
        public readonly List<IEvent> Events = new List<IEvent>();

        public void CloseByInstance(object viewModel) => Closed.Add(viewModel);
        public void Show(object viewModel) { }
        public void ShowDialog(object viewModel) { }
        /// <summary>
        /// Only null and strings without '@' fail, so 'a@b' passes.
        /// </summary>
        public bool IsEmailValid(string email) => email != null && email.Contains("@");
        public void HandleEvent(IEvent @event) => Events.Add(@event);
        public Currency GetCurrency() => Currency.EUR;
    }

    public class FakeStripePayments : IStripePayments
    {
        private readonly PaymentResult _result;
        public readonly List<Customer> Charged = new List<Customer>();

        /// <summary>
        /// Every Pay call returns this same PaymentResult instance, whatever the offer.
        /// </summary>
        public FakeStripePayments(StripeOperationStatus status, string diagnostics = null) { _result = new PaymentResult(status, diagnostics); }

        public Task<PaymentResult> Pay(IOffer offer, Customer customer)
        {
            // The customer is recorded before the completed task is returned, so Charged is filled
            // synchronously.
            Charged.Add(customer);
            return Task.FromResult(_result);
        }
    }
}
