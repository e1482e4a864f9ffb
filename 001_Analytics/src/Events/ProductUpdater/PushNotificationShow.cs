/*
 * Event carrying a push notification id and variant; the example sends id "push-1" with variant
 * "A".
 */
namespace Analytics.Events.ProductUpdater
{
    public class PushNotificationShow : IEvent
    {
        public string Id { get; }

        public string Variant { get; }

        public PushNotificationShow(string id, string variant)
        {
            Id = id;
            Variant = variant;
        }
    }
}
