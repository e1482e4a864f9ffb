/*
 * Turns a Currency into its code text or its price sign.
 */
namespace Monetization.Payments
{
    public static class CurrencyExtensions
    {
        /// <summary>
        /// The ISO 4217 code, for example "USD".
        /// </summary>
        public static string ToCurrencyCode(this Currency currency)
        {
            return currency.ToString();
        }

        /// <summary>
        /// EUR gives €, GBP gives £, and USD or any other value falls to the default $.
        /// </summary>
        public static string ToCurrencySign(this Currency currency)
        {
            switch (currency)
            {
                case Currency.EUR:
                    return "€";
                case Currency.GBP:
                    return "£";
                default:
                    return "$";
            }
        }
    }
}
