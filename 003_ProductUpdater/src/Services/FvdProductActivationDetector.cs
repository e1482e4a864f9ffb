/*
 * Reports activation by reading one registry value in a read-only session, which closes before the
 * result returns, and writes the outcome to the peephole output.
 */
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The downloader has activated a product when its key holds a "LicenseKey" value.
    /// </summary>
    public class FvdProductActivationDetector : IProductActivationDetector
    {
        private readonly IRegedit _regedit;
        private readonly IPeephole _peephole;

        public FvdProductActivationDetector(IRegedit regedit, IPeephole peephole)
        {
            _regedit = regedit;
            _peephole = peephole;
        }

        public bool IsActivated()
        {
            using (IReadonlyRegistrySession session = _regedit.OpenReadonlySession())
            {
                // A missing value yields the empty default, so an absent value and an empty one
                // both count as not activated.
                bool activated = !string.IsNullOrEmpty(session.GetValue("LicenseKey", string.Empty));
                _peephole.WriteLine(string.Format("Downloader activation: {0}", activated));
                return activated;
            }
        }
    }
}
