using System.Collections.Generic;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The Mega Pack's regular price and its price with the offer's discount.
    /// </summary>
    public class MegaPackTwoPricesProvider
    {
        private readonly FvcRemotePricesGetter _pricesGetter;

        public MegaPackTwoPricesProvider(FvcRemotePricesGetter pricesGetter)
        {
            _pricesGetter = pricesGetter;
        }

        public TwoPrices GetPrices()
        {
            Dictionary<string, decimal> prices = _pricesGetter.GetPrices();
            return new TwoPrices(prices["MegaPack"], prices["MegaPackDiscount"]);
        }
    }
}
