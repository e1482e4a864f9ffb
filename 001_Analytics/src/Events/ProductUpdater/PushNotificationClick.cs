/*
 * Event holding a notification id and a variant string, both set once in the constructor and
 * read-only.
 */
namespace Analytics.Events.ProductUpdater
{
    public class PushNotificationClick : IEvent
    {
        public string Id { get; }

        public string Variant { get; }

        public PushNotificationClick(string id, string variant)
        {
            Id = id;
            Variant = variant;
        }
    }
}
