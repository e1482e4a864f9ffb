/*
 * Tests start-up pieces: command-line argument parsing, feature toggles named on the command line,
 * configuration toggles, registry sessions, reading the environment from the registry, and
 * retrieving settings over HTTP, including the crash report sent when that retrieval fails. Each
 * test instance writes only under its own HKCU key path, and Dispose deletes that tree, so
 * registry values do not carry over between tests. HTTP traffic goes to the nested Handler, which
 * records each request's URL and body and answers every request with one fixed status and text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Tools;
using Common.Tools.Web;
using FmUpdater;
using Microsoft.Win32;
using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Tools;
using SharpRaven;
using Toggling;
using Xunit;

namespace ProductUpdater.Tests
{
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the GUID as 32 hex digits without hyphens, so each instance gets
        /// its own key name.
        /// </summary>
        private readonly string _keyPath = @"Software\DravotoTests" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // Passing false makes deletion quiet when the key was never created, as happens in
            // tests that do not touch the registry.
            Registry.CurrentUser.DeleteSubKeyTree(_keyPath, false);
        }

        [Fact]
        public void Parse_ReadsSlashArgumentsAfterTheProgramPath()
        {
            // The quoted first token is the program path and is not stored, and "stray" has no
            // slash, so only three names are expected. Quoting the whole
            // "/SpecificLocalizationFeature=fr FR" token keeps the space inside the value.
            Arguments arguments = Arguments.Parse(
                "\"C:\\Program Files\\PU.exe\" /FirstNotificationDelay=10 /UnsubscribeOfferDelay \"/SpecificLocalizationFeature=fr FR\" stray");

            Assert.Equal("10", arguments["FirstNotificationDelay"]);
            Assert.Equal("fr FR", arguments["SpecificLocalizationFeature"]);
            // a bare name has a null value, which App's check refuses as it refuses "abc"
            Assert.True(arguments.ArgumentDictionary.ContainsKey("UnsubscribeOfferDelay"));
            Assert.Null(arguments["UnsubscribeOfferDelay"]);
            Assert.Equal(3, arguments.ArgumentDictionary.Count);
        }

        [Fact]
        public void Features_AreOnWhenTheCommandLineNamesThem_AndOnlyThenThePeepholeWrites()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                // Both features are built from the same command line, so only the feature whose
                // name appears in it is expected to be on.
                IncompleteFeatures.Add(new SpecificCountryFeature("PU.exe /SpecificCountryFeature=de"));
                IncompleteFeatures.Add(new ProductUpdaterPeepholeFeature("PU.exe /SpecificCountryFeature=de"));
                Assert.True(IncompleteFeatures.IsEnabled<SpecificCountryFeature>());
                Assert.False(IncompleteFeatures.IsEnabled<ProductUpdaterPeepholeFeature>());

                // The console is redirected before the peephole writes so that its output can be
                // captured and checked after the finally block.
                Console.SetOut(output);
                var peephole = new Peephole(new FixedEnvironment());
                // This line is written while the peephole feature is off, and the test expects it
                // to be absent from the output.
                peephole.WriteLine("hidden line");
                // Adding a new peephole feature whose command line names it turns the feature on,
                // and the same peephole instance is then expected to write, so the check happens
                // at write time rather than when the peephole is built.
                IncompleteFeatures.Add(new ProductUpdaterPeepholeFeature("PU.exe /ProductUpdaterPeepholeFeature"));
                peephole.WriteLine(IncompleteFeatures.GetReport());
            }
            finally
            {
                Console.SetOut(console);
                // IncompleteFeatures is static, so the console is restored and an off peephole
                // feature is added here, keeping this state from leaking into other tests even if
                // an assertion throws.
                IncompleteFeatures.Add(new ProductUpdaterPeepholeFeature(""));
            }

            Assert.DoesNotContain("hidden line", output.ToString());
            // The report is expected to list each registered feature as "Name: on".
            Assert.Contains("ProductUpdaterPeepholeFeature: on", output.ToString());
            Assert.Contains("SpecificCountryFeature: on", output.ToString());
        }

        [Fact]
        public void Configuration_GivesTheValueOfTheLastToggleAddedOfThatType()
        {
            Configuration.Add(new GrowthTeamConfigToggle(true));
            // The explicit generic form of Add is used alongside the inferred form so that both
            // are covered.
            Configuration.Add<SendCrashesConfigToggle>(new SendCrashesConfigToggle(true));
            Configuration.Add(new FreeFvdConfigToggle(false));

            Assert.True(Configuration.IsEnabled<GrowthTeamConfigToggle>());
            Assert.True(Configuration.IsEnabled<SendCrashesConfigToggle>());
            Assert.False(Configuration.IsEnabled<FreeFvdConfigToggle>());

            // A second toggle of the same type replaces the earlier value, flipping GrowthTeam
            // from true to false.
            Configuration.Add(new GrowthTeamConfigToggle(false));
            Assert.False(Configuration.IsEnabled<GrowthTeamConfigToggle>());
        }

        [Fact]
        public void RegistrySessions_WriteAndReadValues_AndAMissingKeyReadsAsDefaults()
        {
            // No key exists yet under the fresh path, so the first session reads against a missing
            // key.
            var regedit = new Regedit(Hive.HKCU, _keyPath);
            using (IReadonlyRegistrySession session = regedit.OpenReadonlySession())
            {
                Assert.False(session.KeyExists("SiteUserId"));
                // With the key missing, GetValue falls back to the default passed in.
                Assert.Equal("none", session.GetValue("SiteUserId", "none"));
            }

            var time = new DateTime(2020, 5, 17, 13, 45, 10);
            using (IRegistrySession session = regedit.OpenSession())
            {
                session.SetValue("SiteUserId", "abc");
                // An int and a DateTime are stored. The reads below expect Count to come back as 3
                // or as "3" depending on the default's type, and the time to round-trip exactly to
                // the second.
                session.SetValue("Count", 3);
                session.SetValue("Time", time);
            }

            using (IReadonlyRegistrySession session = regedit.OpenReadonlySession())
            {
                Assert.True(session.KeyExists("SiteUserId"));
                Assert.Equal("abc", session.GetValue("SiteUserId", string.Empty));
                Assert.Equal(3, session.GetValue("Count", 0));
                Assert.Equal("3", session.GetValue("Count", string.Empty));
                Assert.Equal(time, session.GetValue("Time", DateTime.MinValue));
            }
        }

        [Theory]
        [InlineData("Staging", ApplicationEnvironment.Staging)]
        [InlineData("Production", ApplicationEnvironment.Production)]
        [InlineData(null, ApplicationEnvironment.Production)]
        public void EnvironmentProvider_IsStagingOnlyWhenTheRegistrySaysSo(string value, ApplicationEnvironment expected)
        {
            var regedit = new Regedit(Hive.HKCU, _keyPath);
            using (IRegistrySession session = regedit.OpenSession())
            {
                // For the null case nothing is written, and a missing Environment value is
                // expected to give Production.
                if (value != null)
                {
                    session.SetValue("Environment", value);
                }
            }

            Assert.Equal(expected, new EnvironmentProvider(regedit).GetEnvironment());
        }

        [Fact]
        public void Settings_AreReadFromTheRetrievedJson()
        {
            // The canned JSON sets one value per settings section. CycleIntervalInHours is 1.5 to
            // show that a fractional value is kept.
            var handler = new Handler(HttpStatusCode.OK,
                "{\"PushNotifications\":{\"IsEnabled\":true,\"RetryTimeoutInMinutes\":5,\"LongPollingTimeoutInMinutes\":7}," +
                "\"OfferOnUnsubscribeMaximumNumberOfDisplay\":2,\"FakeUpdateTray\":{\"FakeUpdateTrayTimeShownInSec\":12}," +
                "\"RealUpdateTray\":{\"CycleIntervalInHours\":1.5}}");
            // No crash client is passed because this path is expected to succeed.
            string json = new SettingsRetriever(null, new CustomHttpClient(handler)).GetSettings("https://settings.test/s.json");
            var settings = new Settings(json);

            Assert.Equal("https://settings.test/s.json", handler.Requests[0].Url);
            Assert.True(settings.PushNotifications.IsEnabled);
            Assert.Equal(5, settings.PushNotifications.RetryTimeoutInMinutes);
            Assert.Equal(7, settings.PushNotifications.LongPollingTimeoutInMinutes);
            Assert.Equal(2, settings.OfferOnUnsubscribeMaximumNumberOfDisplay);
            Assert.Equal(12, settings.FakeUpdateTray.FakeUpdateTrayTimeShownInSec);
            Assert.Equal(1.5, settings.RealUpdateTray.CycleIntervalInHours);
        }

        [Fact]
        public void SettingsFailure_IsReportedToTheCrashClient_AndGivesDefaults()
        {
            var sentry = new Handler(HttpStatusCode.OK, "{}");
            var ravenClient = new RavenClient("https://public@crash.test/8", sentry);
            ravenClient.Tags.Add("version", "1.2.3");
            // The hook changes each packet before sending: clearing ServerName keeps "server_name"
            // out of the JSON, and the user id is fixed so that it can be matched in the body.
            ravenClient.BeforeSend = requester =>
            {
                requester.Packet.ServerName = null;
                requester.Packet.User = new SharpRaven.Data.SentryUser("user-1");
                return requester;
            };

            // A 404 answer makes retrieval fail. The test expects an HttpRequestException in the
            // crash report and defaults in the settings built from the returned text.
            string json = new SettingsRetriever(ravenClient, new CustomHttpClient(new Handler(HttpStatusCode.NotFound, "")))
                .GetSettings("https://settings.test/s.json");
            var settings = new Settings(json);

            Assert.Null(settings.PushNotifications);
            // With nothing retrieved, PushNotifications stays null while the cycle interval
            // defaults to 24 hours.
            Assert.Equal(24, settings.RealUpdateTray.CycleIntervalInHours);
            Assert.Equal("https://crash.test/api/8/store/", sentry.Requests[0].Url);
            string report = sentry.Requests[0].Body;
            Assert.Contains("HttpRequestException", report);
            Assert.Contains("\"user\":{\"id\":\"user-1\"}", report);
            Assert.Contains("\"version\":\"1.2.3\"", report);
            Assert.DoesNotContain("server_name", report);
        }

        /// <summary>
        /// Always answers Production, so the Peephole built in the feature test does not depend on
        /// the registry.
        /// </summary>
        private class FixedEnvironment : IEnvironmentProvider
        {
            public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Production;
        }

        private class Handler : HttpMessageHandler
        {
            private readonly HttpStatusCode _status;
            private readonly string _answer;

            public Handler(HttpStatusCode status, string answer)
            {
                _status = status;
                _answer = answer;
            }

            public List<(string Url, string Body)> Requests { get; } = new List<(string Url, string Body)>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                // Requests without content, such as plain GETs, are recorded with a null body.
                string body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
                Requests.Add((request.RequestUri.ToString(), body));
                // Every request receives the same status and text, whatever its URL.
                return new HttpResponseMessage(_status) { Content = new StringContent(_answer) };
            }
        }
    }
}
