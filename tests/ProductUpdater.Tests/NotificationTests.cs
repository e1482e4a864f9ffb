/*
 * Covers four notification paths: update detection from registry data plus a fetched version file,
 * rotation of notifiers by clock slot, scheduled dispatch onto a UI dispatcher thread, and the
 * tray offer with its payment analytics post. Each test instance writes under its own random
 * registry subtree, which Dispose deletes, and shares one empty Settings and one log list. Doubles
 * from the fakes file stand in for HTTP, the clock, the schedulers and analytics. Asynchronous
 * results are awaited with bounded waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Analytics.Events.ProductUpdater;
using Common.Tools.Web;
using Microsoft.Win32;
using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Services.NotificationDispatchers;
using ProductUpdater.Tools;
using ProductUpdater.ViewModels;
using System.Windows.Threading;
using Xunit;

namespace ProductUpdater.Tests
{
    public class NotificationTests : IDisposable
    {
        /// <summary>
        /// The "N" format leaves out the hyphens. The random suffix keeps parallel or leftover runs
        /// apart, and the trailing backslash lets names be appended directly.
        /// </summary>
        private readonly string _root = @"Software\DravotoTests" + Guid.NewGuid().ToString("N") + @"\";
        private readonly Settings _settings = new Settings("{}");
        private readonly List<string> _log = new List<string>();

        public void Dispose()
        {
            // Passing false means no exception is thrown when a test never created the subtree.
            Registry.CurrentUser.DeleteSubKeyTree(_root, false);
        }

        [Fact]
        public void UpdateNotification_IsShownOnlyForAnInstalledApplicationWithANewerVersion()
        {
            // The installed version is older than the version in the reply below, so the update
            // view model should be shown.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_root + "DravotoVideoConverter"))
            {
                key.SetValue("Version", "1.0.0");
                key.SetValue("InstallationTimestamp", "03/01/2025 10:00:00");
            }

            var handler = new ReplyingHandler(ReplyingHandler.Reply("{\"Version\": \"1.2.0\", \"Url\": \"https://x.test/setup.exe\"}"));
            var provider = new InstalledApplicationProvider(new Production(), new CustomHttpClient(handler), _root);

            // Single also asserts that exactly one application was found under the test root.
            DravotoApplication application = provider.InstalledApplications.Single();
            Assert.Equal(AppType.DravotoVideoConverter, application.AppType);
            // The timestamp string is read month first, as the expected value shows.
            Assert.Equal(new DateTime(2025, 3, 1, 10, 0, 0), application.InstallationTimestamp);
            // The provider fetches the version file while it is being built, from a URL derived
            // from the application key name.
            Assert.Equal("https://update.vendor.example/versions/DravotoVideoConverter.json", handler.Requests.Single().RequestUri.ToString());

            var analytics = new RecordingAnalytics();
            var viewModel = new ProductUpdateViewModel(application, analytics, _settings);
            viewModel.Notify();
            Assert.True(viewModel.IsVisible);
            Assert.Equal("Dravoto Video Converter", viewModel.ApplicationName);
            Assert.Equal("Show", ((NotificationEvent)analytics.Events.Single()).Action);

            // When the installed version equals the latest version, Notify leaves the view model
            // hidden.
            var upToDate = new ProductUpdateViewModel(new DravotoApplication(AppType.DravotoVideoDownloader, DateTime.Now, new Version(1, 2), new Version(1, 2), "u"), analytics, _settings);
            upToDate.Notify();
            Assert.False(upToDate.IsVisible);
        }

        [Fact]
        public void NotifierProvider_TakesTheClocksSlotInTurnAndNeverRepeatsInOneSlot()
        {
            var notifiers = new List<INotifier> { new LoggingNotifier("a", _log), new LoggingNotifier("b", _log), new LoggingNotifier("c", _log) };
            var clock = new FakeClock { Now = new DateTime(2026, 1, 1, 0, 30, 0) };
            var provider = new NotifierProvider(_settings, notifiers, TimeSpan.FromHours(1), clock);
            // The slot is the count of whole hours since DateTime's zero ticks, taken modulo the
            // three notifiers. With slot 2, for example, the calls return c and then a.
            int slot = (int)(clock.Now.Ticks / TimeSpan.TicksPerHour % 3);

            Assert.Same(notifiers[slot], provider.GetNext());
            // A second call within the same slot moves on to the next notifier instead of
            // repeating the first.
            Assert.Same(notifiers[(slot + 1) % 3], provider.GetNext());
            clock.Now = clock.Now.AddHours(5);
            // After a jump of five hours the provider restarts from the new slot, not from where
            // it stopped. With slot 0, for example, it returns index 2.
            Assert.Same(notifiers[(slot + 5) % 3], provider.GetNext());
            // An empty notifier list yields null rather than throwing.
            Assert.Null(new NotifierProvider(_settings, new List<INotifier>(), TimeSpan.FromHours(1), clock).GetNext());
        }

        [Fact]
        public void Dispatch_StartsTheLoaderThenNotifiesAfterTheFirstDelayAndEachDelayAfter()
        {
            var schedulers = new FakeSchedulerFactory();
            var loader = new PeriodicSubscriptionsStateLoader(new CustomHttpClient(new ReplyingHandler()), schedulers, Guid.NewGuid(),
                TimeSpan.FromMinutes(7), new Production(), new FixedDetector(), new ConsolePeephole());
            var clock = new FakeClock { Now = new DateTime(2026, 1, 1) };
            var notifiers = new List<INotifier> { new LoggingNotifier("a", _log), new LoggingNotifier("b", _log) };
            var provider = new NotifierProvider(_settings, notifiers, TimeSpan.FromHours(12), clock);

            Dispatcher ui = null;
            var uiStarted = new ManualResetEventSlim();
            // A background thread running its own dispatcher loop stands in for the UI thread. The
            // wait makes sure the dispatcher is captured before it is used.
            new Thread(() => { ui = Dispatcher.CurrentDispatcher; uiStarted.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            uiStarted.Wait();

            new NotificationDispatcher(ui, provider, TimeSpan.FromMinutes(5), TimeSpan.FromHours(12),
                _settings, loader, new ConsolePeephole(), schedulers).Dispatch();

            // The loader's timer is scheduled first and the notification timer second, so index 0
            // holds the loader's due time and period and index 1 the notification delays.
            Assert.Equal(TimeSpan.FromMinutes(7), schedulers.Scheduled[0].Item2);
            Assert.Equal(TimeSpan.FromHours(1), schedulers.Scheduled[0].Item3);
            Assert.Equal(TimeSpan.FromMinutes(5), schedulers.Scheduled[1].Item2);
            Assert.Equal(TimeSpan.FromHours(12), schedulers.Scheduled[1].Item3);
            Action tick = schedulers.Scheduled[1].Item1;
            // The timer action is invoked by hand. The first tick gives a, a tick 12 hours later
            // gives b, and the third tick in that same slot moves on and wraps to a.
            tick();
            clock.Now = clock.Now.AddHours(12);
            tick();
            tick();
            // The marker is queued behind the notifications posted at Normal priority, so once it
            // runs, those notifications have run too. The wait gives up after 5 seconds.
            var done = new ManualResetEventSlim();
            ui.BeginInvoke(DispatcherPriority.Normal, new Action(done.Set));
            done.Wait(5000);
            ui.InvokeShutdown();
            int uiThread = ui.Thread.ManagedThreadId;
            // All three notifications ran on the dispatcher thread, not on the test thread that
            // ticked.
            Assert.Equal(new[] { "a" + uiThread, "b" + uiThread, "a" + uiThread }, _log);
        }

        [Fact]
        public void TrayOffer_ShowsBothPricesAndThePaymentSenderPostsTheSessionWithItsParameters()
        {
            // The prices reply carries a full price and a discount price, which the view model
            // shows with a dollar sign.
            var pricesHandler = new ReplyingHandler(ReplyingHandler.Reply("{\"MegaPack\": 59.95, \"MegaPackDiscount\": 29.95}"));
            var paymentsHandler = new ReplyingHandler(ReplyingHandler.Reply("{}"));
            // The install date given to the builder appears in the posted body as year-month-day.
            var builder = new PaymentParametersBuilder(new CommonAnalyticsParameters { UserId = "u1", Country = "DE" }, new DateTime(2025, 3, 1));
            var sender = new WebPaymentAnalyticsSender(new CustomHttpClient(paymentsHandler), builder, new Production());
            var analytics = new RecordingAnalytics();
            var application = new DravotoApplication(AppType.DravotoVideoConverter, DateTime.Now, null, null, null);
            var prices = new MegaPackTwoPricesProvider(new FvcRemotePricesGetter(new Production(), new CustomHttpClient(pricesHandler)));
            var viewModel = new TrayPushOfferViewModel(new TrayMegaPackOfferModel(application, new RegistryHelper(), sender, prices, analytics, "C0UPON"), TimeSpan.FromSeconds(30));

            viewModel.Notify();
            Assert.True(viewModel.IsVisible);
            Assert.Equal("$59.95", viewModel.Price);
            Assert.Equal("$29.95", viewModel.DiscountPrice);
            Assert.Equal("Show", ((NotificationEvent)analytics.Events.Single()).Action);

            // The parameter is added after the sender was built and still shows up in the body, so
            // the builder's parameters are read when the session is sent.
            builder.SetAdditionalParameter("fvc_mega_pack_from", "tray");
            var session = Guid.NewGuid();
            sender.Send(session);
            // Send posts in the background. The test spins for up to 5 seconds until the handler
            // has recorded one body.
            SpinWait.SpinUntil(() => paymentsHandler.Bodies.Count == 1, 5000);
            string body = paymentsHandler.Bodies.Single();
            Assert.Contains("\"payment_session_id\":\"" + session + "\"", body);
            Assert.Contains("\"install_date\":\"2025-03-01\"", body);
            Assert.Contains("\"fvc_mega_pack_from\":\"tray\"", body);
        }
    }
}
