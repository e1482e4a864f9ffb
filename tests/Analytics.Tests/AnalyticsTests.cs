/*
 * Exercises the analytics senders end to end against a recording message handler. Each test builds
 * senders over the handler's client, sends events, and asserts on the recorded address and body of
 * each request. The handler is the only shared state, and it is fresh for each test because xUnit
 * makes a new class instance per test. Covered are funnel events, media info read from a sample
 * file, endpoint choice by environment, batching and crash handling in the user behaviour sender,
 * a Google Analytics hit, the refusal of unknown events, and how Analytics hands each event to its
 * senders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Analytics.Common;
using Analytics.Events;
using Analytics.Events.Common;
using Analytics.Events.FVC;
using Analytics.Events.ProductUpdater;
using Analytics.Funnels;
using Analytics.Google;
using Analytics.Media;
using Analytics.RealtimeDiagnostics;
using Analytics.UserBehaviour;
using Common.Tools;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Analytics.Tests
{
    public class AnalyticsTests
    {
        /// <summary>
        /// A test double returning whatever Value holds; left unset, that is Production, the first
        /// enum member.
        /// </summary>
        private class EnvironmentProvider : IEnvironmentProvider
        {
            public ApplicationEnvironment Value;
            public ApplicationEnvironment GetEnvironment() => Value;
        }

        /// <summary>
        /// Records each request with its address as Key and its body as Value, in the order they
        /// were sent.
        /// </summary>
        private readonly RecordingHandler _handler = new RecordingHandler();
        private static readonly Uri Endpoint = new Uri("http://recorder.test/events");

        /// <summary>
        /// The batch size sets how many events the accumulative sender buffers before it posts them
        /// in one request.
        /// </summary>
        private UserBehaviourAnalyticsSender UserBehaviourSender(int batchSize) =>
            new UserBehaviourAnalyticsSender(new AccumulativeHttpSender(_handler.Client(), Endpoint, batchSize),
                "user", "session", "de", "Converter", new ElapsedTimer());

        /// <summary>
        /// Parses the body of the index-th recorded request as a JSON array, the shape of a user
        /// behaviour batch.
        /// </summary>
        private JArray PostedBatch(int index) => JArray.Parse(_handler.Requests[index].Value);

        [Fact]
        public void FunnelEventBuilder_ConvertsToFunnelEventCarryingEveryValue()
        {
            var parameters = new { Format = "mp4" };
            FunnelEvent funnel = FunnelEventBuilder.Create("user", "session", "Converter")
                .WithName("Convert").WithLabel("Done").WithElapsedTime(42).WithParameters(parameters, 3);

            // The elapsed time must compare as a long (42L); a boxed int 42 would not be equal to
            // it.
            Assert.Equal(new object[] { "user", "session", "Converter", "Convert", "Done", 42L, 3, parameters },
                new object[] { funnel.UserId, funnel.SessionId, funnel.Application, funnel.EventName,
                    funnel.EventLabel, funnel.ElapsedTime, funnel.ParametersVersion, funnel.Parameters });
        }

        [Fact]
        public void VideoFileInfoExtractor_ReadsGeneralVideoAndAudioFieldsOfARealFile()
        {
            // sample.mp4 must sit in the output folder. The assertions rely on its known content:
            // AVC video at 64 by 48, 10 frames, with AAC audio.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.mp4");

            // GetInfo returns object; for a readable file it is a triple of general, video and
            // audio field dictionaries.
            var info = (Tuple<Dictionary<string, object>, Dictionary<string, object>, Dictionary<string, object>>)
                VideoFileInfoExtractor.GetInfo(path);

            Assert.Equal("MPEG-4", info.Item1["Format"]);
            // FileSize is compared as text, so the extractor must give the byte count as a decimal
            // string.
            Assert.Equal(new FileInfo(path).Length.ToString(), info.Item1["FileSize"]);
            Assert.Equal(new object[] { "AVC", "64", "48", "10" },
                new[] { "Format", "Width", "Height", "FrameCount" }.Select(f => info.Item2[f]));
            Assert.Equal("AAC", info.Item3["Format"]);
        }

        [Fact]
        public void VideoFileInfoExtractor_GivesNullForAMissingFile()
        {
            // An unreadable path yields null rather than an exception.
            Assert.Null(VideoFileInfoExtractor.GetInfo("/nonexistent/video.mp4"));
        }

        [Fact]
        public void MediaInfoSender_PostsMediaInfoDataToItsEndpoint()
        {
            var sender = new MediaInfoSender(_handler.Client(), "user", "session", "Converter", Endpoint);

            // Send returns true when the sender accepts the event type and posts it.
            Assert.True(sender.Send(new MediaInfoEvent("file-1", new { Width = 64 })));

            var posted = JObject.Parse(_handler.Requests.Single().Value);
            Assert.Equal(Endpoint.AbsoluteUri, _handler.Requests[0].Key);
            // The sender adds its own identifiers to the posted body, and Type is always "video".
            Assert.Equal(new[] { "file-1", "user", "session", "Converter", "video" },
                new[] { "FileId", "UserId", "SessionId", "Application", "Type" }.Select(k => (string)posted[k]));
            // The anonymous media info object is nested as JSON under MediaInfo.
            Assert.Equal(64, (int)posted["MediaInfo"]["Width"]);
        }

        /// <summary>
        /// Staging posts over plain http to its own host; production uses https.
        /// </summary>
        [Theory]
        [InlineData(ApplicationEnvironment.Staging, "http://staging-analytics.example/api/v1.0/diagnostics/youtube")]
        [InlineData(ApplicationEnvironment.Production, "https://analytics.example/api/v1.0/diagnostics/youtube")]
        public void RealtimeDiagnosticsSender_PostsYoutubeIssueUnderTheEnvironmentsAddress(
            ApplicationEnvironment environment, string address)
        {
            var sender = new RealtimeDiagnosticsSender(_handler.Client(), "de", new EnvironmentProvider { Value = environment });

            sender.Send(new YoutubeParsingIssueEvent(new Uri("https://video.test/watch?v=1"), "signature"));

            Assert.Equal(address, _handler.Requests.Single().Key);
            // JToken.EqualityComparer compares the bodies structurally, so key order and
            // formatting don't matter.
            Assert.Equal(JObject.Parse("{url:'https://video.test/watch?v=1',country:'de',type:'signature'}"),
                JObject.Parse(_handler.Requests[0].Value), JToken.EqualityComparer);
        }

        [Theory]
        [InlineData("show")]
        [InlineData("click")]
        [InlineData("close")]
        public void RealtimeEventsSender_PostsPushNotificationAction(string action)
        {
            var sender = new RealtimeEventsSender(_handler.Client(), "de", "user", new EnvironmentProvider());
            // Builds one of the three push event types from the action text, each with id push-7
            // and variant B.
            IEvent @event = action == "show" ? new PushNotificationShow("push-7", "B")
                : action == "click" ? (IEvent)new PushNotificationClick("push-7", "B")
                : new PushNotificationClose("push-7", "B");

            Assert.True(sender.Send(@event));

            var posted = JObject.Parse(_handler.Requests.Single().Value);
            // A default EnvironmentProvider means Production, hence the production address;
            // Application in the body is always product-updater.
            Assert.Equal("https://analytics.example/api/v1.0/RealTimeEvents/", _handler.Requests[0].Key);
            Assert.Equal(new[] { "push-7", action, "B", "product-updater", "de", "user" },
                new[] { "Id", "Action", "Variant", "Application", "Country", "UserId" }.Select(k => (string)posted[k]));
        }

        [Fact]
        public void UserBehaviourSender_PostsEventsAsOneBatchOnceTheBatchIsFull()
        {
            var sender = UserBehaviourSender(3);

            sender.Send(new ApplicationOpenedEvent());
            sender.Send(new OpenWindowEvent("Settings"));
            // Two buffered events stay below the batch size of 3; the third event triggers one
            // POST carrying all three.
            Assert.Empty(_handler.Requests);
            sender.Send(new GoldPackPayPalOneYearClickEvent(true));

            Assert.Equal(new[] { "Open Converter", "Open window", "Go to the payment system" },
                PostedBatch(0).Select(e => (string)e["EventName"]));
            // The first event has an empty label, the window event carries its name, and the third
            // event's label is PP.
            Assert.Equal(new[] { "", "Settings", "PP" }, PostedBatch(0).Select(e => (string)e["EventLabel"]));
            Assert.Equal("user", (string)PostedBatch(0)[0]["UserId"]);
        }

        [Fact]
        public void UserBehaviourSender_PostsCloseSessionAtOnceAndOnlyTheFirstCrash()
        {
            var sender = UserBehaviourSender(100);

            // With a batch size of 100, only the close event forces the buffered command event
            // out. The first crash is posted on its own and the second posts nothing, which gives
            // two requests.
            sender.Send(new CommandExecutionStartedEvent("Convert"));
            sender.Send(new CloseSessionEvent());
            sender.Send(new CrashSessionEvent("first"));
            sender.Send(new CrashSessionEvent("second"));

            Assert.Equal(2, _handler.Requests.Count);
            Assert.Equal(new[] { "Execute command", "Close Session" }, PostedBatch(0).Select(e => (string)e["EventName"]));
            Assert.Equal("first", (string)PostedBatch(1).Single()["EventLabel"]);
        }

        [Fact]
        public void GoogleAnalyticsSender_SendsOneMeasurementProtocolHit()
        {
            var sender = new GoogleAnalyticsSender(_handler.Client(), "client-1");

            // Guid.Empty keeps the event label fixed in the expected body.
            Assert.True(sender.Send(new GoldPackShowWizardFromCustomWatermarkEvent(Guid.Empty)));

            Assert.Equal("https://www.google-analytics.com/collect", _handler.Requests.Single().Key);
            // The hit is a form-encoded body with spaces as plus signs; the tracking id comes from
            // the sender and the client id from its constructor.
            Assert.Equal("v=1&tid=UA-00000000-1&cid=client-1&t=event&ec=Gold+Pack" +
                "&ea=Show+wizard+from+custom+watermark&el=00000000-0000-0000-0000-000000000000", _handler.Requests[0].Value);
        }

        [Fact]
        public void SendersReturnFalseAndPostNothingForEventsTheyDoNotHandle()
        {
            var environment = new EnvironmentProvider();
            var senders = new IAnalyticsSender[]
            {
                new MediaInfoSender(_handler.Client(), "user", "session", "Converter", Endpoint),
                new RealtimeDiagnosticsSender(_handler.Client(), "de", environment),
                new RealtimeEventsSender(_handler.Client(), "de", "user", environment),
                UserBehaviourSender(1),
                new GoogleAnalyticsSender(_handler.Client(), "client-1")
            };

            // A user behaviour sender with batch size 1 would post any accepted event at once. An
            // empty request list therefore shows that every sender refused the event rather than
            // buffering it.
            Assert.All(senders, s => Assert.False(s.Send(new CustomEvent())));
            Assert.Empty(_handler.Requests);
        }

        [Fact]
        public void Analytics_HandsEachEventToEverySender()
        {
            IAnalytics analytics = new Analytics(false, new IAnalyticsSender[]
            {
                new GoogleAnalyticsSender(_handler.Client(), "client-1"),
                new RealtimeEventsSender(_handler.Client(), "de", "user", new EnvironmentProvider()),
                UserBehaviourSender(1)
            });

            analytics.HandleEvent(new PushNotificationClick("push-7", "A"));
            analytics.HandleEvent(new GoldPackPayPalUnlimitedClickEvent(false));

            // In order, the push click reaches only the realtime sender, and the PayPal click
            // reaches the Google and user behaviour senders. The last path segment tells the three
            // requests apart.
            Assert.Equal(new[] { "RealTimeEvents", "collect", "events" },
                _handler.Requests.Select(r => new Uri(r.Key).Segments.Last().TrimEnd('/')));
        }

        /// <summary>
        /// An event type that no sender knows, used to test refusal.
        /// </summary>
        private class CustomEvent : IEvent
        {
        }
    }
}
