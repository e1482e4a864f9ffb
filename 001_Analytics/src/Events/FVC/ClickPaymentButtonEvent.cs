/*
 * Google event with the pack as category, "<system> payment button click" as action and the offer
 * type as label.
 */
namespace Analytics.Events.FVC
{
    public class ClickPaymentButtonEvent : GoogleAnalyticsEvent
    {
        public ClickPaymentButtonEvent(string packName, string paymentSystem, string offerType)
            : base(packName, paymentSystem + " payment button click", offerType)
        {
        }
    }
}
