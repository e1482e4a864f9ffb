/*
 * Title and feature lines for a pack's extra features list, which OfferViewModel receives.
 */
using System.Collections.Generic;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public interface IPackFeaturesTextProvider
    {
        string ExtraFeaturesTitle { get; }
        List<string> PackFeatures { get; }
    }
}
