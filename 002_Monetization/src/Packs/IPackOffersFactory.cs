using System.Collections.Generic;
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;

namespace Monetization.Packs
{
    /// <summary>
    /// The host's offers for each pack, priced by the given provider.
    /// </summary>
    public interface IPackOffersFactory
    {
        IEnumerable<IOffer> GetSuperSpeedPackOffers(ISubscriptionPricesProvider subscriptionPricesProvider);

        IEnumerable<IOffer> GetMegaPackOffers(ISubscriptionPricesProvider subscriptionPricesProvider);

        IEnumerable<IOffer> GetMegaPackWeekOrTrialExperimentOffers(ISubscriptionPricesProvider subscriptionPricesProvider, Products product);
    }
}
