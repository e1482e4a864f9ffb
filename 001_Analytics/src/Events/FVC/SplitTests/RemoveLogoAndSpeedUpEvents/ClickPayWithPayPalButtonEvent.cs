/*
 * Google event for the PayPal button under "Remove Logo And Speed Up", with the product string as
 * label.
 */
namespace Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents
{
    public class ClickPayWithPayPalButtonEvent : GoogleAnalyticsEvent
    {
        public ClickPayWithPayPalButtonEvent(string product)
            : base("Remove Logo And Speed Up", "Click pay with PayPal button", product)
        {
        }
    }
}
