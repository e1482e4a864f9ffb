/*
 * Gives the Super Speed pack's extra feature texts, read from the Monetization resources each time
 * a property is accessed, with a new list made on each read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public class SuperSpeedPackFeaturesTextProvider : IPackFeaturesTextProvider
    {
        public string ExtraFeaturesTitle => Resources.Monetization.SuperSpeedExtraFeaturesTitle;

        /// <summary>
        /// The resource holds one feature per line.
        /// </summary>
        public List<string> PackFeatures => Resources.Monetization.SuperSpeedPackFeatures.Split('\n').ToList();
    }
}
