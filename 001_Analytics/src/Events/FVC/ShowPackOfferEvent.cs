/*
 * Google event "Pack offer" / "Show", labelled with the pack name.
 */
namespace Analytics.Events.FVC
{
    public class ShowPackOfferEvent : GoogleAnalyticsEvent
    {
        public ShowPackOfferEvent(string packName)
            : base("Pack offer", "Show", packName)
        {
        }
    }
}
