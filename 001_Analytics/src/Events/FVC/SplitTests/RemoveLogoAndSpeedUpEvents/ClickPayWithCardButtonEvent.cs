/*
 * Google event "Remove Logo And Speed Up" / "Click pay with card button", labelled with the
 * product.
 */
namespace Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents
{
    public class ClickPayWithCardButtonEvent : GoogleAnalyticsEvent
    {
        public ClickPayWithCardButtonEvent(string product)
            : base("Remove Logo And Speed Up", "Click pay with card button", product)
        {
        }
    }
}
