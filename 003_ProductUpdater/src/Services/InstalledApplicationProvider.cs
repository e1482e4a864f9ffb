using System;
using System.Collections.Generic;
using Common.Tools;
using Common.Tools.Web;
using Newtonsoft.Json.Linq;
using ProductUpdater.Model;
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The suite's applications installed for this user: an application is installed when its key
    /// HKCU\Software\Dravoto\{AppType} (another root in tests) holds a "Version" value;
    /// "InstallationTimestamp" (a date, invariant culture) tells when.
    /// For each one the update server answers {"Version": "x.y.z", "Url": "..."} at
    /// {server}/versions/{AppType}.json. Read once, on first use.
    /// </summary>
    public class InstalledApplicationProvider
    {
        private readonly IEnvironmentProvider _environment;
        private readonly IHttpClient _httpClient;
        private readonly string _rootPath;
        private List<DravotoApplication> _applications;

        public InstalledApplicationProvider(IEnvironmentProvider environment, IHttpClient httpClient, string rootPath = @"Software\Dravoto\")
        {
            _environment = environment;
            _httpClient = httpClient;
            _rootPath = rootPath;
        }

        public IEnumerable<DravotoApplication> InstalledApplications => _applications ?? (_applications = Load());

        private List<DravotoApplication> Load()
        {
            var applications = new List<DravotoApplication>();
            foreach (AppType appType in Enum.GetValues(typeof(AppType)))
            {
                using (IReadonlyRegistrySession session = new Regedit(Hive.HKCU, _rootPath + appType).OpenReadonlySession())
                {
                    if (!session.KeyExists("Version"))
                    {
                        continue;
                    }

                    Version version;
                    Version.TryParse(session.GetValue("Version", string.Empty), out version);
                    DateTime installationTimestamp = session.GetValue("InstallationTimestamp", DateTime.Now);

                    Version latestVersion = null;
                    string updateUrl = null;
                    try
                    {
                        JObject latest = JObject.Parse(_httpClient.GetStringAsync(GetVersionUrl(appType)).Result);
                        latestVersion = Version.Parse((string)latest["Version"]);
                        updateUrl = (string)latest["Url"];
                    }
                    catch (Exception)
                    {
                        // no update is offered for an application whose latest version is unknown
                    }

                    applications.Add(new DravotoApplication(appType, installationTimestamp, version, latestVersion, updateUrl));
                }
            }

            return applications;
        }

        private string GetVersionUrl(AppType appType)
        {
            string server = _environment.GetEnvironment() == ApplicationEnvironment.Staging
                ? "https://staging-update.vendor.example"
                : "https://update.vendor.example";
            return string.Format("{0}/versions/{1}.json", server, appType);
        }
    }
}
