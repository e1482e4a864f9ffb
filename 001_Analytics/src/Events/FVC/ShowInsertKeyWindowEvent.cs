/*
 * Google event "Insert key window" / "Show" with a null label.
 */
namespace Analytics.Events.FVC
{
    public class ShowInsertKeyWindowEvent : GoogleAnalyticsEvent
    {
        public ShowInsertKeyWindowEvent()
            : base("Insert key window", "Show")
        {
        }
    }
}
