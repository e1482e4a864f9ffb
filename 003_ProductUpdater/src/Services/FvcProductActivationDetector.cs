using System.Linq;
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The converter has activated a product when one of the given flags is set in its key
    /// (a DWORD 1 or the string "True").
    /// </summary>
    public class FvcProductActivationDetector : IProductActivationDetector
    {
        private readonly IRegedit _regedit;
        private readonly string[] _activationStatusValuesNames;
        private readonly IPeephole _peephole;

        public FvcProductActivationDetector(IRegedit regedit, string[] activationStatusValuesNames, IPeephole peephole)
        {
            _regedit = regedit;
            _activationStatusValuesNames = activationStatusValuesNames;
            _peephole = peephole;
        }

        public bool IsActivated()
        {
            using (IReadonlyRegistrySession session = _regedit.OpenReadonlySession())
            {
                string activated = _activationStatusValuesNames.FirstOrDefault(name => session.GetValue(name, false));
                _peephole.WriteLine(string.Format("Converter activation: {0}", activated ?? "none"));
                return activated != null;
            }
        }
    }
}
