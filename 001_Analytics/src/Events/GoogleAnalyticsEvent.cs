namespace Analytics.Events
{
    /// <summary>
    /// The base of every event meant for Google Analytics: a category, an action and a label.
    /// </summary>
    public abstract class GoogleAnalyticsEvent : IEvent
    {
        protected GoogleAnalyticsEvent(string category, string action, string label = null)
        {
            Category = category;
            Action = action;
            Label = label;
        }

        public string Category { get; }

        public string Action { get; }

        public string Label { get; }
    }
}
