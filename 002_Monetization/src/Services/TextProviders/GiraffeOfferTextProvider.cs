using System.Globalization;

namespace Monetization.Services.TextProviders
{
    /// <summary>
    /// Texts of the discount offer: its header, the discount in percent and the discounted price.
    /// </summary>
    public class GiraffeOfferTextProvider
    {
        public GiraffeOfferTextProvider(string header, int discount, double discountPrice, string currencySign)
        {
            Header = header;
            DiscountText = string.Format("-{0}%", discount);
            PriceText = currencySign + discountPrice.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public string Header { get; }
        public string DiscountText { get; }
        public string PriceText { get; }
    }
}
