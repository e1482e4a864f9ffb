/*
 * Marker event with no data and no Google category or action.
 */
namespace Analytics.Events.FVC
{
    public class CustomWatermarkShowBannerEvent : IEvent
    {
    }
}
