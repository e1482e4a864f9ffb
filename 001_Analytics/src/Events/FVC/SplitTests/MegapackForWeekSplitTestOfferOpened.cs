/*
 * Google event that appends the group to the category, reads "<system> offer opened from <source>"
 * as action, and uses the offer type as label.
 */
namespace Analytics.Events.FVC.SplitTests
{
    public class MegapackForWeekSplitTestOfferOpened : GoogleAnalyticsEvent
    {
        public MegapackForWeekSplitTestOfferOpened(string offerType, string paymentSystem, string source, string group)
            : base("Megapack For Week " + group, paymentSystem + " offer opened from " + source, offerType)
        {
        }
    }
}
