/*
 * Combines several activation-time providers into one by taking the latest time any of them
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The latest key activation of all the applications.
    /// </summary>
    public class AggregatedLastKeyActivationInfoProvider : ILastKeyActivationInfoProvider
    {
        private readonly IEnumerable<ILastKeyActivationInfoProvider> _providers;

        public AggregatedLastKeyActivationInfoProvider(IEnumerable<ILastKeyActivationInfoProvider> providers)
        {
            _providers = providers;
        }

        public DateTime LastKeyActivationTime
        {
            // Each get asks every provider anew; with no providers DefaultIfEmpty gives
            // DateTime.MinValue, where Max alone would throw on an empty sequence.
            get { return _providers.Select(provider => provider.LastKeyActivationTime).DefaultIfEmpty(DateTime.MinValue).Max(); }
        }
    }
}
