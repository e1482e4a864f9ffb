/*
 * Google event "Stripe Shopping Cart" / "Show", labelled with the product.
 */
namespace Analytics.Events.ShoppingCartEvents
{
    public class StripeShoppingCartShowEvent : GoogleAnalyticsEvent
    {
        public StripeShoppingCartShowEvent(string product)
            : base("Stripe Shopping Cart", "Show", product)
        {
        }
    }
}
