namespace Monetization.Services.TextProviders.Stripe
{
    public interface IStripeCheckoutTextProvider
    {
        /// <summary>
        /// The renewal note of a subscription, with %price% and %date% placeholders.
        /// </summary>
        string CheckoutFooter { get; }
    }
}
