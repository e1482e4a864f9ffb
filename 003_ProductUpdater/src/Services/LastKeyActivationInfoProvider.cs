using System;
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Reads the "LastKeyActivationTime" value that an application writes to its key when a key is activated.
    /// </summary>
    public class LastKeyActivationInfoProvider : ILastKeyActivationInfoProvider
    {
        private readonly IRegedit _regedit;

        public LastKeyActivationInfoProvider(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public DateTime LastKeyActivationTime
        {
            get
            {
                using (IReadonlyRegistrySession session = _regedit.OpenReadonlySession())
                {
                    return session.GetValue("LastKeyActivationTime", DateTime.MinValue);
                }
            }
        }
    }
}
