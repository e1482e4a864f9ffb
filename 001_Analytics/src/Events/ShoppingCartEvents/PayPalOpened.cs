/*
 * Google event with the pack as category, fixed action "PayPal opened" and the offer type as
 * label.
 */
namespace Analytics.Events.ShoppingCartEvents
{
    public class PayPalOpened : GoogleAnalyticsEvent
    {
        public PayPalOpened(string packName, string offerType)
            : base(packName, "PayPal opened", offerType)
        {
        }
    }
}
