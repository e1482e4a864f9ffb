/*
 * Forwards media-information events to one analytics endpoint as JSON. Send accepts only
 * MediaInfoEvent and wraps it into MediaInfoData with the user, session and application given at
 * construction. It posts that body without awaiting, then returns true once the post has been
 * started, not when it completes. It returns false for any other event.
 */
using System;
using Analytics.Events;
using Analytics.Events.Common;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Analytics.Media {
    public class MediaInfoSender : IAnalyticsSender
    {
        private readonly HttpClient _httpClient;
        private readonly string _userId;
        private readonly string _sessionId;
        private readonly string _application;

        private readonly Uri _analyticEndpoint;

        public MediaInfoSender(HttpClient httpClient, string userId, string sessionId, string application, Uri analyticEndpoint)
        {
            _httpClient = httpClient;
            _userId = userId;
            _sessionId = sessionId;
            _application = application;
            _analyticEndpoint = analyticEndpoint;
        }

        public bool Send(IEvent @event)
        {
            switch (@event)
            {
                case MediaInfoEvent mediaInfoEvent:
                    SendMediaInfo(mediaInfoEvent);
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void SendMediaInfo(IEvent @event)
        {
            if (@event is MediaInfoEvent ev)
            {
                // The parameter version is fixed at 1 and the type at "video" for every event sent
                // here.
                MediaInfoData mediaInfoData = new MediaInfoData(_userId, _sessionId, ev.FileId, _application, 1, "video", ev.MediaInfo);
                var content = new ByteArrayContent(
                    Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(mediaInfoData)));
                // The returned task is not awaited, so request failures never reach Send's caller.
                _httpClient.PostAsync(_analyticEndpoint.AbsoluteUri, content).ContinueWith(task =>
                {
                    var hasErrors = task.IsFaulted;
                });
            }
        }
    }
}
