/*
 * The card cart's stages: entering details, loading, success and failure.
 */
namespace Monetization.Payments.Stripe
{
    public enum StripeShoppingCartState
    {
        Enter,
        Loading,
        Success,
        Fail
    }
}
