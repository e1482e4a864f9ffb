/*
 * Google event "Stripe Shopping Cart" / "Pay click", labelled by the product.
 */
namespace Analytics.Events.FVC
{
    public class StripeShoppingCartClickEvent : GoogleAnalyticsEvent
    {
        public StripeShoppingCartClickEvent(string product)
            : base("Stripe Shopping Cart", "Pay click", product)
        {
        }
    }
}
