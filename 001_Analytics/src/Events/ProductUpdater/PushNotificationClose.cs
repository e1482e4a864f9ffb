/*
 * Event for closing a push notification, carrying its id and variant, both fixed at construction.
 */
namespace Analytics.Events.ProductUpdater
{
    public class PushNotificationClose : IEvent
    {
        public string Id { get; }

        public string Variant { get; }

        public PushNotificationClose(string id, string variant)
        {
            Id = id;
            Variant = variant;
        }
    }
}
