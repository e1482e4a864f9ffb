/*
 * Marker event with no data; GoogleAnalyticsSender returns false for it.
 */
namespace Analytics.Events.FVC
{
    public class ConvertationWindowMinimizeEvent : IEvent
    {
    }
}
