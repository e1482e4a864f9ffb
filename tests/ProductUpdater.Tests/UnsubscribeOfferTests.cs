/*
 * Tests the unsubscribe offer: a loader that fetches the subscriptions state over HTTP on a
 * scheduler, the display rules the offer reads from the registry, and the product activation
 * detectors. The test class passes itself in as view factory, view, dispatcher and sleeper, so
 * showing the offer only counts, dispatched actions run at once, and sleeps are recorded instead
 * of waited. LoadedLoader starts a loader and runs its scheduled action by hand, so the state is
 * loaded before anything reads it. All registry data lives under a per-instance root that Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Tools;
using Common.Tools.Web;
using Microsoft.Win32;
using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Tools;
using ProductUpdater.ViewModels;
using Xunit;

namespace ProductUpdater.Tests
{
    public class UnsubscribeOfferTests : IDisposable, IUnsubscribeOfferViewFactory, IUnsubscribeOfferView, IThreadDispatcher, ISleeper
    {
        private readonly string _root = @"Software\DravotoTests" + Guid.NewGuid().ToString("N");
        private readonly FakeSchedulerFactory _schedulers = new FakeSchedulerFactory();
        private readonly FixedDetector _detector = new FixedDetector { Activated = true };
        private readonly RecordingAnalytics _analytics = new RecordingAnalytics();
        private readonly List<TimeSpan> _sleeps = new List<TimeSpan>();
        /// <summary>
        /// Counts calls to Show, which is how the tests see whether the offer was displayed.
        /// </summary>
        private int _shown;

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_root, false);
        }

        IUnsubscribeOfferView IUnsubscribeOfferViewFactory.Create(UnsubscribeOfferViewModel viewModel) => this;

        void IUnsubscribeOfferView.Show() => _shown++;

        /// <summary>
        /// Runs the action immediately on the calling thread, so its effects are visible as soon as
        /// the call returns.
        /// </summary>
        void IThreadDispatcher.BeginInvoke(Action action) => action();

        /// <summary>
        /// Records the requested delay and returns without blocking. The first test expects exactly
        /// the 3 minutes passed to Offer.
        /// </summary>
        void ISleeper.Sleep(TimeSpan time) => _sleeps.Add(time);

        private PeriodicSubscriptionsStateLoader LoadedLoader(Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> reply)
        {
            var loader = new PeriodicSubscriptionsStateLoader(new CustomHttpClient(new ReplyingHandler(reply)), _schedulers,
                Guid.Empty, TimeSpan.FromMinutes(5), new Production(), _detector, new ConsolePeephole());
            loader.Start();
            // Start only schedules work on the fake scheduler; invoking the most recently
            // scheduled action performs the load synchronously.
            _schedulers.Scheduled.Last().Item1();
            return loader;
        }

        private UnsubscribeOffer Offer(PeriodicSubscriptionsStateLoader loader, int maximumNumberOfDisplay = 2)
        {
            var regedit = new Regedit(Hive.HKCU, _root);
            // The display counter and last display time share the root key. Key activation times
            // are read from the \Fvc and \Fvd subkeys through the aggregated provider.
            return new UnsubscribeOffer(this, loader, new OfferCurrencyProvider("DE"), new Kiosk(null, new Production(), GeoIpDataGetter.Instance),
                _analytics, this, new DisplayNumberCounter(regedit), maximumNumberOfDisplay, new LastDisplayTimeInfoProvider(regedit),
                new AggregatedLastKeyActivationInfoProvider(new[] { new LastKeyActivationInfoProvider(new Regedit(Hive.HKCU, _root + @"\Fvc")),
                    new LastKeyActivationInfoProvider(new Regedit(Hive.HKCU, _root + @"\Fvd")) }),
                this, TimeSpan.FromMinutes(3), new ConsolePeephole());
        }

        [Fact]
        public async Task Run_AfterTheDelayShowsTheOfferOnceToACancelledSubscriberAndCountsIt()
        {
            PeriodicSubscriptionsStateLoader loader = LoadedLoader(ReplyingHandler.Reply("[{\"Status\": \"Cancelled\"}]"));

            await Offer(loader).Run();
            _schedulers.Scheduled.Last().Item1();

            Assert.Equal(new[] { TimeSpan.FromMinutes(3) }, _sleeps);
            Assert.Equal(1, _shown);
            // A new Regedit over the same root still reads 1, so the count is expected to be
            // persisted in the registry.
            Assert.Equal(1, new DisplayNumberCounter(new Regedit(Hive.HKCU, _root)).Count);
            Assert.True(DateTime.Now - new LastDisplayTimeInfoProvider(new Regedit(Hive.HKCU, _root)).LastDisplayTime < TimeSpan.FromMinutes(1));
            Assert.Equal(Monetization.Payments.Currency.EUR, new OfferCurrencyProvider("DE").GetCurrency());
        }

        [Theory]
        [InlineData("[{\"Status\": \"Cancelled\"}, {\"Status\": \"Active\"}]", true, SubscriptionsState.Active)]
        [InlineData("[{\"Status\": \"Cancelled\"}]", true, SubscriptionsState.Cancelled)]
        [InlineData("[]", true, SubscriptionsState.None)]
        [InlineData("[{\"Status\": \"Cancelled\"}]", false, SubscriptionsState.None)]
        [InlineData("not json", true, SubscriptionsState.Unknown)]
        public void Loader_TellsTheSubscriptionsStateOfAnActivatedUser(string answer, bool activated, SubscriptionsState expected)
        {
            // The expected rows: any Active entry wins over Cancelled, an empty list gives None, a
            // user who is not activated gets None whatever the answer, and text that is not JSON
            // gives Unknown.
            _detector.Activated = activated;
            Assert.Equal(expected, LoadedLoader(ReplyingHandler.Reply(answer)).State);
        }

        [Theory]
        [InlineData(0, null, 10, true)]     // never shown: a key activated before does not matter
        [InlineData(1, 60, 90, true)]       // no key activated since the last display
        [InlineData(1, 60, 30, false)]      // a key activated since the last display
        [InlineData(2, 60, null, false)]    // shown the maximum number of times
        public async Task Run_ShowsTheOfferByTheDisplayRules(int displayNumber, int? lastDisplayMinutesAgo, int? keyActivationMinutesAgo, bool expected)
        {
            // Values are written straight through RegistryKey under the names the counter and
            // last-display provider are expected to read. The time is formatted in the invariant
            // culture.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_root))
            {
                key.SetValue("UnsubscribeOfferDisplayNumber", displayNumber);
                if (lastDisplayMinutesAgo.HasValue)
                    key.SetValue("UnsubscribeOfferLastDisplayTime", DateTime.Now.AddMinutes(-lastDisplayMinutesAgo.Value).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            // Activation time goes only under \Fvd. For example, with the display 60 minutes ago,
            // an activation 90 minutes ago came earlier and the offer shows, while one 30 minutes
            // ago came later and blocks it.
            using (IRegistrySession session = new Regedit(Hive.HKCU, _root + @"\Fvd").OpenSession())
                if (keyActivationMinutesAgo.HasValue)
                    session.SetValue("LastKeyActivationTime", DateTime.Now.AddMinutes(-keyActivationMinutesAgo.Value));

            await Offer(LoadedLoader(ReplyingHandler.Reply("[{\"Status\": \"Cancelled\"}]"))).Run();

            Assert.Equal(expected ? 1 : 0, _shown);
        }

        [Fact]
        public void Detectors_FindAConverterFlagOrADownloaderKeyInTheRegistry()
        {
            // The converter detector checks only the two listed names. The test expects 0 and
            // "False" to count as not activated and 1 to count as activated.
            var fvc = new FvcProductActivationDetector(new Regedit(Hive.HKCU, _root + @"\Fvc"), new[] { "GoldPackActivated", "WebPackActivated" }, new ConsolePeephole());
            var fvd = new FvdProductActivationDetector(new Regedit(Hive.HKCU, _root + @"\Fvd"), new ConsolePeephole());
            var both = new ProductActivationDetectorComposition(new IProductActivationDetector[] { fvc, fvd });
            Assert.False(both.IsActivated());

            using (IRegistrySession session = new Regedit(Hive.HKCU, _root + @"\Fvc").OpenSession())
            {
                session.SetValue("GoldPackActivated", 0);
                session.SetValue("WebPackActivated", "False");
            }
            Assert.False(fvc.IsActivated());
            using (IRegistrySession session = new Regedit(Hive.HKCU, _root + @"\Fvc").OpenSession())
                session.SetValue("WebPackActivated", 1);
            Assert.True(fvc.IsActivated());

            using (IRegistrySession session = new Regedit(Hive.HKCU, _root + @"\Fvd").OpenSession())
                session.SetValue("LicenseKey", "ABCD-1234");
            Assert.True(fvd.IsActivated());
            Assert.True(both.IsActivated());
        }
    }
}
