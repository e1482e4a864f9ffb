/*
 * Event pairing a file id with an untyped media info object; the example uses the file path as id.
 */
namespace Analytics.Events
{
    public class MediaInfoEvent : IEvent
    {
        public string FileId { get; }

        public object MediaInfo { get; }

        public MediaInfoEvent(string fileId, object mediaInfo)
        {
            FileId = fileId;
            MediaInfo = mediaInfo;
        }
    }
}
