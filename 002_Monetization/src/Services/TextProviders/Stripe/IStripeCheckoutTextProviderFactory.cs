/*
 * Picks the card checkout texts, such as the footer, for a given offer.
 */
using Monetization.Payments;

namespace Monetization.Services.TextProviders.Stripe
{
    public interface IStripeCheckoutTextProviderFactory
    {
        IStripeCheckoutTextProvider GetTextProvider(IOffer offer);
    }
}
