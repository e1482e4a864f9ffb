/*
 * Google event under "Insert key window", action "Get free key click", with the key as label.
 */
namespace Analytics.Events.FVC
{
    public class GetFreeKeyButtonPressedEvent : GoogleAnalyticsEvent
    {
        public GetFreeKeyButtonPressedEvent(string key)
            : base("Insert key window", "Get free key click", key)
        {
        }
    }
}
