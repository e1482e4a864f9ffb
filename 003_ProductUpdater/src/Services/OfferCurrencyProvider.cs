/*
 * Chooses the offer's currency from a two-letter country code, compared without regard to case.
 */
using System;
using System.Linq;
using Monetization.Payments;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Euros in the euro area, pounds in the United Kingdom, US dollars elsewhere.
    /// </summary>
    public class OfferCurrencyProvider : IOfferCurrencyProvider
    {
        /// <summary>
        /// Twenty codes, scanned in order on each call.
        /// </summary>
        private static readonly string[] EuroCountries =
        {
            "AT", "BE", "CY", "DE", "EE", "ES", "FI", "FR", "GR", "HR", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PT", "SI", "SK"
        };

        private readonly string _country;

        public OfferCurrencyProvider(string country)
        {
            _country = country;
        }

        public Currency GetCurrency()
        {
            if (EuroCountries.Contains(_country, StringComparer.OrdinalIgnoreCase))
            {
                return Currency.EUR;
            }

            // Example: "gb" matches GB and gives GBP; "US", an unknown code or null falls through
            // to USD.
            return string.Equals(_country, "GB", StringComparison.OrdinalIgnoreCase) ? Currency.GBP : Currency.USD;
        }
    }
}
