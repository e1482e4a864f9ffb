/*
 * Picks staging or production from a registry value read anew on each call, so the services that
 * build update, store and analytics addresses follow a change without a restart.
 */
using System;
using Common.Tools;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Staging when the key's "Environment" value is "Staging", else Production.
    /// </summary>
    public class EnvironmentProvider : IEnvironmentProvider
    {
        private readonly IRegedit _regedit;

        public EnvironmentProvider(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public ApplicationEnvironment GetEnvironment()
        {
            using (IReadonlyRegistrySession session = _regedit.OpenReadonlySession())
            {
                string value = session.GetValue("Environment", string.Empty);
                // The comparison ignores case, so "staging" also counts; an empty or any other
                // value gives Production.
                return string.Equals(value, "Staging", StringComparison.OrdinalIgnoreCase)
                    ? ApplicationEnvironment.Staging
                    : ApplicationEnvironment.Production;
            }
        }
    }
}
