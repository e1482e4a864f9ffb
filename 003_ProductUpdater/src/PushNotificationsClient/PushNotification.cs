/*
 * One notification, as each item of the service's JSON array is deserialized; all fields are
 * strings and may be null.
 */
namespace PushNotificationsClient
{
    public class PushNotification
    {
        public string Id { get; set; }

        public string Variant { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string Url { get; set; }
    }
}
