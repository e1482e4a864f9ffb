namespace Analytics.Events.ProductUpdater
{
    /// <summary>
    /// What the user did with a window of the updater: the window is the category ("UpdateNotification",
    /// "TrayOffer", "UnsubscribeOffer"), the action is "Show", "Click" or "Close".
    /// </summary>
    public class NotificationEvent : GoogleAnalyticsEvent
    {
        public NotificationEvent(string notification, string action, string label = null)
            : base(notification, action, label)
        {
        }
    }
}
