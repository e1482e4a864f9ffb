/*
 * Starts the updater process. On WPF startup it sets up crash reporting, then reads command-line
 * delays, feature flags, a user identity and remote settings, and builds the notification windows.
 * A GUID read from the machine registry, or generated, is the user identity. It is mapped to a
 * site user id for analytics, and it also tags crash reports, push subscriptions and the
 * unsubscribe offer. Each installed product gets a notification view and view model, and the video
 * converter also gets a tray offer; all of them go to one dispatcher, whose spacing is the
 * settings cycle divided among them. Order matters: features and toggles must be registered,
 * analytics built and settings loaded before the views and services that read them are created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using JetBrains.Annotations;
using System.Linq;
using System.Net;
using System.Net.Http;

using System.Reflection;
using System.Runtime.ExceptionServices;

using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Analytics;
using Analytics.Events.ProductUpdater;
using Analytics.Google;
using Analytics.RealtimeDiagnostics;
using Common.Extensions;
using Common.Tools;
using Common.Tools.Web;
using FmUpdater;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Services.NotificationDispatchers;
using ProductUpdater.Tools;
using ProductUpdater.ViewModels;

using PushNotificationsClient;
using Sentry = SharpRaven;
using Toggling;

namespace ProductUpdater
{
    public partial class App
    {
        /// <summary>
        /// Keeps a reference to every window created during setup. Entries are added both in the
        /// installed-application loop and by the tray setup.
        /// </summary>
        private readonly List<object> _views = new List<object>();
        private NotificationDispatcher _dispatcher;
        /// <summary>
        /// Set by InitializeAnalytics, which SetupProductUpdater calls before any view model, push
        /// manager or offer receives it.
        /// </summary>
        private IAnalytics _analytics;
        private Settings _settings;
        /// <summary>
        /// Caches the user GUID after the first GetUserId call. The registry is then read only
        /// once, and a generated fallback GUID stays the same for the whole process.
        /// </summary>
        private Guid? _userId;
        private StreamWriter _stdOutWriter;
        /// <summary>
        /// Static so the static unhandled-exception handler can reach it. It stays null when the
        /// client cannot be built, and every use goes through a null check.
        /// </summary>
        private static Sentry.RavenClient _ravenClient;

        /// <summary>
        /// Registers the four config toggles; this must run before IsInappropriateConfiguration
        /// queries them in the application loop.
        /// </summary>
        private static void InitializeConfigToggles()
        {
            Configuration.Add(new FreeFvdConfigToggle(false));
            Configuration.Add(new FreeFvdForWebDownloaderConfigToggle(false));
            Configuration.Add(new GrowthTeamConfigToggle(false));
            Configuration.Add(new SendCrashesConfigToggle(true));
        }

        /// <summary>
        /// Looks for the Release value under the .NET Framework 4 Full setup key in the 32-bit
        /// registry view. That value is written only by 4.5 and later, and a missing key yields
        /// false through the null-conditional.
        /// </summary>
        private static bool IsDotNet45OrHigherInstalled()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                .OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                return ndpKey?.GetValue("Release") != null;
            }
        }

        private static void InitializeIncompleteFeatures()
        {
            IncompleteFeatures.Add(new ProductUpdaterPeepholeFeature());
            IncompleteFeatures.Add(new SpecificCountryFeature());
            IncompleteFeatures.Add(new SpecificLocalizationFeature());
        }

        /// <summary>
        /// The Sentry client is created and the handler attached before setup, so exceptions that
        /// go unhandled in SetupProductUpdater can still be reported.
        /// </summary>
        public void App_OnStartup(object sender, StartupEventArgs args)
        {
            InitSentryClient();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            SetupProductUpdater();
        }

        /// <summary>
        /// Reports any unhandled exception to Sentry when the SendCrashes toggle is on. The
        /// attribute lets it also receive corrupted-state exceptions such as access violations. It
        /// only reports and does not keep the process from terminating.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception exception = args.ExceptionObject as Exception;
            if (Configuration.IsEnabled<SendCrashesConfigToggle>())
            {
                _ravenClient?.Capture(new Sentry.Data.SentryEvent(exception));
            }
        }

        private void SetupProductUpdater()
        {
            // The assignment replaces the process-wide protocol set, so outgoing HTTPS then uses
            // TLS 1.2 alone; without 4.5 the default set is kept.
            if (IsDotNet45OrHigherInstalled())
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            // Tls12 used for accept importantly https connections

            InitializeIncompleteFeatures();
            // Feature flags come first, then toggles: the peephole report, the culture switch, the
            // country choice and the installed-application filter below all read them.
            InitializeConfigToggles();

            // One handle on the current user's registry key backs both the environment lookup and
            // the cached site user id.
            IRegedit regeditCurrentUser = new Regedit(Hive.HKCU, @"SOFTWARE\Dravoto");
            IEnvironmentProvider environment = new EnvironmentProvider(regeditCurrentUser);

            List<INotifier> viewModels = new List<INotifier>();

            // Both delays default to five minutes; command-line values replace them and are given
            // in whole seconds.
            const string DelayParameter = "FirstNotificationDelay";
            TimeSpan firstNotificationDelay =TimeSpan.FromMinutes(5);
            TimeSpan unsubscribeOfferDelay = TimeSpan.FromMinutes(5);

            var httpClient = new CustomHttpClient();

            Arguments arguments = Arguments.Parse(Environment.CommandLine);

            // A value that is present but null or not an integer prints a message, shuts the app
            // down with exit code 1 and returns, so nothing else is set up. For example, a value
            // of 90 gives a first delay of 1.5 minutes.
            if (arguments.ArgumentDictionary.ContainsKey(DelayParameter))
            {
                object rawFirstNotificationDelayInSeconds = arguments[DelayParameter];
                int firstNotificationDelayInSeconds;
                if (rawFirstNotificationDelayInSeconds == null ||
                     !int.TryParse(rawFirstNotificationDelayInSeconds.ToString(), out firstNotificationDelayInSeconds))
                {
                    Console.WriteLine(string.Format("invalid {0} value: {1}", DelayParameter, rawFirstNotificationDelayInSeconds));
                    Current.Shutdown(1);
                    return;
                }

                firstNotificationDelay = TimeSpan.FromSeconds(firstNotificationDelayInSeconds);
            }

            // Same parsing rule as the first-notification delay, under the UnsubscribeOfferDelay
            // key.
            if (arguments.ArgumentDictionary.ContainsKey("UnsubscribeOfferDelay"))
            {
                object rawUnsubscribeOfferDelayInSeconds = arguments["UnsubscribeOfferDelay"];
                int unsubscribeOfferDelayInSeconds;
                if (rawUnsubscribeOfferDelayInSeconds == null ||
                     !int.TryParse(rawUnsubscribeOfferDelayInSeconds.ToString(), out unsubscribeOfferDelayInSeconds))
                {
                    Console.WriteLine(string.Format("invalid UnsubscribeOfferDelay value: {0}", rawUnsubscribeOfferDelayInSeconds));
                    Current.Shutdown(1);
                    return;
                }

                unsubscribeOfferDelay = TimeSpan.FromSeconds(unsubscribeOfferDelayInSeconds);
            }

            // The peephole collects diagnostic lines throughout setup and is passed on to most of
            // the services built here.
            Peephole peep = new Peephole(environment);
            peep.WriteLine(IncompleteFeatures.GetReport());
            peep.WriteLine(string.Format("{0} environment used!", environment.GetEnvironment()));

            // Forces the UI culture of the dispatcher thread and of the current thread from the
            // SpecificLocalizationFeature argument, before any view is created below.
            if (IncompleteFeatures.IsEnabled<SpecificLocalizationFeature>())
            {
                string localeString = Arguments.Parse(Environment.CommandLine).ArgumentDictionary["SpecificLocalizationFeature"].ToString();
                Application.Current.Dispatcher.Thread.CurrentUICulture = new System.Globalization.CultureInfo(localeString);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(localeString);
            }

            // The GUID string in D format (hyphenated, no braces) is the fallback. GetSiteUserId
            // returns either the mapped site id or this same string, and that result becomes the
            // Google Analytics client id.
            Guid userId = GetUserId();
            string siteUserId = userId.ToString("D");
            string googleAnalyticsClientId = GetSiteUserId(siteUserId, environment, regeditCurrentUser, peep);

            // Must come before the application loop, since each view model receives _analytics.
            InitializeAnalytics(googleAnalyticsClientId, siteUserId, environment);

            InstalledApplicationProvider applicationProvider = new InstalledApplicationProvider(environment, httpClient);
            // Remote settings are fetched for this updater version, and their property tree is
            // written to the peephole.
            _settings = new Settings(GetSettingsJson());
            ShowState(peep, _settings, "");

            // One notification window and view model are created per installed application, unless
            // a config toggle excludes that application type.
            foreach (DravotoApplication application in applicationProvider.InstalledApplications)
            {
                if (IsInappropriateConfiguration(application.AppType)) continue;

                 ProductUpdateViewModel viewModel = new ProductUpdateViewModel(application, _analytics, _settings);
                 ProductUpdateView view = new ProductUpdateView { DataContext = viewModel};
                _views.Add(view);
                viewModels.Add(viewModel);
            peep.WriteLine(string.Format("Add notification window for {0}", application.AppType));
            }
            peep.WriteLine(string.Empty);

            // используем MEGA вместо Super для отображения в трее
            DravotoApplication dravotoVideoConverter = applicationProvider.InstalledApplications
                .FirstOrDefault(app=> app.AppType == AppType.DravotoVideoConverter);

            // The tray offer is added to viewModels here, before the count is taken for the delay
            // calculation, so it gets its own slot in the cycle.
            if (dravotoVideoConverter != null)
            {
                SetupTrayPushNotificationsForFvc(dravotoVideoConverter, viewModels, userId, this._analytics, this._settings, _views, environment, httpClient);
            }

            // Spreads the settings cycle evenly over all notifiers; see
            // CalculateDelayBetweenNotifications for a worked example.
            TimeSpan delayBetweenNotifications = CalculateDelayBetweenNotifications(viewModels.Count, _settings);
            peep.WriteLine(string.Format("Delay between notifications: {0}", delayBetweenNotifications));
            peep.WriteLine(string.Format("First notification delay: {0}", firstNotificationDelay));

            peep.WriteLine(string.Empty);

            // Push notifications run on a background task only when settings enable them, and a
            // missing PushNotifications section counts as disabled. A fault in the task is only
            // written to the peephole and does not stop setup.
            if (_settings.PushNotifications?.IsEnabled ?? false)
            {
                Task.Factory.StartNew(() =>
                {
                    // The Staging environment uses the staging notification service; every other
                    // environment uses production.
                    string nsApiBaseUri = environment.GetEnvironment() == ApplicationEnvironment.Staging
                        ? "https://staging-ns.vendor.example"
                        : "https://ns.vendor.example";

                    // The region comes from the SpecificCountryFeature argument when that feature
                    // is on, otherwise from the GeoIP country in lower case.
                    string siteRegion = IncompleteFeatures.IsEnabled<SpecificCountryFeature>()
                        ? Arguments.Parse(Environment.CommandLine).ArgumentDictionary["SpecificCountryFeature"].ToString()
                        : GeoIpDataGetter.Instance.CurrentCountry.ToLower();

                    // The subscription takes its retry and long-polling timeouts from settings,
                    // falling back to 30 and 35 minutes when no value comes through.
                    PushNotificationManager pushNotificationManager =
                        new PushNotificationManager(
                            new PushNotificationSubscription(
                                    nsApiBaseUri,
                                    siteRegion,
                                    userId.ToString(),
                                    new HttpClientFactory()) {
                                
                                RetryTimeout = TimeSpan.FromMinutes(_settings.PushNotifications?.RetryTimeoutInMinutes ?? 30),
                                LongPollingConnectionTimeout = TimeSpan.FromMinutes(_settings.PushNotifications?.LongPollingTimeoutInMinutes ?? 35)
                            },
                            this._analytics,
                            peep);

                    pushNotificationManager.Subscribe();
                }).ContinueWith(task => peep.WriteLine(task.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
            }

            // The provider receives the settings, every notifier collected above including the
            // tray offer, and the computed spacing, with the current-time provider as its clock.
            INotifierProvider provider = new NotifierProvider(_settings, viewModels, delayBetweenNotifications, new CurrentTimeProvider());

            // Composite detector over both products' activation registry values; the subscriptions
            // state loader receives it.
            IProductActivationDetector detector = CreateProductActivationDetector(peep);

            // Uses its own HTTP client with a 30 second timeout, separate from the one shared by
            // the installed-application provider and tray setup.
            PeriodicSubscriptionsStateLoader periodicSubscriptionsStateLoader = new PeriodicSubscriptionsStateLoader(
                                                                                   new CustomHttpClient{ Timeout = TimeSpan.FromSeconds(30)},
                                                                                   new SchedulerFactory(),
                                                                                   userId,
                                                                                   unsubscribeOfferDelay,
                                                                                   environment,
                                                                                   detector,
                                                                                   peep);

            _dispatcher = new NotificationDispatcher(
                                Dispatcher,
                                provider,
                                firstNotificationDelay,
                                delayBetweenNotifications,
                                _settings,
                                periodicSubscriptionsStateLoader,
                                peep);

            // Starts the dispatcher only after all notifiers, including the tray offer, are in the
            // provider.
            _dispatcher.Dispatch();

            CommonAnalyticsParameters commonParameters = new CommonAnalyticsParameters
            {
                UserId = userId.ToString("D"),
                Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                ShortAppName = "Push Offer",
                Country = GeoIpDataGetter.Instance.CurrentCountry
            };
            
            // The first installed converter or downloader supplies the installation date for
            // payment analytics; with neither installed, the current time is used.
            DravotoApplication targetApp = applicationProvider.InstalledApplications
                .FirstOrDefault(app =>
                {
                    AppType[] applicationsWithSubscriptions =
                    {
                        AppType.DravotoVideoConverter,
                        AppType.DravotoVideoDownloader
                    };

                    return applicationsWithSubscriptions.Contains(app.AppType);
                });

            DateTime installationDate = targetApp?.InstallationTimestamp ?? DateTime.Now;

            // Unlike the tray offer, which truncates the timestamp to its date, this builder gets
            // the full installation timestamp.
            PaymentParametersBuilder paymentParametersBuilder = new PaymentParametersBuilder(commonParameters, installationDate);

            Kiosk kiosk = new Kiosk(new WebPaymentAnalyticsSender(new CustomHttpClient(),
                    paymentParametersBuilder,
                    environment),
                    environment,
                    GeoIpDataGetter.Instance);

            // The display counter and the last-display time share the top-level key.
            Regedit dravotoRegistryKeyManager = new Regedit(Hive.HKCU, @"Software\Dravoto\");
            DisplayNumberCounter displayNumberCounter = new DisplayNumberCounter(dravotoRegistryKeyManager);

            LastDisplayTimeInfoProvider lastDisplayTimeInfoProvider = new LastDisplayTimeInfoProvider(dravotoRegistryKeyManager);

            // Key activation times are read per product from each product's own subkey, then
            // combined into one provider.
            LastKeyActivationInfoProvider lastFvcKeyActivationTimeProvider = new LastKeyActivationInfoProvider(new Regedit(Hive.HKCU, @"Software\Dravoto\DravotoVideoConverter"));
            LastKeyActivationInfoProvider lastFvdKeyActivationTimeProvider = new LastKeyActivationInfoProvider(new Regedit(Hive.HKCU, @"Software\Dravoto\DravotoVideoDownloader"));
            AggregatedLastKeyActivationInfoProvider aggregatedLastKeyActivationInfoProvider =
                new AggregatedLastKeyActivationInfoProvider(new [] { lastFvcKeyActivationTimeProvider, lastFvdKeyActivationTimeProvider });

            // The offer's maximum number of displays comes from settings. The same unsubscribe
            // delay given to the state loader is passed here too.
            var unsubscribeOffer = new UnsubscribeOffer(new UnsubscribeOfferViewFactory(),
                                                          periodicSubscriptionsStateLoader,
                                                          new OfferCurrencyProvider(GeoIpDataGetter.Instance.CurrentCountry),
                                                          kiosk,
                                                          _analytics,
                                                          new ThreadDispatcher(Current.Dispatcher),
                                                          displayNumberCounter,
                                                          _settings.OfferOnUnsubscribeMaximumNumberOfDisplay,
                                                          lastDisplayTimeInfoProvider,
                                                          aggregatedLastKeyActivationInfoProvider,
                                                          new Sleeper(),
                                                          unsubscribeOfferDelay,
                                                          peep);

            // Runs last, after the dispatcher has started.
            unsubscribeOffer.Run();
        }

        /// <summary>
        /// Tries up to tryCount GET requests, each with a new HttpClient and blocking on the
        /// result, so a network error arrives as an AggregateException. It returns the siteUserId
        /// field of the JSON reply. A failure is printed to the console and followed by a sleep of
        /// timeSpan, even after the last attempt, and then the last exception is thrown. With 3
        /// tries and 3 seconds that is up to 9 seconds of sleeping. With tryCount zero no request
        /// is made and a plain exception is thrown.
        /// </summary>
        private string MakeSiteIdRequests(string url, int tryCount, TimeSpan timeSpan)
        {
            Exception lastException = null;
            for (int attempt = 0; attempt < tryCount; attempt++)
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        dynamic resData = JObject.Parse(client.GetStringAsync(url).Result);

                        return resData.siteUserId;
                    }
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    Console.WriteLine(ex);
                    Thread.Sleep(timeSpan);
                }
            }

            throw lastException?? new Exception("Should never get here");
        }

        /// <summary>
        /// Returns the site user id, preferring the value cached in the current-user registry key.
        /// Otherwise it asks the users backend for the current environment, stores the answer in
        /// the registry so later runs skip the request, and sends SiteIdMappedEvent(true). Any
        /// exception on this path, from the registry or after three failed requests, sends
        /// SiteIdMappedEvent(false) and returns the GUID string passed in.
        /// </summary>
        private string GetSiteUserId([NotNull] string userId, IEnvironmentProvider environmentProvider, IRegedit regeditCurrentUser, IPeephole peephole)
        {
            // A separate sender whose client id is the GUID string, used only to report the
            // mapping outcome.
            GoogleAnalyticsSender googleAnalyticsSender = new GoogleAnalyticsSender(new HttpClient(), userId);

            try
            {
                using (IRegistrySession session = regeditCurrentUser.OpenSession())
                {
                    peephole.WriteLine("Trying to get SiteUserId from registry");
                    string siteUserId;
                    if (session.KeyExists("SiteUserId"))
                    {
                        // Read with an empty-string default and returned as is.
                        siteUserId = session.GetValue("SiteUserId", string.Empty);
                        peephole.WriteLine(string.Format("Success. SiteUserId: {0}", siteUserId));
                        return siteUserId;
                    }

                    // Only Production uses the production endpoint; every other environment,
                    // Staging included, uses the staging endpoint.
                    string siteIdUrl = environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                        ? $"https://users.vendor.example/api/v1.0/{userId}/SiteUserId"
                        : $"https://staging-users.vendor.example/api/v1.0/{userId}/SiteUserId";

                    peephole.WriteLine("Trying to get SiteUserId from backend.");
                    siteUserId = this.MakeSiteIdRequests(siteIdUrl, 3, TimeSpan.FromSeconds(3));
                    session.SetValue("SiteUserId", siteUserId);

                    peephole.WriteLine(string.Format("Success. SiteUserId: {0}", siteUserId));
                    googleAnalyticsSender.Send(new SiteIdMappedEvent(true));

                    return siteUserId;
                }
            }
            catch (Exception)
            {
                googleAnalyticsSender.Send(new SiteIdMappedEvent(false));

                peephole.WriteLine($"Fail. Use GUID from HKLM instead: {userId}");
                return userId;
            }
        }

        /// <summary>
        /// Builds one detector over both products. The converter detector checks the listed pack
        /// activation values under its registry key, and the downloader detector is given its own
        /// key.
        /// </summary>
        private static ProductActivationDetectorComposition CreateProductActivationDetector(IPeephole peephole)
        {
            string[] activationStatusValuesNames =
            {
                "GoldPackActivated",
                "SubtitlesPackActivated",
                "SuperSalePackActivated",
                "RemoveBrandingPackActivated",
                "SuperSpeedPackActivated",
                "WebPackActivated",
            };

            FvcProductActivationDetector fvcDetector = new FvcProductActivationDetector(new Regedit(Hive.HKCU, @"SOFTWARE\Dravoto\DravotoVideoConverter"), activationStatusValuesNames, peephole);
            FvdProductActivationDetector fvdDetector = new FvdProductActivationDetector(new Regedit(Hive.HKCU, @"SOFTWARE\Dravoto\DravotoVideoDownloader"), peephole);

            return new ProductActivationDetectorComposition(new IProductActivationDetector[] {fvcDetector, fvdDetector});
        }

        /// <summary>
        /// Creates the Sentry client and swallows any failure, so startup continues without crash
        /// reporting. Each report is tagged with the updater version, user GUID, OS version,
        /// bitness and installed UI language. BeforeSend clears the server name and sets the user
        /// to the GUID, and the release is the three-part version.
        /// </summary>
        private void InitSentryClient()
        {
            try
            {
                _ravenClient = new Sentry.RavenClient("https://SENTRY_PUBLIC_KEY@sentry.vendor.example/8");
            }
            catch
            {
                //intentionally left blank
            }
            _ravenClient?.Tags.Add("version", GetProductUpdaterVersionString());
            // This first GetUserId call also fills the _userId cache used later in setup.
            _ravenClient?.Tags.Add("user_id", GetUserId().ToString());
            _ravenClient?.Tags.Add("os", Environment.OSVersion.ToString());
            _ravenClient?.Tags.Add("is_64bit_os", Environment.Is64BitOperatingSystem.ToString());
            _ravenClient?.Tags.Add("os_language", System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName);
            if (_ravenClient != null)
            {
                _ravenClient.BeforeSend = requester =>
                {
                    requester.Packet.ServerName = null;
                    requester.Packet.User = new Sentry.Data.SentryUser(GetUserId().ToString());
                    return requester;
                };
                _ravenClient.Release = GetProductUpdaterVersionString();
            }
        }

        /// <summary>
        /// Returns true for application types to leave out: the downloader when either free-FVD
        /// toggle is on, and the converter when the growth-team toggle is on. Every other type is
        /// kept.
        /// </summary>
        private bool IsInappropriateConfiguration(AppType applicationAppType)
        {
            bool isRemoveFvdCTAConfigEnabled =
                Configuration.IsEnabled<FreeFvdConfigToggle>() ||
                Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>();

            if (applicationAppType == AppType.DravotoVideoDownloader && isRemoveFvdCTAConfigEnabled)
            {
                return true;
            }

            if (applicationAppType == AppType.DravotoVideoConverter &&
                Configuration.IsEnabled<GrowthTeamConfigToggle>())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the tray offer for the video converter and appends its view and view model to the
        /// caller's lists, which SetupProductUpdater passes as _views and its notifier list.
        /// Payment analytics use the converter's installation date truncated to midnight, and
        /// prices come from the remote price getter.
        /// </summary>
        private void SetupTrayPushNotificationsForFvc(
                                                   [NotNull] DravotoApplication fvcApp,
                                                   [NotNull] IList<INotifier> viewModels,
                                                   Guid userId,
                                                   [NotNull] IAnalytics analytics,
                                                   [NotNull] Settings settings,
                                                   [NotNull] IList<object> views,
                                                   [NotNull] IEnvironmentProvider environmentProvider,
                                                   [NotNull] IHttpClient httpClient)
        {
            ICommonAnalyticsParameters analyticsParameters = new CommonAnalyticsParameters()
            {
                UserId = userId.ToString("D"),
                Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                ShortAppName = "Push Offer",
                Country = GeoIpDataGetter.Instance.CurrentCountry
            };

            PaymentParametersBuilder parametersBuilder =
                new PaymentParametersBuilder(analyticsParameters, fvcApp.InstallationTimestamp.Date);

            var webPaymentAnalyticsSender = new WebPaymentAnalyticsSender(httpClient, parametersBuilder, environmentProvider);
            FvcRemotePricesGetter fvcRemotePricesGetter = new FvcRemotePricesGetter(environmentProvider);
            MegaPackTwoPricesProvider twoPricesProvider = new MegaPackTwoPricesProvider(fvcRemotePricesGetter);

            // Tray display time comes from the FakeUpdateTray settings, in seconds.
            TrayPushOfferViewModel trayViewModel = new TrayPushOfferViewModel(new TrayMegaPackOfferModel(fvcApp, new RegistryHelper(), webPaymentAnalyticsSender, twoPricesProvider, analytics, "FR5EEMA0KE"),
                TimeSpan.FromSeconds(settings.FakeUpdateTray.FakeUpdateTrayTimeShownInSec));

            TrayPushOfferView trayView = new TrayPushOfferView { DataContext = trayViewModel };
            views.Add(trayView);
            viewModels.Add(trayViewModel);
        }

        /// <summary>
        /// Combines into _analytics a Google Analytics sender keyed by the site user id and a
        /// realtime sender keyed by the GUID string and country. Both senders share one HttpClient.
        /// </summary>
        private void InitializeAnalytics(
                                      [NotNull] string googleAnalyticsClientId,
                                      [NotNull] string userId,
                                      [NotNull] IEnvironmentProvider environmentProvider)
        {
            // Same country rule as the push region: forced by the SpecificCountryFeature argument,
            // otherwise the GeoIP country in lower case.
            string country = IncompleteFeatures.IsEnabled<SpecificCountryFeature>()
                    ? Arguments.Parse(Environment.CommandLine).ArgumentDictionary["SpecificCountryFeature"].ToString()
                    : GeoIpDataGetter.Instance.CurrentCountry.ToLower();

            HttpClient httpClient = new HttpClient();
            GoogleAnalyticsSender googleAnalyticsSender = new GoogleAnalyticsSender(httpClient, googleAnalyticsClientId);
            RealtimeEventsSender realtimeSender = new RealtimeEventsSender(httpClient, country, userId, environmentProvider);

            List<IAnalyticsSender> senders = new List<IAnalyticsSender>
                                                 {
                                                     googleAnalyticsSender,
                                                     realtimeSender
                                                 };

            _analytics = new Analytics.Analytics(false, senders);
        }

        /// <summary>
        /// Reads the GUID value from the machine-wide key, falls back to a freshly generated GUID
        /// when the value is absent, and caches the result in _userId.
        /// </summary>
        private Guid GetUserId()
        {
            if (_userId.HasValue)
            {
                return _userId.Value;
            }
            Regedit regedit = new Regedit(Hive.HKLM, @"Software\Dravoto");
            Guid userId;

            using (IReadonlyRegistrySession session = regedit.OpenReadonlySession())
            {
                Guid.TryParse(session.GetValue("GUID", Guid.NewGuid().ToString()), out userId);
            }
            _userId = userId;
            return userId;
        }

        /// <summary>
        /// Divides one settings cycle, plus one tick, by the number of notifiers, using integer
        /// tick division. For example, a 24-hour cycle with 3 notifiers gives 864,000,000,001 / 3 =
        /// 288,000,000,000 ticks, exactly 8 hours. Zero notifiers are treated as one, so the delay
        /// is the whole cycle plus a tick.
        /// </summary>
        private static TimeSpan CalculateDelayBetweenNotifications(int notifiersCount, [NotNull] Settings settings)
        {
            TimeSpan cycleDuration = TimeSpan.FromHours(settings.RealUpdateTray.CycleIntervalInHours).Add(TimeSpan.FromTicks(1));
            return TimeSpan.FromTicks(cycleDuration.Ticks/Math.Max(notifiersCount, 1));
        }

        /// <summary>
        /// Passes the Sentry client to the retriever, so it must run after InitSentryClient; the
        /// URL carries the updater version.
        /// </summary>
        private string GetSettingsJson()
        {
            SettingsRetriever settingsRetriever = new SettingsRetriever(_ravenClient);
            return settingsRetriever.GetSettings(GetSettingsUrl());
        }

        private static string RemoteSettingsUrlTemplate => "https://update.vendor.example/settings/updater_settings.{0}.json";

        private string GetSettingsUrl()
        {
            return string.Format(RemoteSettingsUrlTemplate, GetProductUpdaterVersionString());
        }

        private static string GetProductUpdaterVersionString()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString(3);
        }

        /// <summary>
        /// Writes every public property of target to the peephole, one per line. A non-null
        /// class-typed value prints its name with a colon and is recursed into with one more tab.
        /// Anything else prints as name:value; for example, IsEnabled inside PushNotifications
        /// prints a tab and then IsEnabled:True.
        /// </summary>
        private void ShowState(Peephole peephole, object target, string prefix)
        {
            prefix = prefix ?? "";
            target.GetType().GetProperties().ForEach(t =>
            {
                var v = t.GetValue(target, null);
                if (v != null && v.GetType().IsClass)
                {
                    peephole.WriteLine($"{prefix}{t.Name}:");
                    ShowState(peephole, v, $"{prefix}\t");
                }
                else
                {
                    peephole.WriteLine($"{prefix}{t.Name}:{v}");
                }
            });
        }
    }
}
