/*
 * Google event; when the purchase flag is false, the label is null and the hit carries no el
 * field.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackPayPalUnlimitedClickEvent : GoogleAnalyticsEvent
    {
        public GoldPackPayPalUnlimitedClickEvent(bool isPurchaseFromCustomWatermark)
            : base("Gold Pack", "PayPal Unlimited click", isPurchaseFromCustomWatermark ? "From custom watermark" : null)
        {
        }
    }
}
