/*
 * Google event with fixed category and action; its null label leaves out the el field.
 */
namespace Analytics.Events.FVC
{
    public class GiraffeGoldPackPayPalClickEvent : GoogleAnalyticsEvent
    {
        public GiraffeGoldPackPayPalClickEvent()
            : base("Giraffe Gold Pack", "PayPal click")
        {
        }
    }
}
