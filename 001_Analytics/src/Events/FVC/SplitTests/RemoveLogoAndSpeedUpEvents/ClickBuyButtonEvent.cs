/*
 * Google event "Remove Logo And Speed Up" / "Click buy button", labelled with the product string.
 */
namespace Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents
{
    public class ClickBuyButtonEvent : GoogleAnalyticsEvent
    {
        public ClickBuyButtonEvent(string product)
            : base("Remove Logo And Speed Up", "Click buy button", product)
        {
        }
    }
}
