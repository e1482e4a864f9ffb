/*
 * Tests the push notification client's long-poll loop against scripted handler replies. Each
 * test's stop token cancels itself after 20 seconds at most, and the final scripted reply cancels
 * it earlier through its callback. That ends Listen or Subscribe, so the calls return before the
 * assertions run. One test checks that the manager shows each notification and reports show and
 * close analytics. The others compare the recorded request times to tell a retry delay after a
 * failed poll from an immediate re-poll after a long-poll timeout.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Analytics.Events.ProductUpdater;
using Common.Tools.Web;
using ProductUpdater.ViewModels;
using PushNotificationsClient;
using Xunit;

namespace ProductUpdater.Tests
{
    public class PushNotificationTests
    {
        /// <summary>
        /// The 20-second limit keeps a loop from running forever if the expected reply is never
        /// reached.
        /// </summary>
        private readonly CancellationTokenSource _stop = new CancellationTokenSource(TimeSpan.FromSeconds(20));

        private PushNotificationSubscription Subscribe(ReplyingHandler handler)
        {
            // The factory hands out the same handler every time, so every poll is recorded in one
            // place.
            return new PushNotificationSubscription("https://ns.test", "de", "u1", new HttpClientFactory(() => handler));
        }

        [Fact]
        public void Manager_ShowsEachNotificationAndReportsItsShow()
        {
            // The first poll returns one notification. The second returns 204 with an empty body
            // and cancels the token, which ends the subscription.
            var handler = new ReplyingHandler(
                ReplyingHandler.Reply("[{\"Id\": \"n1\", \"Variant\": \"v2\", \"Title\": \"Hello\", \"Url\": \"https://x.test\"}]"),
                ReplyingHandler.Reply("", HttpStatusCode.NoContent, _stop.Cancel));
            var analytics = new RecordingAnalytics();
            PushNotificationViewModel shown = null;

            // Subscribe blocks until the token is cancelled. The callback keeps the shown view
            // model for the checks below.
            new PushNotificationManager(Subscribe(handler), analytics, new ConsolePeephole(), viewModel => shown = viewModel).Subscribe(_stop.Token);

            // The poll URL carries the region and the user id given to the subscription.
            Assert.Equal("https://ns.test/api/v1.0/notifications?region=de&userId=u1", handler.Requests[0].RequestUri.ToString());
            Assert.Equal("Hello", shown.Title);
            var show = (PushNotificationShow)analytics.Events.Single();
            Assert.Equal("n1", show.Id);
            Assert.Equal("v2", show.Variant);
            // Closing hides the notification and logs a close event after the show event.
            shown.CloseCommand.Execute(null);
            Assert.False(shown.IsVisible);
            Assert.IsType<PushNotificationClose>(analytics.Events.Last());
        }

        [Fact]
        public void Listen_PollsAgainOnlyAfterTheRetryTimeoutWhenAPollFails()
        {
            var handler = new ReplyingHandler(
                ReplyingHandler.Reply("oops", HttpStatusCode.InternalServerError),
                ReplyingHandler.Reply("[]", HttpStatusCode.OK, _stop.Cancel));
            PushNotificationSubscription subscription = Subscribe(handler);
            // A short retry delay keeps the test fast, and the time check below allows 10 ms of
            // slack for clock granularity.
            subscription.RetryTimeout = TimeSpan.FromMilliseconds(300);
            int failures = 0;

            subscription.Listen(n => { }, e => failures++, _stop.Token);

            Assert.Equal(1, failures);
            Assert.Equal(2, handler.Requests.Count);
            // The gap between the polls must be at least the retry delay, because the failed poll
            // made the client wait before polling again.
            Assert.True(handler.Times[1] - handler.Times[0] >= TimeSpan.FromMilliseconds(290));
        }

        [Fact]
        public void Listen_PollsAgainAtOnceWhenALongPollTimesOut()
        {
            // The first reply waits 30 seconds but honours the cancellation token, so the client's
            // 200 ms long-poll timeout cuts it short.
            var handler = new ReplyingHandler(
                async (request, token) =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(30), token);
                    return new HttpResponseMessage(HttpStatusCode.OK);
                },
                ReplyingHandler.Reply("[]", HttpStatusCode.OK, _stop.Cancel));
            PushNotificationSubscription subscription = Subscribe(handler);
            subscription.LongPollingConnectionTimeout = TimeSpan.FromMilliseconds(200);
            // The one-hour retry means that if the timeout were handled like a failure, no second
            // poll would arrive before the 20-second stop token ended the loop.
            subscription.RetryTimeout = TimeSpan.FromHours(1);
            int failures = 0;

            subscription.Listen(n => { }, e => failures++, _stop.Token);

            // A long-poll timeout is not reported as a failure, and the next poll follows within a
            // few seconds.
            Assert.Equal(0, failures);
            Assert.Equal(2, handler.Requests.Count);
            Assert.True(handler.Times[1] - handler.Times[0] < TimeSpan.FromSeconds(5));
        }
    }
}
