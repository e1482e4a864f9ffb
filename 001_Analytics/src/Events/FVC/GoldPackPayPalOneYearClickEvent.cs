/*
 * Google event under "Gold Pack"; the flag chooses between the label "From custom watermark" and
 * no label.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackPayPalOneYearClickEvent : GoogleAnalyticsEvent
    {
        public GoldPackPayPalOneYearClickEvent(bool isPurchaseFromCustomWatermark)
            : base("Gold Pack", "PayPal OneYear click", isPurchaseFromCustomWatermark ? "From custom watermark" : null)
        {
        }
    }
}
