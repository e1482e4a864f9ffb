/*
 * The two ways an offer can show its prices: as amounts or as percents.
 */
namespace Monetization.Model
{
    public enum OfferPricesViewType
    {
        Prices,
        Percents
    }
}
