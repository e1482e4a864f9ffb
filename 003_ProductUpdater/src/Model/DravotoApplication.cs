using System;

namespace ProductUpdater.Model
{
    /// <summary>
    /// An installed application of the suite, with the latest version the update server offers for it
    /// (null when the server could not be asked).
    /// </summary>
    public class DravotoApplication
    {
        public AppType AppType { get; }

        public DateTime InstallationTimestamp { get; }

        public Version Version { get; }

        public Version LatestVersion { get; }

        public string UpdateUrl { get; }

        public DravotoApplication(AppType appType, DateTime installationTimestamp, Version version, Version latestVersion, string updateUrl)
        {
            AppType = appType;
            InstallationTimestamp = installationTimestamp;
            Version = version;
            LatestVersion = latestVersion;
            UpdateUrl = updateUrl;
        }

        public bool IsUpdateAvailable => Version != null && LatestVersion != null && LatestVersion > Version;
    }
}
