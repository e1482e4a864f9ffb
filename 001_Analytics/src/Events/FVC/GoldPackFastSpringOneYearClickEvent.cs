/*
 * Google event labelled "From custom watermark" when the flag is true, and left null, hence
 * omitted, otherwise.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackFastSpringOneYearClickEvent : GoogleAnalyticsEvent
    {
        public GoldPackFastSpringOneYearClickEvent(bool isPurchaseFromCustomWatermark)
            : base("Gold Pack", "FastSpring OneYear click", isPurchaseFromCustomWatermark ? "From custom watermark" : null)
        {
        }
    }
}
