/*
 * Google event with the pack as category, "<system> pay button click" as action and the offer type
 * as label.
 */
namespace Analytics.Events.ShoppingCartEvents
{
    public class PayButtonClick : GoogleAnalyticsEvent
    {
        public PayButtonClick(string packName, string paymentSystem, string offerType)
            : base(packName, paymentSystem + " pay button click", offerType)
        {
        }
    }
}
