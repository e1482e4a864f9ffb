namespace Analytics.Events.ProductUpdater
{
    /// <summary>
    /// Whether the updater got the user's site id from the backend (true) or fell back to its own id (false).
    /// </summary>
    public class SiteIdMappedEvent : GoogleAnalyticsEvent
    {
        public SiteIdMappedEvent(bool isMapped)
            : base("ProductUpdater", "SiteIdMapped", isMapped ? "Success" : "Fail")
        {
        }
    }
}
