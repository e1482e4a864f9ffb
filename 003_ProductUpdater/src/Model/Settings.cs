using Newtonsoft.Json;

namespace ProductUpdater.Model
{
    /// <summary>
    /// The updater's remote settings, read from JSON of this shape (absent parts keep their defaults;
    /// PushNotifications absent means off):
    /// <code>{"PushNotifications": {"IsEnabled": true, "RetryTimeoutInMinutes": 30, "LongPollingTimeoutInMinutes": 35},
    ///  "OfferOnUnsubscribeMaximumNumberOfDisplay": 3, "FakeUpdateTray": {"FakeUpdateTrayTimeShownInSec": 30},
    ///  "RealUpdateTray": {"CycleIntervalInHours": 24}}</code>
    /// App lists every property through reflection: keep them numbers, flags or classes of such.
    /// </summary>
    public class Settings
    {
        public Settings(string json)
        {
            JsonConvert.PopulateObject(json, this);
        }

        public PushNotificationsSettings PushNotifications { get; set; }

        public int OfferOnUnsubscribeMaximumNumberOfDisplay { get; set; }

        public FakeUpdateTraySettings FakeUpdateTray { get; set; } = new FakeUpdateTraySettings();

        public RealUpdateTraySettings RealUpdateTray { get; set; } = new RealUpdateTraySettings();
    }

    public class PushNotificationsSettings
    {
        public bool IsEnabled { get; set; }

        public int RetryTimeoutInMinutes { get; set; } = 30;

        public int LongPollingTimeoutInMinutes { get; set; } = 35;
    }

    public class FakeUpdateTraySettings
    {
        public double FakeUpdateTrayTimeShownInSec { get; set; } = 30;
    }

    public class RealUpdateTraySettings
    {
        public double CycleIntervalInHours { get; set; } = 24;
    }
}
