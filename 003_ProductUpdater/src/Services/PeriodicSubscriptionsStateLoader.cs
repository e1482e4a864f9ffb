using System;
using System.Linq;
using Common.Tools;
using Common.Tools.Web;
using Newtonsoft.Json.Linq;
using ProductUpdater.Model;
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Once started, loads the state of the user's subscriptions after the delay and every hour after.
    /// The users service answers a JSON array of subscriptions, each with a "Status" ("Active" or
    /// "Cancelled"). A user with no product activated on this machine is not asked about (None).
    /// A failed load keeps the last state and raises nothing.
    /// </summary>
    public class PeriodicSubscriptionsStateLoader
    {
        private static readonly TimeSpan ReloadPeriod = TimeSpan.FromHours(1);

        private readonly IHttpClient _httpClient;
        private readonly ISchedulerFactory _schedulerFactory;
        private readonly Guid _userId;
        private readonly TimeSpan _delay;
        private readonly IEnvironmentProvider _environment;
        private readonly IProductActivationDetector _detector;
        private readonly IPeephole _peephole;
        private IDisposable _scheduler; // holds the timer while it runs

        public PeriodicSubscriptionsStateLoader(
            IHttpClient httpClient,
            ISchedulerFactory schedulerFactory,
            Guid userId,
            TimeSpan delay,
            IEnvironmentProvider environment,
            IProductActivationDetector detector,
            IPeephole peephole)
        {
            _httpClient = httpClient;
            _schedulerFactory = schedulerFactory;
            _userId = userId;
            _delay = delay;
            _environment = environment;
            _detector = detector;
            _peephole = peephole;
        }

        public event Action<SubscriptionsState> StateLoaded;

        public SubscriptionsState State { get; private set; }

        public void Start()
        {
            _scheduler = _schedulerFactory.Create(Load, _delay, ReloadPeriod);
        }

        private void Load()
        {
            SubscriptionsState state = SubscriptionsState.None;
            if (_detector.IsActivated())
            {
                try
                {
                    string[] statuses = JArray.Parse(_httpClient.GetStringAsync(GetUrl()).Result)
                        .Select(subscription => (string)subscription["Status"])
                        .ToArray();
                    state = statuses.Contains("Active") ? SubscriptionsState.Active
                        : statuses.Contains("Cancelled") ? SubscriptionsState.Cancelled
                        : SubscriptionsState.None;
                }
                catch (Exception e)
                {
                    _peephole.WriteLine(string.Format("Subscriptions not loaded: {0}", e.GetBaseException().Message));
                    return;
                }
            }

            _peephole.WriteLine(string.Format("Subscriptions: {0}", state));
            State = state;
            StateLoaded?.Invoke(state);
        }

        private string GetUrl()
        {
            return _environment.GetEnvironment() == ApplicationEnvironment.Production
                ? string.Format("https://users.vendor.example/api/v1.0/{0}/Subscriptions", _userId)
                : string.Format("https://staging-users.vendor.example/api/v1.0/{0}/Subscriptions", _userId);
        }
    }
}
