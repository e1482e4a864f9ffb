/*
 * Persists the offer's last display time in the registry: each read opens a read-only session and
 * each write opens a writable one, so nothing is cached between calls.
 */
using System;
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// When the unsubscribe offer was last shown (DateTime.MinValue: never), kept in the
    /// "UnsubscribeOfferLastDisplayTime" value.
    /// </summary>
    public class LastDisplayTimeInfoProvider
    {
        private const string ValueName = "UnsubscribeOfferLastDisplayTime";
        private readonly IRegedit _regedit;

        public LastDisplayTimeInfoProvider(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public DateTime LastDisplayTime
        {
            get
            {
                using (IReadonlyRegistrySession session = _regedit.OpenReadonlySession())
                {
                    // UnsubscribeOffer treats MinValue as never shown and then skips its
                    // key-activation comparison.
                    return session.GetValue(ValueName, DateTime.MinValue);
                }
            }
            set
            {
                using (IRegistrySession session = _regedit.OpenSession())
                {
                    session.SetValue(ValueName, value);
                }
            }
        }
    }
}
