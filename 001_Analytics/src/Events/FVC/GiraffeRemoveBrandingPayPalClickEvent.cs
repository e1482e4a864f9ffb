/*
 * Google event with fixed category and action; the label stays null, so no el field is sent.
 */
namespace Analytics.Events.FVC
{
    public class GiraffeRemoveBrandingPayPalClickEvent : GoogleAnalyticsEvent
    {
        public GiraffeRemoveBrandingPayPalClickEvent()
            : base("Giraffe Remove Branding", "PayPal click")
        {
        }
    }
}
