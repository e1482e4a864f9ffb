using System.Collections.Generic;
using System.Linq;

namespace ProductUpdater.Services
{
    /// <summary>
    /// A product is activated when any of the detectors finds one.
    /// </summary>
    public class ProductActivationDetectorComposition : IProductActivationDetector
    {
        private readonly IEnumerable<IProductActivationDetector> _detectors;

        public ProductActivationDetectorComposition(IEnumerable<IProductActivationDetector> detectors)
        {
            _detectors = detectors;
        }

        public bool IsActivated()
        {
            return _detectors.Any(detector => detector.IsActivated());
        }
    }
}
