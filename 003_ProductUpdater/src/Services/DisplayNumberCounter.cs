/*
 * Reads and bumps a display counter kept as one registry value, opening a new IRegedit session for
 * each read or write.
 */
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// How many times the unsubscribe offer has been shown, kept in the "UnsubscribeOfferDisplayNumber" value.
    /// </summary>
    public class DisplayNumberCounter
    {
        private const string ValueName = "UnsubscribeOfferDisplayNumber";
        private readonly IRegedit _regedit;

        public DisplayNumberCounter(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public int Count
        {
            get
            {
                using (IReadonlyRegistrySession session = _regedit.OpenReadonlySession())
                {
                    // A missing value reads as 0.
                    return session.GetValue(ValueName, 0);
                }
            }
        }

        public void Increment()
        {
            using (IRegistrySession session = _regedit.OpenSession())
            {
                // The read and the write share one session: a stored 2 becomes 3, and an absent
                // value becomes 1.
                session.SetValue(ValueName, session.GetValue(ValueName, 0) + 1);
            }
        }
    }
}
