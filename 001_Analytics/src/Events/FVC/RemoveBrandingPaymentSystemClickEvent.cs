/*
 * Google event under "Remove Branding"; the action joins system and source, so "PayPal" and "menu"
 * give "PayPal click from menu".
 */
namespace Analytics.Events.FVC
{
    public class RemoveBrandingPaymentSystemClickEvent : GoogleAnalyticsEvent
    {
        public RemoveBrandingPaymentSystemClickEvent(string paymentSystem, string offerType, string source)
            : base("Remove Branding", paymentSystem + " click from " + source, offerType)
        {
        }
    }
}
