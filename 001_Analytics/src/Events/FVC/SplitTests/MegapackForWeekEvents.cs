/*
 * Holds a nested Google event whose category appends the test group to "Megapack For Week ", so
 * group "B" yields "Megapack For Week B"; the source becomes the label.
 */
namespace Analytics.Events.FVC.SplitTests
{
    /// <summary>
    /// Events of the MegapackForWeek split test.
    /// </summary>
    public static class MegapackForWeekEvents
    {
        public class ClickInstallButtonEvent : GoogleAnalyticsEvent
        {
            public ClickInstallButtonEvent(string source, string group)
                : base("Megapack For Week " + group, "Click install button", source)
            {
            }
        }
    }
}
