/*
 * Google event with the pack as category, action "<system> successful payment" and the offer type
 * as label.
 */
namespace Analytics.Events.ShoppingCartEvents
{
    public class SuccessfulPayment : GoogleAnalyticsEvent
    {
        public SuccessfulPayment(string packName, string paymentSystem, string offerType)
            : base(packName, paymentSystem + " successful payment", offerType)
        {
        }
    }
}
