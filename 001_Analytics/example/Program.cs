/*
 * Wires five senders to one HttpClient whose handler prints each request, then pushes a handful of
 * events through Analytics in debug mode so every sender's true or false answer is printed. A
 * video path on the command line adds a media info event before the session is closed.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Analytics;
using Analytics.Common;
using Analytics.Events;
using Analytics.Events.Common;
using Analytics.Events.FVC;
using Analytics.Events.ProductUpdater;
using Analytics.Google;
using Analytics.Media;
using Analytics.RealtimeDiagnostics;
using Analytics.UserBehaviour;
using Common.Tools;

namespace AnalyticsExample
{
    // Sends a few events through Analytics.Analytics; every request goes to a handler that prints it
    // and answers 200 OK, so nothing leaves the machine. Optional argument: a video file to describe.
    internal static class Program
    {
        private class PrintingHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                // Reading the body through Result blocks until the string is ready, so each
                // request is printed before the 200 response is handed back.
                Console.WriteLine("  POST {0}\n  {1}", request.RequestUri, request.Content.ReadAsStringAsync().Result);
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        /// <summary>
        /// Fixed environment provider for the senders that take one, so they always see Staging.
        /// </summary>
        private class Staging : IEnvironmentProvider
        {
            public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Staging;
        }

        private static void Main(string[] args)
        {
            var http = new HttpClient(new PrintingHandler());
            // The true argument turns on debug printing in Analytics; the behaviour sender wraps
            // an AccumulativeHttpSender with batch size 3, which posts only once three events are
            // queued or a call asks for immediate sending.
            var analytics = new Analytics.Analytics(true, new IAnalyticsSender[]
            {
                new GoogleAnalyticsSender(http, "client-1"),
                new RealtimeEventsSender(http, "de", "user-1", new Staging()),
                new RealtimeDiagnosticsSender(http, "de", new Staging()),
                new MediaInfoSender(http, "user-1", "session-1", "Converter", new Uri("http://localhost/media")),
                new UserBehaviourAnalyticsSender(new AccumulativeHttpSender(http, new Uri("http://localhost/behaviour"), 3),
                    "user-1", "session-1", "de", "Converter", new ElapsedTimer())
            });

            analytics.HandleEvent(new ApplicationOpenedEvent());
            analytics.HandleEvent(new PushNotificationShow("push-1", "A"));
            // A GoogleAnalyticsEvent labelled "From custom watermark", so the Google sender posts
            // it, while it returns false for the plain IEvents around it.
            analytics.HandleEvent(new GoldPackPayPalOneYearClickEvent(true));
            analytics.HandleEvent(new YoutubeParsingIssueEvent(new Uri("https://video.test/watch?v=1"), "signature"));
            if (args.Length > 0)
            {
                // The path doubles as the file id.
                analytics.HandleEvent(new MediaInfoEvent(args[0], VideoFileInfoExtractor.GetInfo(args[0])));
            }
            analytics.HandleEvent(new CloseSessionEvent());
        }
    }
}
