/*
 * Google event; a true flag labels it "From custom watermark", while false leaves it unlabelled,
 * so el is omitted.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackFastSpringUnlimitedClickEvent : GoogleAnalyticsEvent
    {
        public GoldPackFastSpringUnlimitedClickEvent(bool isPurchaseFromCustomWatermark)
            : base("Gold Pack", "FastSpring Unlimited click", isPurchaseFromCustomWatermark ? "From custom watermark" : null)
        {
        }
    }
}
